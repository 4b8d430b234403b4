/*
 * Opens the game's popups through static Show methods on the singleton instance. Each popup kind
 * has its own field: the first request instantiates it under the first UIRoot, from a Resources
 * path or a serialized prefab, and later requests reactivate the same object. Showing a popup sets
 * isPopupOpen, and closing one through ClosePopup recomputes it from the list of popups created so
 * far. On each scene load the list drops destroyed popups, and their fields compare equal to null,
 * so the next request creates them anew.
 */
using System.Collections.Generic;
using UnityEngine;
using com.zaltelio.standards;
using UnityEngine.SceneManagement;
using System;
using System.Linq;

public class Modals : Singleton<Modals>
{
	/// <summary>
	/// Points at the PopupModal of the latest modal shown through a Show method that sets it; each
	/// such call replaces it.
	/// </summary>
	public PopupModal currentPopupModal;
	public StoreModal PopupStore { get; private set; }
	public PopupTooltip PopupTooltip { get; private set; }
	public bool HasInitTutorial { get; set; }
	/// <summary>
	/// Set true whenever a popup is shown; recomputed only when a popup is closed through
	/// OnClosePopup.
	/// </summary>
	public bool isPopupOpen;

	[SerializeField] private GameObject _currenciesFeedbackPrefab;
	[SerializeField] private GameObject _levelUpFeedbackPrefab;
	[SerializeField] private GameObject _tooltipPrefab;
	[SerializeField] private GameObject _starterPackPrefab;
	[SerializeField] private GameObject _profilePrefab;
	[SerializeField] private GameObject _ratePrefab;
	[SerializeField] private GameObject _eventPrefab;
	
	private GameObject _currenciesFeedPopup;
	private GameObject _levelUpFeedPopup;
	private GameObject _tooltipObj;
	private GameObject _starterPackObj;
	private GameObject _profileObj;
	private GameObject _rateObj;
	private GameObject _eventObj;
	private GameObject _warningPopup;
	private GameObject _confirmationPopup;
	private GameObject _coinVideoPopup;
	private GameObject _storePopup;
	private GameObject _questionPopup;
	private GameObject _cardDescriptionPopup;
	private GameObject _watchVideoPopup;
	private GameObject _tutorialPopup;
	private GameObject _noMoneyPopup;
	private GameObject _loadingPopup;
	private GameObject _newsPopup;
	private GameObject _achievementsPopup;

	/// <summary>
	/// Popups created by GetPopup, scanned to decide whether any is still active.
	/// </summary>
	private List<GameObject> _popupsList = new List<GameObject>();

	private void OnEnable()
	{
		// Subscribed only while the singleton is enabled.
		SceneManager.sceneLoaded += OnSceneLoaded;
	}

	private void OnDisable()
	{
		SceneManager.sceneLoaded -= OnSceneLoaded;
	}

	private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		// Destroyed popups compare equal to null; left in the list, reading activeSelf on them in
		// OnClosePopup would throw.
		_popupsList.RemoveAll(x => x == null);
	}

	public static void ClosePopup(GameObject popup)
	{
		Instance.OnClosePopup(popup);
	}

	private void OnCloseLoading()
	{
		// Nothing to close if loading was never shown.
		if (_loadingPopup != null)
		{
			OnClosePopup(_loadingPopup);
		}
	}

	private void OnClosePopup(GameObject popup)
	{
        NGUITools.SetActive(popup, false);
		// Stays true only while another created popup is still active.
		isPopupOpen = _popupsList.Any(x => x.activeSelf);
	}

	#region Loading

	/// <summary>
	/// Stays null until the coin video popup is first shown.
	/// </summary>
	public GameObject CoinVideoPopupGO
	{
		get { return _coinVideoPopup; }
	}

	public bool IsLoading
	{
		// False both before the first request and while the popup is hidden.
		get { return _loadingPopup != null && _loadingPopup.activeSelf; }
	}

	public static void ShowLoadingPopup()
	{
		Instance.LoadingPopup();
	}

	private void LoadingPopup()
	{
		// Only shows the popup; no component on it is configured here.
		_loadingPopup = GetPopup(_loadingPopup, "PopupModals/ShowLoadingPopup");
	}

	public static void CloseLoading()
	{
		Instance.OnCloseLoading();
	}

	#endregion

	#region Warning Popup

	public static void ShowWarning(Action confirmCallback = null, LangKeys bodyText = LangKeys.None, LangKeys posBtnText = LangKeys.Ok)
	{
		// Keys are turned into text here, so the instance methods receive only strings.
		Instance.WarningPopup(confirmCallback, LocalizationManager.GetKeys(bodyText), LocalizationManager.GetKeys(posBtnText));
	}

	private void WarningPopup(Action confirmCallback, string bodyText, string posBtnText)
	{
		_warningPopup = GetPopup(_warningPopup, "PopupModals/ShowWarningPopup");
		// The warning's PopupModal becomes the current modal before it is filled in.
		currentPopupModal = _warningPopup.GetComponent<PopupModal>();
		currentPopupModal.Warning(confirmCallback, bodyText, posBtnText);
	}

	#endregion

	#region No Money Popup

	public static void ShowNoMoneyPopup(LangKeys bodyText = LangKeys.None, LangKeys posBtnText = LangKeys.Ok, LangKeys storeBtn = LangKeys.Shop)
	{
		Instance.NoMoneyPopup(LocalizationManager.GetKeys(bodyText), LocalizationManager.GetKeys(posBtnText), LocalizationManager.GetKeys(storeBtn));
	}

	private void NoMoneyPopup(string _bodyText, string _posBtnText, string _storeBtnText)
	{
		_noMoneyPopup = GetPopup(_noMoneyPopup, "PopupModals/ShowNoMoneyPopup");
		currentPopupModal = _noMoneyPopup.GetComponent<PopupModal>();
		currentPopupModal.NoMoney(_bodyText, _posBtnText, _storeBtnText);
	}

	#endregion

	#region Payment Confirmation

	public static void ShowPaymentConfirmation(int cost, Currency currency, Action confirmCallback, LangKeys bodyText = LangKeys.ConfirmPayment, LangKeys posBtnText = LangKeys.Yes, LangKeys negBtnText = LangKeys.No)
	{
		Instance.PaymentConfirmation(cost, currency, confirmCallback, LocalizationManager.GetKeys(bodyText), LocalizationManager.GetKeys(posBtnText), LocalizationManager.GetKeys(negBtnText));
	}

	private void PaymentConfirmation(int cost, Currency currency, Action confirmCallback, string bodyText, string posBtnText, string negBtnText)
	{
		_confirmationPopup = GetPopup(_confirmationPopup, "PopupModals/ShowPaymentConfirmation");
		currentPopupModal = _confirmationPopup.GetComponent<PopupModal>();
		// Cost and currency pass through as given; only the three texts come from LangKeys.
		currentPopupModal.Payment(cost, currency, confirmCallback, bodyText, posBtnText, negBtnText);
	}

	#endregion

	#region Coin Video Popup

	public static void ShowCoinVideoPopup(int coinCost, Currency currency, Action videoCallback = null, Action coinCallback = null, LangKeys bodyText = LangKeys.Or)
	{
		Instance.CoinVideoPopup(coinCost, currency, videoCallback, coinCallback, LocalizationManager.GetKeys(bodyText));
	}

	private void CoinVideoPopup(int coinCost, Currency currency, Action videoCallback, Action coinCallback, string bodyText)
	{
		_coinVideoPopup = GetPopup(_coinVideoPopup, "PopupModals/ShowCoinVideoPopup");
		currentPopupModal = _coinVideoPopup.GetComponent<PopupModal>();
		currentPopupModal.CoinVideo(coinCost, currency, videoCallback, coinCallback, bodyText);
	}

	#endregion

	#region Question Popup

	public static void ShowQuestionPopup(Action positiveCallback = null, Action negativeCallback = null, LangKeys bodyText = LangKeys.None, LangKeys posBtnText = LangKeys.Yes, LangKeys negBtnText = LangKeys.No)
	{
		Instance.QuestionPopup(positiveCallback, negativeCallback, LocalizationManager.GetKeys(bodyText), LocalizationManager.GetKeys(posBtnText), LocalizationManager.GetKeys(negBtnText));
	}

	private void QuestionPopup(Action posCallback, Action negCallback, string bodyText, string posBtnText, string negBtnText)
	{
		_questionPopup = GetPopup(_questionPopup, "PopupModals/ShowQuestionPopup");
		currentPopupModal = _questionPopup.GetComponent<PopupModal>();
		currentPopupModal.Question(posCallback, negCallback, bodyText, posBtnText, negBtnText);
	}

	#endregion

	#region Store Popup

	public static void ShowStorePopup(bool _active = true)
	{
		Instance.StorePopup(_active);

		// Opening is reported to analytics; closing is not.
		if (_active)
		{
			AnalyticsController.Instance.TrackOpenStore();
		}
	}

	private void StorePopup(bool _active)
	{
		// Fetched, and created if needed, even when _active is false, so PopupStore is set either
		// way before the popup is hidden.
		_storePopup = GetPopup(_storePopup, "PopupModals/ShowStorePopup");
		PopupStore = _storePopup.GetComponent<StoreModal>();
		// Hidden as ClosePopup hides, so isPopupOpen still counts another popup that is open.
		if (!_active)
		{
			OnClosePopup(_storePopup);
		}
	}

	#endregion

	#region Card Description Popup

	public static void ShowCardDescription(CardModel cardModel)
	{
		Instance.CardDescription(cardModel);
	}

	private void CardDescription(CardModel cardModel)
	{
		// Both overloads fill the same popup instance.
		_cardDescriptionPopup = GetPopup(_cardDescriptionPopup, "PopupModals/ShowCardDescription");
		_cardDescriptionPopup.GetComponent<ShowCardDescription>().ShowDescription(cardModel);
	}

	public static void ShowCardDescription(CardModel cardModel, Action callback, bool isGoldCost, int purchaseCost)
	{
		Instance.CardDescription(cardModel, callback, isGoldCost, purchaseCost);
	}

	private void CardDescription(CardModel cardModel, Action callback, bool isGoldCost, int purchaseCost)
	{
		_cardDescriptionPopup = GetPopup(_cardDescriptionPopup, "PopupModals/ShowCardDescription");
		_cardDescriptionPopup.GetComponent<ShowCardDescription>().ShowDescription(cardModel, callback, isGoldCost, purchaseCost);
	}

	#endregion

	#region Watch Video Popup

	public static void ShowWatchVideo(Action confirmCallback, int reward)
	{
		Instance.WatchVideo(confirmCallback, reward);
	}

	private void WatchVideo(Action _confirmCallback, int _reward)
	{
		_watchVideoPopup = GetPopup(_watchVideoPopup, "PopupModals/ShowWatchVideo");
		currentPopupModal = _watchVideoPopup.GetComponent<PopupModal>();
		currentPopupModal.WatchVideo(_confirmCallback, _reward);
	}

	#endregion

	#region Tutorial Popup

	public static void ShowTutorialPopup(Action confirmCallback = null, King kingMood = King.Happy, LangKeys bodyText = LangKeys.None, LangKeys posBtnText = LangKeys.Ok)
	{
		// The king's mood is passed on to PopupModal.Tutorial along with the translated texts.
		Instance.TutorialPopup(confirmCallback, kingMood, LocalizationManager.GetKeys(bodyText), LocalizationManager.GetKeys(posBtnText));
	}

	private void TutorialPopup(Action confirmCallback, King kingMood, string bodyText, string posBtnText)
	{
		_tutorialPopup = GetPopup(_tutorialPopup, "PopupModals/ShowTutorialPopup");
		currentPopupModal = _tutorialPopup.GetComponent<PopupModal>();
		currentPopupModal.Tutorial(confirmCallback, kingMood, bodyText, posBtnText);
	}

	#endregion
	
	#region News Popup

	public static void ShowNewsPopup()
	{
		Instance.NewsPopup();
	}
	
	private void NewsPopup()
	{
		_newsPopup = GetPopup(_newsPopup, "PopupModals/PopupNews");
	}

	#endregion

	#region Currencies Feedback

	public static void ShowCurrenciesFeedback(int amount, Vector3 pos, Currency currency)
	{
		Instance.CurrenciesFeedback(amount, pos, currency);
	}

	private void CurrenciesFeedback(int amount, Vector3 pos, Currency currency)
	{
		_currenciesFeedPopup = GetPopup(_currenciesFeedPopup, _currenciesFeedbackPrefab);
		// One feedback object serves overlapping calls: it deactivates itself after its last
		// animation, and the next call reactivates it here.
		_currenciesFeedPopup.GetComponent<CurrenciesFeedback>().CurrencyFeedback(amount, currency, pos);
	}

	#endregion

	#region Level Up Feedback

	public static void ShowLevelUpFeedback()
	{
		Instance.LevelUpFeedback();
	}

	private void LevelUpFeedback()
	{
		_levelUpFeedPopup = GetPopup(_levelUpFeedPopup, _levelUpFeedbackPrefab);
	}

	#endregion

	#region Tooltips

	public static void ShowTooltip(string text, Vector3 pos)
	{
		Instance.Tooltip(text, pos);
	}

	private void Tooltip(string text, Vector3 pos)
	{
		_tooltipObj = GetPopup(_tooltipObj, _tooltipPrefab);
		PopupTooltip = _tooltipObj.GetComponent<PopupTooltip>();
		PopupTooltip.ShowTooltip(text, pos);
	}

	#endregion

	#region Starter Pack

	public static void ShowStarterPack()
	{
        Instance.StarterPack();
    }

    private void StarterPack()
    {
        // Only shows the popup, with no call on its components.
        _starterPackObj = GetPopup(_starterPackObj, _starterPackPrefab);
    }

    #endregion

    #region Profile Popup

    public static void ShowProfilePopup()
    {
        Instance.ProfilePopup();
    }

    private void ProfilePopup()
    {
        _profileObj = GetPopup(_profileObj, _profilePrefab);
    }

    #endregion

	#region Rate Popup

	public static void ShowRatePopup(Action confirmCallback)
	{
		Instance.RatePopup(confirmCallback);
	}

	private void RatePopup(Action confirmCallback)
	{
		_rateObj = GetPopup(_rateObj, _ratePrefab);
		currentPopupModal = _rateObj.GetComponent<PopupModal>();
		// Same pattern as the Resources popups, but with a prefab assigned in the inspector.
		currentPopupModal.Rate(confirmCallback);
	}

	#endregion

	#region Event Popup

	public static void ShowEventPopup()
	{
		Instance.EventPopup();
	}

	private void EventPopup()
	{
		_eventObj = GetPopup(_eventObj, _eventPrefab);
	}

    #endregion

    /// <summary>
    /// Shows a popup from its cached object, or creates it from a Resources path on the first call;
    /// the caller must store the returned object back in its field, because the argument is passed
    /// by value.
    /// </summary>
    private GameObject GetPopup(GameObject popupObj, string resourcesPath)
	{
		// The flag is set on each call, whether the popup is reused or created.
		isPopupOpen = true;
		if (popupObj != null)
		{
			popupObj.SetActive(true);
		}
		else
		{
			var prefab = Resources.Load(resourcesPath) as GameObject;
			// The new popup becomes a child of the first registered UIRoot and is listed for the
			// isPopupOpen check.
			popupObj = NGUITools.AddChild(UIRoot.list[0].gameObject, prefab);
			_popupsList.Add(popupObj);
		}

		return popupObj;
	}

	/// <summary>
	/// Same as the path version, but instantiates a prefab assigned in the inspector.
	/// </summary>
	private GameObject GetPopup(GameObject popupObj, GameObject prefab)
    {
        isPopupOpen = true;
        if (popupObj != null)
        {
            popupObj.SetActive(true);
        }
        else
        {
            popupObj = NGUITools.AddChild(UIRoot.list[0].gameObject, prefab);
            _popupsList.Add(popupObj);
        }

        return popupObj;
    }
}
