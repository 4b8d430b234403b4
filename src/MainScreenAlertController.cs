/*
 * Lights the main screen's alert icons from local game data. On Start, unless the initial tutorial
 * runs, each alert is checked once. The tavern alert is also rechecked on every money change while
 * the component is enabled. The caravan, deck and store checks only switch their icons on, while
 * the blacksmith and tavern checks set them on or off.
 */
using UnityEngine;
using System.Collections;
using Game.Backend.DataModels;
using System.Linq;
using com.zaltelio.standards;

public class MainScreenAlertController : MonoBehaviour
{
    [SerializeField] private GameObject caravanAlertIcon;
    [SerializeField] private GameObject blacksmithAlertIcon;
    [SerializeField] private GameObject deckAlertIcon;
    [SerializeField] private GameObject tavernAlertIcon;
    [SerializeField] private GameObject storeAlertIcon;
    [SerializeField] private QuestsAlert questsAlert;

    public bool IsHeroUpgradeAvailable { get; private set; }

    private void OnEnable()
    {
        LocalGameData.CurrencyData.OnChangeMoney += TavernAlert;
    }

    private void OnDisable()
    {
        LocalGameData.CurrencyData.OnChangeMoney -= TavernAlert;
    }

    private void Start()
    {
        if (!Singleton<Modals>.Instance.HasInitTutorial)
        {
            CaravanAlert();
            BlacksmithAlert();
            DeckAlert();
            TavernAlert();
            StartCoroutine(StoreAlert());
            questsAlert.CheckQuestsAlert();
        }
    }

    private void CaravanAlert()
    {
        if (LocalGameData.CaravanData.LastRefreshedTime > LocalSaveData.LocalData.CaravanLastRefreshedTime)
        {
            caravanAlertIcon.SetActive(true);
        }
    }

    private void BlacksmithAlert()
    {
        bool hasUpgradableForge = false;

        foreach (BlacksmithData.ForgeData forge in LocalGameData.BlacksmithData.ForgeList)
        {
            if (forge.IsUnlocked)
            {
                // Only unlocked forges count, and one qualifying forge is enough to show the icon.
                if (forge.CanCollect || forge.BoosterType == -1)
                {
                    hasUpgradableForge = true;
                }
            }
        }
        blacksmithAlertIcon.SetActive(hasUpgradableForge);
    }

    private void DeckAlert()
    {
        // Float division: 3 of 4 needed gives 0.75 and no alert, while 4 of 4 gives 1.
        var canUpgradeCard = LocalGameData.DeckData.TotalCardsList.Any(x => ((float)x.GetUpgradableCardAmount() / x.RequiredAmount) >= 1);

        if (canUpgradeCard)
        {
            deckAlertIcon.SetActive(true);
        }
    }

    /// <summary>
    /// The parameters only match the OnChangeMoney signature and are unused; the check reads the
    /// data directly.
    /// </summary>
    private void TavernAlert(int gold = 0, int diamond = 0, int heroExp = 0, int playerLevel = 0, int playerExp = 0)
    {
        // Example: 300 hero exp against 250 needed for a hero's current level gives 1.2, so the
        // icon shows.
        IsHeroUpgradeAvailable = LocalGameData.HeroData.AllHeroes.Any(x => (float)LocalGameData.CurrencyData.HeroExp / LocalGameData.MetaData.HeroLevels[LocalGameData.HeroData.GetCurrentLevel(x.HeroID)].HeroExp >= 1);

        tavernAlertIcon.SetActive(IsHeroUpgradeAvailable);
    }

    private IEnumerator StoreAlert()
    {
        // Waits until the end of the frame before reading CanShowPromoAlert.
        yield return new WaitForEndOfFrame();
        
        if (LocalSaveData.LocalData.CanShowPromoAlert)
        {
            storeAlertIcon.SetActive(true);
        }
    }
}
