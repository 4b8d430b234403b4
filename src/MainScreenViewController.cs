/*
 * Drives the main menu from connection to navigation. While enabled, it shows a connecting text
 * and polls each frame until GameSparks is authenticated and Photon is connected, then asks for a
 * tap. ActivateLoginPanel then either scrolls down to the menu or asks for a login and a name.
 * Game platform sign-in is retried from PlayerPrefs flags that record an earlier success or
 * refusal. SetupMainScreen, called from MainScreenModel.Start, binds the scene buttons and the
 * config controller. The static canShowIntro lets later visits skip the intro, and OnClickedExit
 * closes the config layers one at a time before offering to quit.
 */
using UnityEngine;
using System.Collections;
using Game.Backend;
using Game.Backend.DataModels;
using System.Linq;
using System;
using com.zaltelio.standards;

public class MainScreenViewController : MainScreenElement
{
    [SerializeField] private ConfigViewController configController;
    [SerializeField] private UIButton[] sceneBtns;
    [SerializeField] private UIWidget titleWidget;
    [SerializeField] private GameObject dummyContainer;
    [SerializeField] private GameObject blockPanel;
    [SerializeField] private GameObject debugPanel;
    [SerializeField] private UILabel debugLabel;
    [SerializeField] private UIScrollView scrollView;
    [SerializeField] private UIButton btnServicesLogin;
    [SerializeField] private UIButton btnLeaderboard;
    [SerializeField] private UIButton btnAchievements;
    [SerializeField] private GameObject storeAlertIcon;
    [SerializeField] private UILabel introTextLabel;
    [SerializeField] private GameObject loginPanel;
    [SerializeField] private GameObject loginBox;
    [SerializeField] private GameObject chooseNameBox;
    [SerializeField] private UIInput nameInput;
    [SerializeField] private UIButton btnFB;

    /// <summary>
    /// Static, so it survives scene reloads; IntroAnim clears it, after which Awake and
    /// WaitScrollViewReset jump straight to the end state.
    /// </summary>
    public static bool canShowIntro = true;
    /// <summary>
    /// Guards Update so the tap text is set once per enable.
    /// </summary>
    private bool connected = false;

    private void Awake()
    {
        if (!canShowIntro)
        {
            blockPanel.SetActive(false);
            titleWidget.gameObject.SetActive(false);
        }

        scrollView.ResetPosition();
    }

    #region CONNECT
    private void OnEnable()
    {
        connected = false;
        introTextLabel.text = Localization.Get("Connecting");
        Singleton<GamePlatform>.Instance.GamePlatformInitialized += OnGamePlatformSigned;

        // Existing players only. Unity's GetInt returns 0 for a missing key, so neither flag
        // counts until a sign-in result has been stored.
        if (!LocalGameData.GeneralData.FirstPlay)
        {
            if (GamePlatform.isSignedIn())
            {
                OnGamePlatformSigned(true);
            }

            // A recorded refusal stops automatic sign-in attempts.
            if (PlayerPrefs.GetInt("GPRefused") == 1)
            {
                return;
            }

            // Signed in before but not now: sign-in is started again without a tap.
            if (!GamePlatform.isSignedIn() && PlayerPrefs.GetInt("GPSigned") == 1)
            {
                OnClickedServicesLogin();
            }
        }
    }

    private void OnDisable()
    {
        Singleton<GamePlatform>.Instance.GamePlatformInitialized -= OnGamePlatformSigned;
        StopAllCoroutines();
    }

    private void Update()
    {
        if (!connected && GameSparks.Core.GS.Authenticated && PhotonNetwork.connected)
        {
            connected = true;
            introTextLabel.text = Localization.Get("TapStart");
        }
    }
    #endregion

    #region SETUP
    public void SetupMainScreen()
    {
        // Waits until the end of the frame so the scroll view has its final size before it is
        // reset and the container is placed.
        StartCoroutine(WaitScrollViewReset());

        configController.StartConfigurations();

        for (int i = 0; i < sceneBtns.Length; i++)
        {
            // NGUI binds by method name, so renaming ChangeScene breaks these buttons. Button i
            // gets SceneNames[i], so sceneBtns must hold no more than SceneNames' eight entries.
            EventDelegate sceneClick = new EventDelegate(this, "ChangeScene");
            sceneClick.parameters[0].value = manager.model.SceneNames[i];

            EventDelegate.Set(sceneBtns[i].onClick, sceneClick);
        }
        EventDelegate.Set(btnServicesLogin.onClick, OnClickedServicesLogin);
        EventDelegate.Set(btnLeaderboard.onClick, OnClickedLeaderboard);
        EventDelegate.Set(btnAchievements.onClick, OnClickedAchievements);

        EventDelegate.Set(btnFB.onClick, manager.model.GameSparksConnection.ConnectWithFacebook);
        // MainScreenModel.OnDisable clears this event, which removes this subscription along with
        // the others.
        manager.model.GameSparksConnection.OnFacebookConnected += FacebookConnected;

        if (Singleton<SceneLoader>.Instance.PreviousScene.Equals(SceneLoader.sceneGameplayHalloween))
        {
            Modals.ShowEventPopup();
        }

        CheckStarterPack();

        // Any key other than the production value shows the debug panel; only the dev and test
        // keys set a label.
        if (!GameSparksSettings.ApiKey.Equals("YOUR_PROD_API_KEY"))
        {
            debugPanel.SetActive(true);

            if (GameSparksSettings.ApiKey.Equals("YOUR_DEV_API_KEY"))
            {
                debugLabel.text = "BATL DEV";
            }
            else if (GameSparksSettings.ApiKey.Equals("YOUR_TEST_API_KEY"))
            {
                debugLabel.text = "BATL TEST";
            }
        }
    }

    /// <summary>
    /// Offers the starter pack only after a battle, and only to players with more than five
    /// battles, without hero 18, within seven days of first access and at least eight hours after
    /// it was last shown. Purchases must be connected and virtual goods refreshed. Example: 6
    /// battles, day 3, last shown 9 hours ago, store ready: the pack shows.
    /// </summary>
    private void CheckStarterPack()
    {
        if (Singleton<SceneLoader>.Instance.HasBattled)
        {
            if (LocalGameData.RankingData.PlayerBattles <= 5)
            {
                return;
            }

            if (LocalGameData.HeroData.AllHeroes.Any(x => x.HeroID == 18))
            {
                return;
            }

            if ((DateTime.Now - LocalSaveData.LocalData.FirstAccessTime).TotalDays > 7)
            {
                return;
            }

            if ((DateTime.Now - LocalSaveData.LocalData.StarterPackLastShownTime).TotalHours >= 8)
            {
                if (InitIAP.IsConnected() && LocalGameData.VirtualGoodsData.IsRefreshed)
                {
                    Modals.ShowStarterPack();
                    // Stamped only when the pack is actually shown, so an unready store lets the
                    // offer come up on a later visit.
                    LocalSaveData.LocalData.StarterPackLastShownTime = DateTime.Now;
                }
            }
        }
    }

    private IEnumerator WaitScrollViewReset()
    {
        yield return new WaitForEndOfFrame();

        scrollView.ResetPosition();

        if (!canShowIntro)
        {
            // Matches the end position IntroAnim tweens to, so a skipped intro looks the same as a
            // finished one.
            dummyContainer.transform.localPosition = new Vector3(0, -scrollView.panel.height, 0);
        }
    }
    #endregion

    #region CONNECTED
    private void FacebookConnected()
    {
        Singleton<AnalyticsController>.Instance.TrackLoginMethod("Facebook");
        DeactivateLoginPanel();
    }
    #endregion

    #region LOGIN
    public void ActivateLoginPanel()
    {
        // Acts only once Update has switched to the tap text, meaning both connections are up.
        if (introTextLabel.text == Localization.Get("TapStart"))
        {
            if (GameSparks.Core.GS.Authenticated && !string.IsNullOrEmpty(LocalGameData.PersonalData.PlayerName))
            {
                ScrollDown();
            }
            else
            {
                loginPanel.SetActive(true);
            }
        }
    }

    public void DeactivateLoginPanel()
    {
        if (GameSparks.Core.GS.Authenticated)
        {
            chooseNameBox.SetActive(true);
            OnClickedEditName(nameInput);
            loginBox.SetActive(false);
        }
    }

    public void OnClickedEditName(UIInput _input)
    {
        // Selects the given input, but always fills nameInput.
        _input.isSelected = true;
        nameInput.value = LocalGameData.PersonalData.PlayerName;
    }

    public void OnClickedLogin()
    {
        if (nameInput.value != string.Empty)
        {
            // Error responses are ignored, which leaves the login panel open.
            new GameSparks.Api.Requests.ChangeUserDetailsRequest().SetDisplayName(nameInput.value).Send((response) =>
            {
                if (!response.HasErrors)
                {
                    LocalGameData.PersonalData.PlayerName = nameInput.value;
                    loginPanel.SetActive(false);
                    ScrollDown();
                    Singleton<AnalyticsController>.Instance.SetUserId(LocalGameData.GeneralData.UserID);

                    if (!GamePlatform.isSignedIn())
                    {
                        OnClickedServicesLogin();
                    }
                }
            });
        }
        else
        {
            Modals.ShowWarning(null, LangKeys.PleaseChooseNick, LangKeys.Ok);
        }
    }
    #endregion

    #region GAMEPLATFORM
    private void OnGamePlatformSigned(bool _isSigned)
    {
        if (_isSigned)
        {
            btnServicesLogin.gameObject.SetActive(false);
            btnLeaderboard.gameObject.SetActive(true);
            btnAchievements.gameObject.SetActive(true);

            // Tracks the login method only on the first successful sign-in, before the flag is
            // stored.
            if (PlayerPrefs.GetInt("GPSigned") != 1)
            {
                Singleton<AnalyticsController>.Instance.TrackLoginMethod("GooglePlay");
            }
            PlayerPrefs.SetInt("GPSigned", 1);
        }
        else
        {
            // Stops OnEnable's automatic sign-in retries on later visits.
            PlayerPrefs.SetInt("GPRefused", 1);
        }
    }

    private void OnClickedServicesLogin()
    {
        GamePlatform.Init("YOUR_SENDER_ID");
    }

    private void OnClickedLeaderboard()
    {
        GamePlatform.ShowLeaderboards();
    }

    private void OnClickedAchievements()
    {
        GamePlatform.ShowAchievements();
    }
    #endregion

    #region CHANGE SCENE
    public void ScrollDown()
    {
        // Without authentication nothing happens, including the intro.
        if (!GameSparks.Core.GS.Authenticated)
        {
            return;
        }

        StartCoroutine(IntroAnim());
        LocalGameData.CurrencyData.Refresh(null);

        MetaData.GameNews gameNews = LocalGameData.MetaData.GameNewsMetadata;

        // News shows when the saved date is before today (yesterday gives Days 1) or when the
        // first description differs from the saved one; only the date is updated here.
        if (((DateTime.Today - LocalSaveData.LocalData.NewsDate).Days > 0) || (gameNews.Descriptions != null && !LocalSaveData.LocalData.NewsDescription.Equals(gameNews.Descriptions[0])))
        {
            LocalSaveData.LocalData.NewsDate = DateTime.Today;
            Modals.ShowNewsPopup();
        }
    }

    private IEnumerator IntroAnim()
    {
        // Cleared first, so later loads skip the intro even if this coroutine is stopped partway.
        canShowIntro = false;

        // Moves the title up by its own height and the container down by the panel height over 0.5
        // s.
        TweenPosition.Begin(titleWidget.gameObject, 0.5f, new Vector3(0, titleWidget.height + titleWidget.transform.localPosition.y, 0)).method = UITweener.Method.EaseOut;
        TweenPosition.Begin(dummyContainer, 0.5f, new Vector3(0, -scrollView.panel.height, 0)).method = UITweener.Method.EaseOut;

        // A realtime wait, so the panels are hidden even when the time scale is zero.
        yield return new WaitForSecondsRealtime(0.5f);

        blockPanel.SetActive(false);
        titleWidget.gameObject.SetActive(false);
    }

    private void ChangeScene(string sceneName)
    {
        if (sceneName.Equals("Shop"))
        {
            Modals.ShowStorePopup(true);

            // Opening the shop consumes the promo alert and hides its icon.
            if (LocalSaveData.LocalData.CanShowPromoAlert)
            {
                LocalSaveData.LocalData.CanShowPromoAlert = false;
                storeAlertIcon.SetActive(false);
            }
        }
        else if (sceneName.Equals("Events"))
        {
            Modals.ShowEventPopup();
        }
        else if (sceneName.Equals("Exit"))
        {
            Modals.ShowQuestionPopup(ExitConfirm, null, LangKeys.ConfirmExit, LangKeys.Yes, LangKeys.No);
        }
        else if (sceneName.Equals(SceneLoader.sceneGameplay))
        {
            // On first play, gameplay routes to the next tutorial part instead of loading the
            // scene.
            if (LocalGameData.GeneralData.FirstPlay)
            {
                Singleton<TutorialManager>.Instance.controller.ChangeTutorialPart();
            }
            else
            {
                SceneLoader.Load(sceneName);
            }
        }
        else
        {
            // Other scenes load directly, not through SceneLoader.
            UnityEngine.SceneManagement.SceneManager.LoadScene(sceneName);
        }
    }
    #endregion

    #region QUIT GAME
    public void OnClickedExit()
    {
        // Order matters: credits sits over the config popup, so it is closed first and the state
        // steps back to 1, which leaves config open.
        if (configController.OpenedPanel == 2)
        {
            configController.CreditsPopup.SetActive(false);
            configController.OpenedPanel--;
        }
        else if (configController.RecoverAccountPopup.activeSelf)
        {
            configController.RecoverAccountPopup.SetActive(false);
        }
        else if (configController.ChangeNamePopup.activeSelf)
        {
            configController.ChangeNamePopup.SetActive(false);
        }
        else if (configController.ConfigPopup.activeSelf)
        {
            configController.ConfigPopup.SetActive(false);
            configController.CloseOverlay.SetActive(false);
        }
        else
        {
            Modals.ShowQuestionPopup(ExitConfirm, null, LangKeys.ConfirmExit, LangKeys.Yes, LangKeys.No);
        }
    }

    private void ExitConfirm()
    {
        Application.Quit();
    }
    #endregion
    #region DEBUG OPTIONS
    public void OnClickShowHideTestOptions(GameObject options)
    {
        options.SetActive(!options.activeSelf);
    }

    public void OnClickTestTutorial()
    {
        LocalSaveData.TutorialData.IsTestTutorialActive = true;
        SceneLoader.Load(SceneLoader.sceneLoading);
    }

    public void OnClickAddGold()
    {
        LocalGameData.CurrencyData.AddGold(5000);
        // Shows a warning with an empty key, then overwrites its body with the message.
        Modals.ShowWarning(null, LangKeys.None, LangKeys.Ok);
        Singleton<Modals>.Instance.currentPopupModal.SetBodyText("Added 5000 Gold");
    }

    public void OnClickAddDiamond()
    {
        LocalGameData.CurrencyData.AddDiamond(5000);
        Modals.ShowWarning(null, LangKeys.None, LangKeys.Ok);
        Singleton<Modals>.Instance.currentPopupModal.SetBodyText("Added 5000 Diamond");
    }

    public void OnClickAddHeroExp()
    {
        LocalGameData.CurrencyData.AddHeroExp(5000);
        Modals.ShowWarning(null, LangKeys.None, LangKeys.Ok);
        Singleton<Modals>.Instance.currentPopupModal.SetBodyText("Added 5000 HeroExp");
    }

    public void OnClickHeyzap()
    {
        AdsController.ShowMediation();
    }
    #endregion
}
