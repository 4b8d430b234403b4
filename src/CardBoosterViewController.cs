/*
 * Handles choosing and buying a booster for the current forge. Start binds the close, booster-type
 * and forge buttons and fills price labels from the forge booster metadata; clicking a type fills
 * the details popup, and the forge button either plays a rewarded video for type 1 or asks for
 * payment. PurchaseForgeBoosterRequest sends the purchase for CurForge, stores the returned
 * blacksmith and balance data, tracks the type and redraws the forges through the blacksmith
 * controller, while the panel closes as soon as the request is sent.
 */
using System;
using UnityEngine;
using GameSparks.Core;
using GameSparks.Api.Requests;
using com.zaltelio.standards;

public class CardBoosterViewController : BlacksmithElement {

    [Header("Booster Type Components")]
	[SerializeField] private GameObject panelCardBooster;
    /// <summary>
    /// Close buttons of the booster selection panel; each calls OpenCloseBoosterPanel(false).
    /// </summary>
    [SerializeField] private UIButton[] boosterTypeCloseButtons;
	/// <summary>
	/// One per booster type; the button's index is the type passed to OnClickedBooster.
	/// </summary>
	[SerializeField] private UIButton[] boosterTypesButtons;
	/// <summary>
	/// Price labels for types 2 and up, stored at index type minus 2.
	/// </summary>
	[SerializeField] private UILabel[] boosterTypePrices;

    [Header("Booster Details Components")]
	[SerializeField] private GameObject popupBoosterDetails;
    /// <summary>
    /// smiths and priceTypes are indexed by booster type 0 to 3, and only the selected entry is
    /// shown.
    /// </summary>
    [SerializeField] private GameObject[] smiths;
    [SerializeField] private GameObject[] cardPacks;
    [SerializeField] private GameObject[] priceTypes;
    [SerializeField] private UILabel titleLabel;
    [SerializeField] private UILabel cardsAmountLabel;
    [SerializeField] private UILabel timeLabel;
    [SerializeField] private UILabel descriptionLabel;
    [SerializeField] private UILabel[] boosterDetailsPrices;
    [SerializeField] private UISprite borderSprite;
    [SerializeField] private UISprite glowSprite;
    [SerializeField] private UIButton forgeButton;
    [SerializeField] private UIButton[] boosterDetailsCloseButtons;

    /// <summary>
    /// All three color arrays are indexed by booster type.
    /// </summary>
    [SerializeField] private Color[] glowColors;
    [SerializeField] private Color[] titleColors;
    [SerializeField] private Color[] boosterColors;

    public bool IsBoosterOpen { get; private set; }
    public bool IsBoosterDetailsOpen { get; private set; }
    public UIButton[] BoosterTypes { get { return boosterTypesButtons; } }
    public UIButton[] BoosterTypeCloseButtons { get { return boosterTypeCloseButtons; } }

    /// <summary>
    /// Type last opened in the details popup; OnClickForge and the purchase read it, so the popup
    /// must have been opened first.
    /// </summary>
    private int _clickedBooster;
    /// <summary>
    /// Price of that type, gold for types 0 to 2 and diamonds for later types.
    /// </summary>
    private int _price;

    /// <summary>
    /// Localization keys of the details title for types 0 to 3.
    /// </summary>
    private string[] forgeTitlesTags = new string[4] {
      "Forge1", "Forge2", "Forge3", "Forge4"
  };

	#region PUBLIC METHODS

	void Start(){
        // Booster Selection Window Buttons
        foreach (var item in boosterTypeCloseButtons) {
            EventDelegate closeClick = new EventDelegate(this, "OpenCloseBoosterPanel");
            // Parameter 0 is the enable flag, so these buttons close the panel.
            closeClick.parameters[0].value = false;
            EventDelegate.Set(item.onClick, closeClick);
        }

        // Booster Details Window Buttons
        foreach (var item in boosterDetailsCloseButtons) {
            EventDelegate.Set(item.onClick, delegate () {
                OnCloseBoosterDetails();
            });
        }

        for (int i = 0; i < boosterTypesButtons.Length; i++) {
			EventDelegate boosterClick = new EventDelegate(this, "OnClickedBooster");
			boosterClick.parameters[0].value = i;
			EventDelegate.Set(boosterTypesButtons[i].onClick, boosterClick);
		}

        EventDelegate.Set(forgeButton.onClick, delegate () {
            OnClickForge();
        });
        
        // Init Display Prices
        for (int i = 2; i < LocalGameData.MetaData.ForgeBoostersMetadata.Length; i++) {
            var price = LocalGameData.MetaData.ForgeBoostersMetadata[i].Price;
            int priceIndex = i - 2;
            boosterTypePrices[priceIndex].text = i == 2 ? price.Gold.ToString() : price.Diamond.ToString();
            boosterDetailsPrices[priceIndex].text = i == 2 ? price.Gold.ToString() : price.Diamond.ToString();
        }
	}

    public void OnOpenBoosterPanel() {
        OpenCloseBoosterPanel(true);
    }

    /// <summary>
    /// Opening or closing the panel also hides the details popup, so it never stays open on its
    /// own.
    /// </summary>
    public void OpenCloseBoosterPanel(bool enable) {
        IsBoosterOpen = enable;
        panelCardBooster.SetActive(enable);

        // hide booster details panel
        OnCloseBoosterDetails();
    }

    public void OnCloseBoosterDetails() {
        IsBoosterDetailsOpen = false;
        popupBoosterDetails.SetActive(false);
    }

	#endregion

	#region COMMON METHODS

	/// <summary>
	/// Fills the popup for the type: smith and price art of that type, the small pack for types 0
	/// and 1 and the big one for 2 and up, 3 cards for type 0 and 5 for the rest, and colors from
	/// the arrays.
	/// </summary>
	private void OnClickedBooster(int clickedBooster) {
        IsBoosterDetailsOpen = true;
        popupBoosterDetails.SetActive(true);

        _clickedBooster = clickedBooster;

        for (int i = 0; i < 4; i++) {
            bool isActive = i == _clickedBooster;
            smiths[i].SetActive(isActive);
        }

        cardPacks[0].SetActive(_clickedBooster <= 1);
        cardPacks[1].SetActive(_clickedBooster >= 2);

        titleLabel.text = Localization.Get(forgeTitlesTags[_clickedBooster], true);
        titleLabel.color = titleColors[_clickedBooster];

        cardsAmountLabel.text = _clickedBooster == 0 ? "3" : "5";
        borderSprite.color = boosterColors[_clickedBooster];
        glowSprite.color = glowColors[_clickedBooster];

        // Hours are truncated: an interval of 2 days, 6 hours and 30 minutes shows 54H.
        int time = (int)LocalGameData.MetaData.ForgeBoostersMetadata[_clickedBooster].Interval.TotalHours;
        // A zero-hour interval is shown as "-". Days count as 24 hours each.
        timeLabel.text = time != 0 ? time + "H" : "-";

        // Booster Description Display
        if (_clickedBooster == 0) {
            // Type 0 has its own text, types 1 and 2 the rare text and types 3 and up the ultra
            // rare text.
            descriptionLabel.text = LocalizationManager.GetKeys(LangKeys.Booster1Desc);
        }
        else if (_clickedBooster <= 2) {
            descriptionLabel.text = LocalizationManager.GetKeys(LangKeys.CardRareGuaranteed);
        }
        else {
            descriptionLabel.text = LocalizationManager.GetKeys(LangKeys.CardUltraRareGuaranteed);
        }

        // Types 0 to 2 read the gold price and later types diamonds; OnClickForge asks for
        // diamonds only for type 3, which matches for types 0 to 3.
        _price = _clickedBooster <= 2 ? LocalGameData.MetaData.ForgeBoostersMetadata[_clickedBooster].Price.Gold : LocalGameData.MetaData.ForgeBoostersMetadata[_clickedBooster].Price.Diamond;

        for (int i = 0; i < 4; i++) {
            priceTypes[i].SetActive(i == _clickedBooster);
        }
    }

    /// <summary>
    /// Type 1 is the video booster, where a rewarded video takes the place of payment; other types
    /// pass PurchaseCards as the confirm callback of the payment prompt.
    /// </summary>
    private void OnClickForge() {
        // purchasing the video type forge
        if (_clickedBooster == 1) {
            OnConfirmVideo();
        }
        else {
            // 0 Gold | 1 Diamond
            Currency cur = _clickedBooster == 3 ? Currency.Diamond : Currency.Gold;
            Modals.ShowPaymentConfirmation(_price, cur, PurchaseCards, LangKeys.ConfirmPayment, LangKeys.Yes, LangKeys.No);
        }
    }

    private void OnConfirmVideo() {
        // VideoPurchaseCards is the callback, so that purchase is sent with video true.
        AdsController.WatchRewardedVideo(VideoPurchaseCards);
    }

    private void VideoPurchaseCards() {
        PurchaseForgeBoosterRequest(true);
    }

    private void PurchaseCards() {
        PurchaseForgeBoosterRequest(false);
    }

    /// <summary>
    /// On first play nothing is sent: forge 0 in the manager model gets a local ForgeData and the
    /// forges are redrawn, though UpdateForgeInfos reads that model only while the tutorial flag is
    /// set. Otherwise the event sends CurForge, the booster type and video as lowercase true or
    /// false.
    /// </summary>
    public void PurchaseForgeBoosterRequest(bool isVideo) {
        // generate free bronce cards
        if (LocalGameData.GeneralData.FirstPlay) {
            manager.model.ForgeList[0] = new Game.Backend.DataModels.BlacksmithData.ForgeData(false, 0, DateTime.UtcNow, true);
            manager.controller.UpdateForgeInfos();
        }
        else {
            Modals.ShowLoadingPopup();

            // send event
            new LogEventRequest().SetEventKey("PURCHASE_FORGE_BOOSTER").SetEventAttribute("forgeIndex", manager.controller.CurForge).SetEventAttribute("boosterType", _clickedBooster).SetEventAttribute("video", isVideo.ToString().ToLower()).Send((response) => {
                if (!response.HasErrors) {

                    // update data
                    LocalGameData.BlacksmithData.FromGSData("blacksmith", response.ScriptData);
                    LocalGameData.CurrencyData.FromGSData("balance", response.ScriptData);
                    // tracking
                    switch (_clickedBooster) {
                        case 0: Singleton<AnalyticsController>.Instance.TrackForgedCard(AnalyticsController.ForgedType.FREE); 
                            break;
                        case 1: Singleton<AnalyticsController>.Instance.TrackForgedCard(AnalyticsController.ForgedType.VIDEO);
                            break;
                        case 2: Singleton<AnalyticsController>.Instance.TrackForgedCard(AnalyticsController.ForgedType.GOLD);
                            break;
                        case 3: Singleton<AnalyticsController>.Instance.TrackForgedCard(AnalyticsController.ForgedType.DIAMOND);
                            break;
                    }

                    // Redraws only once the blacksmith controller has created its forges.
                    if (manager.controller.ForgeObjList != null && manager.controller.ForgeObjList.Count > 0) {
                        manager.controller.UpdateForgeInfos();
                    }
                    Modals.CloseLoading();
                }
                else {
                    // On errors the loading popup is closed and a warning is shown.
                    Modals.CloseLoading();
                    Modals.ShowWarning(null, LangKeys.SomethingWrong, LangKeys.Ok);
                }
            });
        }

        // Runs right after sending or after the local first-play data is set, without waiting for
        // a reply; it also hides the details popup.
        OpenCloseBoosterPanel(false);
    }

	#endregion
}
