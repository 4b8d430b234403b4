/*
 * Store popup listing three gold packs bought with diamonds, six diamond packs and a weekend promo
 * pack bought with money. It also shows the player's gold, diamonds, level and level progress. On
 * enable it subscribes to currency changes and draws the current values, and Start fills the packs
 * once. The promo pack is rolled on a weekend day when at least five days have passed since the
 * last roll, and is kept in local save data. WaitReposition re-lays the scrolling table after
 * sections show or hide, and Escape closes the popup unless a tutorial has started.
 */
using UnityEngine;
using System.Collections;
using Game.Backend.DataModels;
using static Game.Backend.DataModels.VirtualGoodsData;

public class StoreModal : MonoBehaviour, IClosable
{
    [SerializeField] GameObject sectionPromo;
    [SerializeField] StorePack[] goldPacks;
    [SerializeField] int[] goldPackCosts;
    [SerializeField] int[] goldPackRewards;
    [SerializeField] StorePack[] diamondPacks;
    [SerializeField] StorePack promoPack;

    [SerializeField] UILabel goldLabel;
    [SerializeField] UILabel diamondLabel;
    [SerializeField] UILabel levelLabel;
    [SerializeField] UISprite levelBarSprite;

    private UIScrollView mScrollView;
    private UITable mTable;

    #region IClosable Implementation

    public void ClosePopup()
    {
        Modals.ClosePopup(gameObject);
    }

    #endregion

    private void OnEnable()
    {
        this.StartCoroutine(WaitReposition());

        LocalGameData.CurrencyData.OnChangeMoney += this.RefreshMoneyDisplay;
        this.RefreshMoneyDisplay(
            LocalGameData.CurrencyData.Gold,
            LocalGameData.CurrencyData.Diamond,
            LocalGameData.CurrencyData.HeroExp,
            LocalGameData.CurrencyData.PlayerLevel,
            LocalGameData.CurrencyData.PlayerExp
        );
    }

    private void Start()
    {
        this.UpdateGoldPacks();
        this.UpdateDiamondPacks();
        this.UpdatePromoPacks();
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && !Modals.Instance.HasInitTutorial)
        {
            ClosePopup();
        }
    }

    private IEnumerator WaitReposition()
    {
        // The table and its ancestor scroll view are found on first use and then kept.
        if (this.mTable == null)
            this.mTable = gameObject.GetComponentInChildren<UITable>();

        if (this.mScrollView == null)
            this.mScrollView = this.mTable.GetComponentInParent<UIScrollView>();

        // Each step waits for the end of a frame, so the scroll reset and table layout happen
        // after that frame's changes, such as the promo section being toggled.
        yield return new WaitForEndOfFrame();
        this.mScrollView.ResetPosition();
        yield return new WaitForEndOfFrame();
        this.mTable.Reposition();
    }
    
    private void RefreshMoneyDisplay(int gold, int diamond, int heroExp = 0, int playerLevel = 0, int playerExp = 0)
    {
        if (this.goldLabel != null)
        {
            this.goldLabel.text = gold.ToString();
        }

        if (this.diamondLabel != null)
        {
            this.diamondLabel.text = diamond.ToString();
        }

        if (this.levelLabel != null)
        {
            this.levelLabel.text = playerLevel.ToString();
        }

        if (this.levelBarSprite != null)
        {
            // Each level takes 5 exp: level 3 starts at 10, so 12 exp gives a delta of 2 and a
            // fill of 0.4.
            int deltaPlayerExp = playerExp - 5 * (playerLevel - 1);
            this.levelBarSprite.fillAmount = deltaPlayerExp / 5f;
        }
    }
    
    private void UpdateGoldPacks()
    {
        for (int i = 0; i < 3; i++)
        {
            // Gold rewards go through GetCalculatedBonus, and the diamond prices come from the
            // inspector cost array.
            this.goldPacks[i].SetPackInfos(
                LocalGameData.CurrencyData.GetCalculatedBonus(this.goldPackRewards[i]), 0,
                this.goldPackCosts[i],
                Currency.Diamond,
                "", "");
        }
    }

    public void UpdateDiamondPacks()
    {
        VirtualGood[] diamondPackInfos = LocalGameData.VirtualGoodsData.DiamondPacks;

        // Six packs use price entries 0 to 5 of defaultPrices; the promo packs use entries from 6
        // on.
        for (int i = 0; i < 6; i++)
        {
            this.diamondPacks[i].SetPackInfos(
                0, LocalGameData.CurrencyData.GetCalculatedBonus(diamondPackInfos[i].Diamond),
                0,
                Currency.Money,
                diamondPackInfos[i].ProductId, BatlURL.defaultPrices[i]);
        }
    }

    public void UpdatePromoPacks()
    {
        // Only on Saturday or Sunday by the local date; on other days the promo section is hidden.
        if (System.DateTime.Today.DayOfWeek == System.DayOfWeek.Saturday || System.DateTime.Today.DayOfWeek == System.DayOfWeek.Sunday)
        {
            // The five-day gap allows at most one new roll per weekend: after a Saturday roll,
            // Sunday (1 day) keeps the pack, and the next Saturday (7 days) rolls again.
            if ((System.DateTime.Today - LocalSaveData.LocalData.ComboGeneratedTime).TotalDays >= 5)
            {
                // Int Range excludes 5, giving combo packs 0 to 4 and price entries 6 to 10.
                int randomPack = UnityEngine.Random.Range(0, 5);
                LocalSaveData.LocalData.ComboPack = randomPack;
                LocalSaveData.LocalData.IsComboPackAvailable = true;
                LocalSaveData.LocalData.ComboGeneratedTime = System.DateTime.Today;
                LocalSaveData.LocalData.CanShowPromoAlert = true;

                ShowPromoPack(randomPack);
            }
            else
            {
                CheckPromoPack();
            }
        }
        else
        {
            sectionPromo.SetActive(false);
        }
    }
    
    public void CheckPromoPack()
    {
        if (LocalSaveData.LocalData.IsComboPackAvailable)
        {
            ShowPromoPack(LocalSaveData.LocalData.ComboPack);
        }
        else
        {
            sectionPromo.SetActive(false);

            // StartCoroutine fails on an inactive object, so the relayout runs only while the
            // popup is active.
            if (gameObject.activeSelf)
                StartCoroutine(WaitReposition());
        }
    }

    private void ShowPromoPack(int i)
    {
        this.sectionPromo.SetActive(true);
        VirtualGood[] comboPacks = LocalGameData.VirtualGoodsData.ComboPacks;

        // Pack details are filled only while the popup is active; the section itself is shown in
        // either case.
        if (this.gameObject.activeSelf)
        {
            this.promoPack.SetPackInfos(
                LocalGameData.CurrencyData.GetCalculatedBonus(comboPacks[i].Gold),
                LocalGameData.CurrencyData.GetCalculatedBonus(comboPacks[i].Diamond),
                0,
                Currency.Money,
                comboPacks[i].ProductId, BatlURL.defaultPrices[i + 6]
            );
        }

        if (this.gameObject.activeSelf)
            StartCoroutine(WaitReposition());
    }
}
