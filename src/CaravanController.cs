/*
 * Drives the caravan screen, where three slots offer heroes to hire for gold or chests to open,
 * and a timer counts down to the next restock. StartController binds each slot button to
 * ClickedSlot with its index. It also starts a one-second loop that updates the countdown, the
 * renew price and the renew button, and asks the server for a refresh once time runs out. In the
 * first-play tutorial, hires and chests use the model's local arrays; otherwise each purchase or
 * rush is a server event whose response replaces caravan, hero and balance data before the view is
 * rebuilt.
 */
using System.Linq;
using com.zaltelio.standards;
using UnityEngine;

public class CaravanController : CaravanElement
{
    /// <summary>
    /// Slot hero ID that marks a chest instead of a hero. ClickedSlot and the view both compare
    /// against it.
    /// </summary>
    [SerializeField]
    private int chestID = 999;
    [SerializeField]
    private UIButton btnRenew;

    [SerializeField]
    private GameObject questPanel;
    [SerializeField]
    private QuestsAlert questsAlert;

    public int ChestID { get { return chestID; } }

    public TutorialCaravanHandler caravanTutorial;
    /// <summary>
    /// Set half a second after a slot opens and cleared by each close or hire, so OnClickClose
    /// ignores clicks outside that window.
    /// </summary>
    private bool canClose = false;
    /// <summary>
    /// Index of the slot last clicked. The hire, chest and confirmation callbacks read it when they
    /// run, not at click time.
    /// </summary>
    private int curClickedHero;
    
    private void OnDisable()
    {
        StopCoroutine(WaitUpdateTime());
    }

    public void StartController()
    {
        // Outside the tutorial, cards and hired states are built from the server caravan data and
        // quest alerts are checked. In the tutorial this step is skipped here.
        if (!LocalGameData.GeneralData.FirstPlay)
        {
            manager.view.CreateHeroesCard();
            manager.view.CheckHiredHeroes();
            questsAlert.CheckQuestsAlert();
        }

        for (int i = 0; i < manager.view.HeroesSlot.Length; i++)
        {
            // NGUI resolves ClickedSlot by name and fills its single int parameter with the bound
            // value, so each slot reports its own index without capturing the loop variable.
            EventDelegate eventDelegate = new EventDelegate(this, "ClickedSlot");
            eventDelegate.parameters[0].value = i;
            EventDelegate.Add(manager.view.HeroesSlot[i].onClick, eventDelegate);
        }

        EventDelegate.Set(btnRenew.onClick, () => {
            OnClickRenew();
        });

        StartCoroutine(WaitUpdateTime());
    }

    /// <summary>
    /// Stops a new refresh request from being sent on every tick while one is pending; OnRefresh
    /// clears it.
    /// </summary>
    private bool hasRefreshed;

    public System.Collections.IEnumerator WaitUpdateTime()
    {
        while(true)
        {
            UpdateTime();
            // Real-time seconds keep the countdown running even if Time.timeScale changes.
            yield return new WaitForSecondsRealtime(1f);
        }
    }

    private void UpdateTime()
    {
        System.TimeSpan remainingTime = LocalGameData.CaravanData.RemainingTime;
        // When time has run out, the renew button is disabled, a single refresh is requested
        // behind a loading popup, and the label holds at zero.
        if (remainingTime.TotalSeconds < 0)
        {
            if (btnRenew.isEnabled)
            {
                UIUtils.SetButtonChildrenStates(btnRenew, false, false);
            }

            if (!hasRefreshed)
            {
                hasRefreshed = true;
                Modals.ShowLoadingPopup();
                LocalGameData.CaravanData.Refresh(OnRefresh);
            }

            manager.view.TimeText.text = "0:00:00";
        }
        else
        {
            // In the final minute renewing is blocked: the button is disabled and an open
            // coin/video popup is closed, matching the 60-second check in OnClickRenew.
            if (remainingTime.TotalSeconds < 60)
            {
                if (btnRenew.isEnabled)
                {
                    UIUtils.SetButtonChildrenStates(btnRenew, false, false);
                }

                if(Modals.Instance.CoinVideoPopupGO != null && Modals.Instance.CoinVideoPopupGO.activeSelf)
                {
                    Modals.ClosePopup(Modals.Instance.CoinVideoPopupGO);
                }
            }
            else if (!btnRenew.isEnabled)
            {
                UIUtils.SetButtonChildrenStates(btnRenew, true, false);
            }

            // The cost scales with remaining hours and rounds down. For example, 2.5 hours at 10
            // per hour gives 25, while 0.05 hours gives 0, which the model setter raises to 1.
            manager.model.RenewDiamondCost = Mathf.FloorToInt((float)remainingTime.TotalHours * LocalGameData.MetaData.CaravanRushPricePerHour);

            UILabel btnLabel = btnRenew.GetComponentInChildren<UILabel>();
            if (btnLabel != null)
            {
                btnLabel.text = manager.model.RenewDiamondCost.ToString();
            }

            // Built from the TimeSpan's Hours, Minutes and Seconds components, so 1 h 5 min 9 s
            // shows as 1:05:09.
            manager.view.TimeText.text = string.Format("{0:0}:{1:00}:{2:00}", remainingTime.Hours, remainingTime.Minutes, remainingTime.Seconds);
        }
    }

    /// <summary>
    /// Callback for the refresh on expiry. It allows the next refresh, removes the loading popup
    /// and rebuilds the slots.
    /// </summary>
    private void OnRefresh()
    {
        hasRefreshed = false;
        Modals.CloseLoading();
        RenewCaravan();

        LocalSaveData.LocalData.CaravanLastRefreshedTime = LocalGameData.CaravanData.LastRefreshedTime;
    }

    private void ClickedSlot(int slotIndex)
    {
        curClickedHero = slotIndex;
        // The tutorial reads its local stats array and the live game reads the server caravan
        // slots. A chest ID skips the hire panel and goes straight to ChestConfirm.
        int curHeroID = LocalGameData.GeneralData.FirstPlay?manager.model.LocalHeroesStats[slotIndex].heroID
            :LocalGameData.CaravanData.caravanSlots[slotIndex].HeroID;

        if (curHeroID == chestID)
        {
            ChestConfirm(curClickedHero);
            return;
        }
        // UIButton.current is the slot that raised this click. It stays disabled while its card
        // sits in the hire panel, and ReturnHeroToGrid re-enables it when asked to.
        UIButton.current.isEnabled = false;

        HeroCardVisual heroCardVisual = UIButton.current.GetComponentInChildren<HeroCardVisual>();
        heroCardVisual.ShowHidePrice(false);
        Invoke("SetCanClose", 0.5f);

        manager.view.OpenPurchaseInfo(UIButton.current.transform, curClickedHero, heroCardVisual.AtkIcon.spriteName);
    }

    public void OnClickClose()
    {
        if (canClose)
        {
            canClose = false;
            StartCoroutine(manager.view.ReturnHeroToGrid());
        }
    }

    private void SetCanClose()
    {
        canClose = true;
    }

    public void OnClickHire()
    {
        if(LocalGameData.GeneralData.FirstPlay)
        {
            // Both branches confirm the slot's gold price and call HireConfirm on acceptance; only
            // the source of the price differs.
            Modals.ShowPaymentConfirmation(manager.model.LocalHeroesStats[curClickedHero].price, Currency.Gold, HireConfirm);
            return;
        }

        Modals.ShowPaymentConfirmation(LocalGameData.CaravanData.caravanSlots[curClickedHero].HeroStats.price, Currency.Gold, HireConfirm);
    }

    public void HireConfirm()
    {
        if(LocalGameData.GeneralData.FirstPlay)
        {
            // A tutorial hire is local: the card returns without re-enabling its button, effects
            // play, and the slot is marked inactive in the model before hired states are redrawn.
            TutorialManager.Instance.controller.HandPanel.SetActive(false);
            canClose = false;
            StartCoroutine(manager.view.ReturnHeroToGrid(false));
            StartCoroutine(manager.view.ShowHireEffects(manager.model.LocalHeroesStats[curClickedHero], curClickedHero));
            manager.model.IsSlotsActive[curClickedHero] = false;
            manager.view.CheckHiredHeroes();
        }
        else
        {
            Modals.ShowLoadingPopup();
            // The same server event buys either a hero or a chest, and the result string tells
            // which one was bought.
            new GameSparks.Api.Requests.LogEventRequest().SetEventKey("PURCHASE_CARAVAN_SLOT").SetEventAttribute("slotIndex", curClickedHero).Send((response) => {
                // Only a "hero" result updates the UI. On an error or any other result the loading
                // popup is closed and a warning is shown.
                if (!response.HasErrors && response.ScriptData.GetString("result") == "hero")
                {
                    canClose = false;
                    StartCoroutine(manager.view.ReturnHeroToGrid(false));
                    // ShowHireEffects receives the slot's stats before FromGSData below replaces
                    // the caravan data.
                    StartCoroutine(manager.view.ShowHireEffects(LocalGameData.CaravanData.caravanSlots[curClickedHero].HeroStats, curClickedHero));

                    LocalGameData.CaravanData.FromGSData("caravan", response.ScriptData);
                    LocalGameData.HeroData.FromGSData("heroes", response.ScriptData);
                    LocalGameData.CurrencyData.FromGSData("balance", response.ScriptData);
                    if(!LocalGameData.GeneralData.FirstPlay)
                    {
                        AnalyticsController.Instance.TrackHireHero(LocalGameData.CaravanData.caravanSlots[curClickedHero].HeroID);

                        // The leaderboard score is the number of distinct hero entries after the
                        // response has been applied.
                        GamePlatform.SubmitScore("HEROES_LEADERBOARD_ID", LocalGameData.HeroData.AllHeroes.Distinct().Count());

                        if (LocalGameData.CaravanData.caravanSlots[curClickedHero].HeroStats.rarity == Rarity.Legendary)
                        {
                            GamePlatform.UnlockAchievement("LEGENDARY_HIRE_ACHIEVEMENT_ID");
                        }
                    }

                    manager.view.CheckHiredHeroes();
                    Modals.CloseLoading();
                }
                else
                {
                    Modals.CloseLoading();
                    Modals.ShowWarning(null, LangKeys.SomethingWrong, LangKeys.Ok);
                }
            });
        }
    }

    private void ChestConfirm(int index)
    {
        if(LocalGameData.GeneralData.FirstPlay)
        {
            manager.model.IsSlotsActive[index] = false;
            SoundManager.Instance.PlayCoinSound(1f);
            StartCoroutine(manager.view.CoinsAnim(index));
        }
        else
        {
            Modals.ShowLoadingPopup();
            // Sends curClickedHero, which ClickedSlot set to the same value as index before
            // calling here.
            new GameSparks.Api.Requests.LogEventRequest().SetEventKey("PURCHASE_CARAVAN_SLOT").SetEventAttribute("slotIndex", curClickedHero).Send((response) => {
                // As with hiring, only a "chest" result updates the UI; anything else warns.
                if (!response.HasErrors && response.ScriptData.GetString("result") == "chest")
                {
                    LocalGameData.CaravanData.FromGSData("caravan", response.ScriptData);
                    LocalGameData.CurrencyData.FromGSData("balance", response.ScriptData);
                    SoundManager.Instance.PlayCoinSound(1f);
                    StartCoroutine(manager.view.CoinsAnim(curClickedHero));
                    Modals.CloseLoading();
                }
                else
                {
                    Modals.CloseLoading();
                    Modals.ShowWarning(null, LangKeys.SomethingWrong, LangKeys.Ok);
                }
            });
        }
    }

    /// <summary>
    /// Renew clicks are ignored in the final minute, when UpdateTime also disables the button.
    /// </summary>
    private void OnClickRenew()
    {
        if (LocalGameData.CaravanData.RemainingTime.TotalSeconds < 60)
        {
            return;
        }

        // When a video rush is available, the player chooses between watching it and paying
        // diamonds; otherwise payment confirmation opens directly.
        if (LocalGameData.CaravanData.CanUseVideo)
        {
            Modals.ShowCoinVideoPopup(manager.model.RenewDiamondCost, Currency.Diamond, ConfirmVideo, ConfirmPay);
        }
        else
        {
            ConfirmPay();
        }
    }

    private void ConfirmPay()
    {
        Modals.ShowPaymentConfirmation(manager.model.RenewDiamondCost, Currency.Diamond, RenewConfirm);
    }

    private void ConfirmVideo()
    {
        AdsController.WatchRewardedVideo(WatchedVideo, null);
    }

    /// <summary>
    /// Runs after the rewarded video finishes. A failed response changes nothing, and the manager
    /// check skips the UI work when the manager is gone.
    /// </summary>
    private void WatchedVideo()
    {
        new GameSparks.Api.Requests.LogEventRequest().SetEventKey("RUSH_CARAVAN").SetEventAttribute("video", "true").Send((response) => {
            if (!response.HasErrors)
            {
                LocalGameData.CaravanData.FromGSData("caravan", response.ScriptData);
                LocalGameData.CurrencyData.FromGSData("balance", response.ScriptData);
                if (manager != null)
                {
                    RenewCaravan();

                    AnalyticsController.Instance.TrackCaravanRefresh("Video");
                }
            }
        });
    }

    private void RenewConfirm()
    {
        Modals.ShowLoadingPopup();
        // On success the caravan and balance data are replaced and the slots rebuilt. On error,
        // the loading popup is replaced by a warning.
        new GameSparks.Api.Requests.LogEventRequest().SetEventKey("RUSH_CARAVAN").SetEventAttribute("video", "false").Send((response) => {
            if(!response.HasErrors)
            {
                LocalGameData.CaravanData.FromGSData("caravan", response.ScriptData);
                LocalGameData.CurrencyData.FromGSData("balance", response.ScriptData);
                RenewCaravan();

                AnalyticsController.Instance.TrackCaravanRefresh("Diamond");

                Modals.CloseLoading();
            }
            else
            {
                Modals.CloseLoading();
                Modals.ShowWarning(null, LangKeys.SomethingWrong, LangKeys.Ok);
            }
        });
    }

    /// <summary>
    /// Shared by the refresh on expiry and both rush paths. It plays the bell and caravan re-entry,
    /// rebuilds the cards and hired states, and calls UpdateTime so the label and price reflect the
    /// new timer before the next tick.
    /// </summary>
    private void RenewCaravan()
    {
        StartCoroutine(manager.view.AnimateBell());
        manager.view.CreateHeroesCard();
        manager.view.CheckHiredHeroes();
        UpdateTime();

        LocalSaveData.LocalData.CaravanLastRefreshedTime = LocalGameData.CaravanData.LastRefreshedTime;
    }

    /// <summary>
    /// An open quest panel is closed first; only a second press leaves for the main screen.
    /// </summary>
    public void Exit()
    {
        if(questPanel.activeSelf)
        {
            questPanel.SetActive(false);
            return;
        }
        SceneLoader.Load("MainScreen");
    }
}
