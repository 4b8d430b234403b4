/*
 * Drives the top bar that shows gold, diamonds and player level, with back, store and profile
 * buttons. While enabled it listens to the currency change event and redraws from the values that
 * event passes. During the tutorial the buttons are locked, and a first play shows zeros. Start
 * wires the buttons and creates the store popup hidden if none exists yet, so the promo alert can
 * be decided up front.
 */
using UnityEngine;
using Game.Backend.DataModels;

public class HeadingUI : MonoBehaviour
{

    [SerializeField] private EventDelegate btnBackCallback = null;
    [SerializeField] private UIButton btnBack = null;
    [SerializeField] private UIButton btnProfile = null;
    [SerializeField] private UIButton btnStore = null;
    [SerializeField] private GameObject storeAlertIcon = null;

    [SerializeField] private GameObject goldContainer = null;
    [SerializeField] private GameObject diamondContainer = null;
    [SerializeField] private GameObject levelContainer = null;

    [SerializeField] private UILabel gold = null;
    [SerializeField] private UILabel diamond = null;

    [SerializeField] private UILabel levelLabel = null;
    [SerializeField] private UISprite levelBarSprite = null;



    #region Properties
    public GameObject GoldContainer { get { return goldContainer; } }
    public GameObject DiamondContainer { get { return diamondContainer; } }
    public GameObject LevelContainer { get { return levelContainer; } }
    #endregion

    #region Loaders
    void OnEnable()
    {
        // The subscription here is paired with its removal in OnDisable, so each enable adds one
        // handler and each disable removes it.
        LocalGameData.CurrencyData.OnChangeMoney += RefreshMoneyDisplay;
        RefreshMoneyDisplay(LocalGameData.CurrencyData.Gold,
                            LocalGameData.CurrencyData.Diamond,
                            LocalGameData.CurrencyData.HeroExp,
                            LocalGameData.CurrencyData.PlayerLevel,
                            LocalGameData.CurrencyData.PlayerExp);

        if (Modals.Instance.HasInitTutorial)
        {
            UIUtils.SetButtonChildrenStates(btnProfile, false, false);
            ActivateButtons(false);

            // Overrides the values just drawn, so a first play during the tutorial shows all
            // zeros.
            if(LocalGameData.GeneralData.FirstPlay)
                RefreshMoneyDisplay(0, 0, 0, 0, 0);
        }
    }

    void OnDisable()
    {
        LocalGameData.CurrencyData.OnChangeMoney -= RefreshMoneyDisplay;
    }

    void Start()
    {
        EventDelegate.Set(btnBack.onClick,
                          new EventDelegate.Callback(() => OnClickedBack()));
        EventDelegate.Set(btnStore.onClick,
                          new EventDelegate.Callback(() => OnClickedStore()));
        EventDelegate.Set(btnProfile.onClick,
                          new EventDelegate.Callback(() => OnClickedProfile()));

        // The store popup is created hidden only when none exists yet. Its promo packs are then
        // loaded, and the alert icon is shown if a promo alert is allowed.
        if (Modals.Instance.PopupStore == null)
        {
            //Creates store
            Modals.ShowStorePopup(false);
            Modals.Instance.PopupStore.UpdatePromoPacks();

            if (LocalSaveData.LocalData.CanShowPromoAlert)
                storeAlertIcon.SetActive(true);
        }
    }

    void Update()
    {
        // Escape acts as back, except during the tutorial or while a popup is marked open.
        if (Input.GetKeyDown(KeyCode.Escape) && !Modals.Instance.HasInitTutorial && !Modals.Instance.isPopupOpen)
        {
            OnClickedBack();
        }
    }


    #endregion

    #region Methods
    /// <summary>
    /// Takes the same five values the currency change event passes, so it serves both as that
    /// event's handler and for direct redraws.
    /// </summary>
    public void RefreshMoneyDisplay(int gold, int diamond, int heroExp = 0, int playerLevel = 0, int playerExp = 0)
    {
        this.gold.text = gold.ToString();
        this.diamond.text = diamond.ToString();

        levelLabel.text = playerLevel.ToString();
        // Each level takes 5 exp: level 3 with 12 exp gives 12 - 10 = 2, filling the bar to 0.4.
        // Level 0 (no data yet, or the first play's zeros) has an empty bar.
        int curExp = playerExp - 5 * Mathf.Max(playerLevel - 1, 0);
        levelBarSprite.fillAmount = curExp / 5f;
    }

    /// <summary>
    /// Gives back, store and profile the same enabled state; OnEnable passes false during the
    /// tutorial to lock them.
    /// </summary>
    public void ActivateButtons(bool _active = true)
    {
        UIUtils.SetButtonChildrenStates(btnBack, _active, false);
        UIUtils.SetButtonChildrenStates(btnStore, _active, false);
        UIUtils.SetButtonChildrenStates(btnProfile, _active, false);
    }
    #endregion

    #region Callbacks
    /// <summary>
    /// A valid inspector callback overrides the default of loading the MainScreen scene.
    /// </summary>
    private void OnClickedBack()
    {
        if (btnBackCallback.isValid)
            btnBackCallback.Execute();
        else
            SceneLoader.Load("MainScreen");
    }

    private void OnClickedStore()
    {
        Modals.ShowStorePopup(true);

        // Opening the store uses up the promo alert: the saved flag is cleared and the icon
        // hidden, so Start will not show the icon again.
        if(LocalSaveData.LocalData.CanShowPromoAlert)
        {
            LocalSaveData.LocalData.CanShowPromoAlert = false;
            storeAlertIcon.SetActive(false);
        }
    }

    private void OnClickedProfile()
    {
        AnalyticsController.Instance.TrackOpenProfile();
        Modals.ShowProfilePopup();
    }

    private void ExitConfirm()
    {
        Application.Quit();
    }
    #endregion


}
