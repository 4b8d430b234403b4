/*
 * Fills a hero info popup with stats scaled by the hero's stored level and offers either a diamond
 * purchase or a level upgrade. ShowDescription caches the hero, its level and the display flags.
 * Helper methods then fill the hit, resistance and attack style areas and set up the buy or
 * upgrade button, storing the price and currency that the click handlers read later. A confirmed
 * buy or upgrade sends a server event, reloads local hero and currency data from its script data,
 * then closes or redraws the popup. Close hands control to onClose when it is set, and otherwise
 * hides the panel.
 */
using UnityEngine;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using System;
using System.Linq;
using Game.Backend.DataModels;
using System.Text;
using com.zaltelio.standards;

public class HeroDescriptionHandler : MonoBehaviour
{

    /// <summary>
    /// When set, Close calls this instead of hiding panelHeroInfo, so the owner decides how the
    /// popup goes away.
    /// </summary>
    public Action onClose;
    /// <summary>
    /// Invoked after a successful purchase with the bought hero's faction.
    /// </summary>
    public Action<Faction> OnConfirmPurchase;
    /// <summary>
    /// Raised after a successful upgrade once hero and currency data have been reloaded, before the
    /// popup redraws or closes.
    /// </summary>
    public event Action onImprove;

    /// <summary>
    /// Inspector switch for the hire button's visibility, applied once in Start.
    /// </summary>
    [SerializeField] private bool canShowHire = false;

    [SerializeField] private GameObject panelHeroInfo = null;

    [SerializeField] private UILabel heroName = null;

    [SerializeField] private UISprite atkIcon = null;
    [SerializeField] private ButtonShowTooltip atkTooltip = null;

    [SerializeField] private UILabel atkStyle = null;
    [SerializeField] private UILabel hp = null;
    [SerializeField] private UILabel block = null;

    [SerializeField] private GameObject hitIcon = null;
    [SerializeField] private GameObject healIcon = null;
    [SerializeField] private UILabel hitTitle = null;
    [SerializeField] private UILabel hit = null;
    [SerializeField] private UILabel resistenceValue = null;
    [SerializeField] private UILabel speed = null;
    [SerializeField] private UILabel critical = null;
    [SerializeField] private UILabel skill = null;

    [SerializeField] private UILabel heroDesc = null;
    [SerializeField] private UILabel price = null;
    [SerializeField] private GameObject priceGoldIcon = null;
    [SerializeField] private GameObject hireButton = null;

    [Header("PURCHASE RELATED")]
    [SerializeField] private GameObject priceDiamondIcon = null;
    [SerializeField] private UIButton buyButton = null;

    [Header("UPGRADE RELATED")]
    [SerializeField] private UILabel levelLabel = null;
    [SerializeField] private UILabel upgradeLabel = null;
    [SerializeField] private UIButton upgradeButton = null;
    [SerializeField] private GameObject[] currencyIcons = null;

    [SerializeField] private Color[] currencyColors = null;

    /// <summary>
    /// Cached by ShowDescription so that UpgradeConfirm can redraw the same hero and
    /// PurchaseConfirm can check its rarity.
    /// </summary>
    private HeroStats _heroStats = null;
    private string _atkIconName = string.Empty;
    private bool _isCaravan = false;
    private bool _canShowBuy = false;
    private int _heroID = 0;
    private int _heroLevel = 0;
    /// <summary>
    /// Set by SetPurchaseInfo and reported through OnConfirmPurchase.
    /// </summary>
    private Faction heroFaction = Faction.NEUTRAL;


    /// <summary>
    /// Set by SetUpgradeInfo to diamonds at the levels that require them and gold otherwise;
    /// OnClickedUpgrade pays in it.
    /// </summary>
    private Currency currentCurrency = Currency.Gold;
    /// <summary>
    /// Rarity price filled in by SetPurchaseInfo, used in the confirmation and deducted locally
    /// after a successful purchase.
    /// </summary>
    private int purchasePrice = 0;
    /// <summary>
    /// Cost of the next level, readable by other code and written only by SetUpgradeInfo.
    /// </summary>
    public int UpgradePrice { get; private set; }


    #region Loaders
    private void Start()
    {
        hireButton.SetActive(canShowHire);
        // EventDelegate.Set replaces any existing click handlers rather than adding to them.
        EventDelegate.Set(buyButton.onClick,new EventDelegate.Callback(OnClickedBuy));
        EventDelegate.Set(upgradeButton.onClick,new EventDelegate.Callback(OnClickedUpgrade));
    }


    private void Update()
    {
        // Escape closes the popup, except while the tutorial is running.
        if (Input.GetKeyDown(KeyCode.Escape) && !Modals.Instance.HasInitTutorial)
        {
            Close();
        }
    }
    #endregion

    #region Methods
    public void Close()
    {
        // Clears any loading popup and the popup-open flag set by ShowDescription, which HeadingUI
        // reads to ignore Escape.
        Modals.CloseLoading();
        Modals.Instance.isPopupOpen = false;

        if (onClose != null)
            onClose();
        else
            panelHeroInfo.SetActive(false);
    }

    public void ShowDescription(HeroStats stats, string atkIconName, bool isCaravan, bool canShowBuy = false)
    {
        //Popup solves the problem of flashing this popup on back gesture
        Modals.Instance.isPopupOpen = true;
        // Everything below reads these cached fields, and the buy and upgrade handlers read them
        // later.
        _heroStats = stats;
        _heroID = _heroStats.heroID;
        // The level comes from local hero data, and stats are scaled by it: level 3 gives a factor
        // of 1 + 3/10 = 1.3.
        _heroLevel = LocalGameData.HeroData.GetCurrentLevel(_heroID);
        _atkIconName = atkIconName;
        _isCaravan = isCaravan;
        _canShowBuy = canShowBuy;

        heroName.text = _heroStats.heroName;
        // HP 100 at level 3 shows floor(100 * 1.3) = 130.
        hp.text = Mathf.FloorToInt(_heroStats.HP * (1f + _heroLevel / 10f)).ToString();
        atkIcon.spriteName = _atkIconName;
        block.text = _heroStats.blockChance.ToString() + "% " + LocalizationManager.GetKeys(LangKeys.Chance);
        // A delay of 999 or more shows a dash instead of a number.
        speed.text = _heroStats.attackDelay < 999f ? _heroStats.attackDelay.ToString() : "-";
        // The multiplier is shown as a bonus percent, so 1.5 gives 50%.
        critical.text = string.Format("{0}% / {1}%", _heroStats.criticalChance, (_heroStats.criticalMultiplier - 1) * 100);
        skill.text = _heroStats.skill;

        heroDesc.text = _heroStats.description;

        // Shows the base price first; SetPurchaseInfo overwrites it with the rarity price when
        // buying is offered.
        price.text = _heroStats.price.ToString();
        // The gold icon shows only when isCaravan is true.
        priceGoldIcon.SetActive(_isCaravan);

        SetHitType(_heroStats, _heroLevel);
        SetResistences(_heroStats);
        SetAttackStyle(_heroStats);

        //BUY Button
        price.color = _canShowBuy ? currencyColors[0] : currencyColors[1];
        // Index 0 of currencyColors goes with the diamond icon and index 1 with the other case, as
        // in SetUpgradeInfo.
        priceDiamondIcon.SetActive(_canShowBuy);

        buyButton.gameObject.SetActive(_canShowBuy);
        if (_canShowBuy)
            SetPurchaseInfo(_heroStats);


        //UPGRADE Button
        bool showUpgrade = !_isCaravan && !_canShowBuy;
        // Upgrade appears only when the popup is neither caravan nor buy; the price label then
        // gives way to the level label and the upgrade button.
        price.gameObject.SetActive(!showUpgrade);
        levelLabel.gameObject.SetActive(showUpgrade);
        upgradeButton.gameObject.SetActive(showUpgrade);
        if (showUpgrade)
            SetUpgradeInfo();
    }

    /// <summary>
    /// The title depends only on the first attack order. A damage type shows hit and the hit icon,
    /// and any other type shows heal, with a modifier in brackets on a second line.
    /// </summary>
    private void SetHitType(HeroStats _stats, int curLevel)
    {
        string hitTag = string.Empty;
        string condTag = string.Empty;
        HeroAttack.AttackOrder[] attackOrder = _stats.HeroAttack.attackOrder;
        
        if (attackOrder[0].type == AttackType.DAMAGE)
        {
            hitTag = LocalizationManager.GetKeys(LangKeys.Hit);
            hitIcon.SetActive(true); healIcon.SetActive(false);
        }
        else
        {
            hitTag = LocalizationManager.GetKeys(LangKeys.Heal);
            hitIcon.SetActive(false); healIcon.SetActive(true);
        }

        if (attackOrder[0].modifier != Modifier.NONE)
            condTag = string.Format("({0})", Localization.Get(attackOrder[0].modifier.ToString()));

        hitTitle.text = string.IsNullOrEmpty(condTag) ? hitTag : hitTag + "\n" + condTag;

        StringBuilder valueStr = new StringBuilder();
        // Builds one value per attack order, joined with slashes, such as "48/30".
        for (int i = 0; i < attackOrder.Length; i++)
        {
            if (i > 0) valueStr.Append("/");
            HeroAttack.AttackOrder atOrder = attackOrder[i];
            //Got Adjusted Attack Power
            int atkPower = Mathf.FloorToInt(_stats.attackValue * (1f + curLevel / 10f));
            //Got Adjusted Attack Power - in case of Order with Flat Power Bonus and Power Multiplier
            int atkValue = (int)System.Math.Ceiling((atOrder.valueModifier + atkPower) * atOrder.valueMultiplier);
            valueStr.Append(atkValue.ToString());
        }

        hit.text = valueStr.ToString();
    }

    private void SetResistences(HeroStats _stats)
    {
        Resistence[] _resistences = _stats.resistences;
        // With no resistances the label is cleared, so text from a previous hero does not remain.
        if (_resistences.Length <= 0)
        {
            resistenceValue.text = string.Empty;
            return;
        }

        StringBuilder resistenceUIContents = new StringBuilder();
        for (int i = 0; i < _resistences.Length; i++)
        {
            // Turns a reduction factor into a percent: 0.75 gives 25, and 1.25 gives -25, shown as
            // a weakness of 25%. Exactly 1 gives 0, which shows the Immune key.
            int _reductionPercent = Mathf.RoundToInt((1f - _resistences[i].reduction) * 100f);
            if (_reductionPercent > 0)
                resistenceUIContents.Append("[34130AFF]" + _reductionPercent + "% ");
            else if (_reductionPercent < 0)
                resistenceUIContents.Append("[b][FFFFFF]" + LocalizationManager.GetKeys(LangKeys.Weakness) + ":[-][/b]\n[34130AFF]" + Mathf.Abs(_reductionPercent) + "% ");
            else
                resistenceUIContents.Append("[FFFFFF]" + LocalizationManager.GetKeys(LangKeys.Immune) + "[-]\n");

            // Each entry ends with the localized attack modifier name and a closing tag; the text
            // uses NGUI color tags, where [-] closes the last color.
            resistenceUIContents.Append(Localization.Get(_resistences[i].attackModifier.ToString()) + "[-]\n");
        }

        resistenceValue.text = resistenceUIContents.ToString();
    }

    private void SetAttackStyle(HeroStats _stats)
    {
        // Melee and ranged set both the label and the tooltip key; SPECIAL and NONE set only the
        // label.
        switch (_stats.attackType)
        {
            case HeroAttackType.MELEE:
                atkStyle.text = LocalizationManager.GetKeys(LangKeys.Melee);
                atkTooltip.tagText = LangKeys.TooltipHeroMeleeStyle.ToString();
                break;
            case HeroAttackType.RANGED:
            case HeroAttackType.ONLY_RANGED:
                atkStyle.text = LocalizationManager.GetKeys(LangKeys.Ranged);
                atkTooltip.tagText = LangKeys.TooltipHeroRangedStyle.ToString();
                break;
            case HeroAttackType.SPECIAL:
                atkStyle.text = LocalizationManager.GetKeys(LangKeys.Special);
                break;
            case HeroAttackType.NONE:
                atkStyle.text = string.Empty;
                break;
            default:
                Debug.Log("There's something wrong! HeroAttackType not found!");
                break;
        }
    }

    private void SetPurchaseInfo(HeroStats _stats)
    {
        // Rarity picks one of the configured hero prices, which is then shown on the buy button
        // and on the price label.
        switch (_stats.rarity)
        {
            case Rarity.Common: purchasePrice = BatlURL.priceCommonHero; break;
            case Rarity.Rare: purchasePrice = BatlURL.priceRareHero; break;
            case Rarity.UltraRare: purchasePrice = BatlURL.priceUltraRareHero; break;
            case Rarity.Legendary: purchasePrice = BatlURL.priceLegendaryHero; break;
        }
        heroFaction = _stats.faction;
        buyButton.GetComponentInChildren<UILabel>().text = purchasePrice.ToString();
        price.text = purchasePrice.ToString();
    }

    private void SetUpgradeInfo()
    {
        // Shows the stored level plus one, so a stored 0 displays as Level 1.
        levelLabel.text = LocalizationManager.GetKeys(LangKeys.Level) + " " + (_heroLevel + 1);
        // Upgrades are offered while the stored level is below 29; at 29 the button is hidden.
        if (_heroLevel < 29)
        {
            // Stored levels 8, 18 and 28 cost diamonds and every other level costs gold, each read
            // from the HeroLevels entry at the current level.
            bool isDiamondCurrency = _heroLevel == 8 || _heroLevel == 18 || _heroLevel == 28;
            currentCurrency = isDiamondCurrency? Currency.Diamond: Currency.Gold;
            UpgradePrice = isDiamondCurrency ? LocalGameData.MetaData.HeroLevels[_heroLevel].Diamond : LocalGameData.MetaData.HeroLevels[_heroLevel].Gold;
            upgradeLabel.color = isDiamondCurrency ? currencyColors[0] : currencyColors[1];
            upgradeLabel.text = UpgradePrice.ToString();
            currencyIcons[0].SetActive(!isDiamondCurrency);
            currencyIcons[1].SetActive(isDiamondCurrency);


            // Passes true only when hero experience reaches the level's requirement: 150 against
            // 100 gives 1.5 and passes true, while 90 gives 0.9 and passes false.
            bool hasExpToUpgrade = (float)LocalGameData.CurrencyData.HeroExp / LocalGameData.MetaData.HeroLevels[_heroLevel].HeroExp >= 1f;
            UIUtils.SetButtonChildrenStates(upgradeButton, hasExpToUpgrade, false);
        }
        else
        {
            upgradeButton.gameObject.SetActive(false);
        }
    }


    #endregion

    #region CALLBACKS FOR BUY
    private void OnClickedBuy()
    {
        // Buying always asks for confirmation in diamonds at purchasePrice, with PurchaseConfirm
        // as the confirm callback.
        Modals.ShowPaymentConfirmation
            (purchasePrice,
             Currency.Diamond,
             PurchaseConfirm,
             LangKeys.ConfirmPayment,
             LangKeys.Yes,
             LangKeys.No);
    }

    private void OnClickedUpgrade()
    {
        // Pays in the currency SetUpgradeInfo chose; TutorialTavernHandler calls UpgradeConfirm
        // directly, without this dialog.
        Modals.ShowPaymentConfirmation
            (UpgradePrice,
             currentCurrency,
             UpgradeConfirm,
             LangKeys.ConfirmPayment,
             LangKeys.Yes,
             LangKeys.No);
    }

    private void PurchaseConfirm()
    {
        // The loading popup stays up until Close runs in either branch of the response handler.
        Modals.ShowLoadingPopup();

        // The server adds the hero, and its script data returns the updated hero and caravan
        // lists.
        new LogEventRequest().SetEventKey("ADD_HERO")
            .SetEventAttribute("heroId", _heroID)
            .Send(x =>
            {
                if (!x.HasErrors)
                {
                    LocalGameData.HeroData.FromGSData("heroes", x.ScriptData);
                    LocalGameData.CaravanData.FromGSData("caravan", x.ScriptData);

                    // Diamonds are deducted locally at the shown price rather than reloaded from
                    // the server, unlike the upgrade, which reloads the balance.
                    LocalGameData.CurrencyData.RemoveDiamond(purchasePrice);
                    // Outside a first play, the leaderboard gets the count of distinct heroes
                    // owned, and a legendary purchase unlocks an achievement.
                    if (!LocalGameData.GeneralData.FirstPlay)
                    {
                        //get # cards
                        GamePlatform.SubmitScore("LEADERBOARD_COLLECTION_ID", LocalGameData.HeroData.AllHeroes.Distinct().Count());

                        if (_heroStats.rarity == Rarity.Legendary)
                        {
                            GamePlatform.UnlockAchievement("ACHIEVEMENT_BUY_LEGENDARY_ID");
                        }
                    }

                    // Listeners receive the faction cached by SetPurchaseInfo before the popup
                    // closes.
                    if (OnConfirmPurchase != null)
                        OnConfirmPurchase(heroFaction);
                    Close();
                }
                else
                {
                    Close();
                    Debug.Log("Hero not found in database");
                }
            });
    }

    public void UpgradeConfirm()
    {
        Modals.ShowLoadingPopup();

        // Asks the server to improve the hero; the response carries the new hero list and currency
        // balance.
        new LogEventRequest().SetEventKey("IMPROVE_HERO")
            .SetEventAttribute("heroId", _heroID)
            .Send(x =>
              {
                  if (!x.HasErrors)
                  {
                      LocalGameData.HeroData.FromGSData("heroes", x.ScriptData);
                      // The balance is reloaded from the server's data rather than adjusted
                      // locally.
                      LocalGameData.CurrencyData.FromGSData("balance", x.ScriptData);
                      if(onImprove != null)
                          onImprove();
                      
                      Modals.CloseLoading();
                      Modals.ShowCurrenciesFeedback(2, Vector3.zero, Currency.PlayerExp);

                      // In the tutorial the popup closes and the tutorial advances; otherwise the
                      // popup redraws, and ShowDescription rereads the new level.
                      if (Modals.Instance.HasInitTutorial)
                      {
                          Close();
                          TutorialManager.Instance.controller.Step();
                      }
                      else
                          ShowDescription(_heroStats, _atkIconName, _isCaravan, _canShowBuy);

                  }
                  else
                  {
                      // On error the popup closes, as on a failed purchase.
                      Close();
                      Debug.Log(x.JSONString);
                  }
              });
    }

    #endregion

}
