/*
 * Runs the main screen's settings popup: audio, a battery-saving frame rate, shadows, the Facebook
 * link, language cycling, name change, account recovery and an auto-scrolling credits panel.
 * StartConfigurations must run once before the other members are used, because it fetches the
 * toggles and the credits panel, binds the buttons and pushes saved settings onto the toggles.
 * Settings are read from and written back to LocalSaveData. Audio state lives in SoundManager and
 * is read back after each change. The openedPanel field records which layer is open: 0 at start, 1
 * for config, 2 for credits. Update auto-scrolls only in state 2, and MainScreenViewController
 * reads this value and lowers it when closing layers.
 */
using System;
using UnityEngine;
using GameSparks.Core;
using GameSparks.Api.Requests;
using Game.Backend.DataModels;
using GameSparks.Api.Responses;
using com.zaltelio.standards;

public class ConfigViewController : MainScreenElement
{
    [SerializeField] private GameObject configPopup;
    [SerializeField] private GameObject creditsPopup;
    [SerializeField] private GameObject changeNamePopup;
    [SerializeField] private GameObject recoverAccountPopup;
    [SerializeField] private UIButton btnConfig;
    [SerializeField] private UIButton btnCloseOverlay;
    [SerializeField] private UIButton btnSound;
    [SerializeField] private UIButton btnMusic;
    [SerializeField] private UIButton btnBattery;
    [SerializeField] private UIButton btnShadow;
    [SerializeField] private UIButton btnFB;
    [SerializeField] private GameObject fbOn;
    [SerializeField] private GameObject fbOff;
    [SerializeField] private UIButton btnLanguage;
    [SerializeField] private UIButton btnChangeName;
    [SerializeField] private UIButton btnShowRecoverId;
    [SerializeField] private UILabel recoverIdLabel;
    [SerializeField] private UIButton btnCredits;
    //Credits
    [SerializeField] private UIScrollView creditsSV;
    /// <summary>
    /// How far the credits may travel: auto-scroll stops once the panel's vertical clip offset
    /// reaches minus this value.
    /// </summary>
    [SerializeField] private float textMaxOffset = 1450f;
    /// <summary>
    /// Per-second factor that Update multiplies by the frame time before passing it to Scroll.
    /// </summary>
    [SerializeField] private float scrollSpeed = -0.4f;

    private UIPanel svPanel;
    /// <summary>
    /// Set by the first drag on the credits view, which ends the auto-scroll so the position the
    /// player chose is kept.
    /// </summary>
    private bool hasDraggedSV = false;

    //Config
    private int openedPanel = 0;
    private UIToggle toggleMusic;
    private UIToggle toggleSound;
    private UIToggle toggleBattery;
    private UIToggle toggleShadows;
    /// <summary>
    /// Index into Localization.knownLanguages; OnClickedLanguage advances it and
    /// CheckConfigurations restores it from saved data.
    /// </summary>
    private int selectedLanguage;

    #region PROPERTIES
    public GameObject ConfigPopup { get { return configPopup; } }
    public GameObject CreditsPopup { get { return creditsPopup; } }
    public GameObject ChangeNamePopup { get { return changeNamePopup; } }
    public GameObject RecoverAccountPopup { get { return recoverAccountPopup; } }
    public GameObject CloseOverlay { get { return btnCloseOverlay.gameObject; } }
    public int OpenedPanel
    {
        get
        {
            return openedPanel;
        }
        set
        {
            openedPanel = value;
        }
    }
    #endregion

    #region GENERAL
    private void OnEnable()
    {
        // Resetting the label on every enable puts ClickedShowRecoverId back at its first step,
        // where the next tap reveals the id instead of copying it.
        recoverIdLabel.text = Localization.Get("ViewRecoverId");
    }

    private void OnDestroy()
    {
        creditsSV.onDragStarted -= OnDraggedSV;
    }

    private void Update()
    {
        // Example: with scrollSpeed -0.4 and a 0.02 s frame, Scroll receives -0.008; this repeats
        // each frame until the clip offset passes -textMaxOffset.
        if (openedPanel == 2 && !hasDraggedSV)
        {
            if (svPanel.clipOffset.y > -textMaxOffset)
            {
                creditsSV.Scroll(Time.deltaTime * scrollSpeed);
            }
            else
            {
                creditsSV.Scroll(0);
            }
        }
    }
    #endregion

    #region IMPLEMENTATIONS
    public void StartConfigurations()
    {
        svPanel = creditsSV.GetComponent<UIPanel>();

        toggleBattery = btnBattery.GetComponent<UIToggle>();
        toggleShadows = btnShadow.GetComponent<UIToggle>();
        toggleMusic = btnMusic.GetComponent<UIToggle>();
        toggleSound = btnSound.GetComponent<UIToggle>();

        creditsSV.onDragStarted += OnDraggedSV;

        // Facebook icons are refreshed whenever the connection reports a login, not only when the
        // popup opens.
        manager.model.GameSparksConnection.OnFacebookConnected += CheckFacebook;

        // EventDelegate.Set replaces each button's handler list, so the bindings do not stack.
        EventDelegate.Set(btnConfig.onClick, OnClickedConfig);
        EventDelegate.Set(btnSound.onClick, OnClickedSound);
        EventDelegate.Set(btnMusic.onClick, OnClickedMusic);
        EventDelegate.Set(btnBattery.onClick, OnClickBattery);
        EventDelegate.Set(btnShadow.onClick, OnClickedShadow);
        EventDelegate.Set(btnCredits.onClick, OnClickedCredits);
        // The Facebook button calls the connection directly; CheckFacebook disables this button
        // once the player is logged in.
        EventDelegate.Set(btnFB.onClick, manager.model.GameSparksConnection.ConnectWithFacebook);
        EventDelegate.Set(btnLanguage.onClick, OnClickedLanguage);
        EventDelegate.Set(btnShowRecoverId.onClick, ClickedShowRecoverId);

        // Must come after the toggles are fetched above, since it writes their values.
        CheckConfigurations();

        // While the initial tutorial runs, the config button's children are put in the false,
        // false state.
        if (Singleton<Modals>.Instance.HasInitTutorial)
        {
            UIUtils.SetButtonChildrenStates(btnConfig, false, false);
        }
    }

    /// <summary>
    /// Copies the saved battery and shadow choices onto their toggles and maps the saved language
    /// name to selectedLanguage. It then syncs the audio toggles and applies the frame rate for the
    /// restored battery setting.
    /// </summary>
    private void CheckConfigurations()
    {
        toggleBattery.value = LocalSaveData.LocalData.CanSaveBattery;
        toggleShadows.value = LocalSaveData.LocalData.CanShowShadows;

        string chosenLanguage = LocalSaveData.LocalData.ChosenLanguage;

        // A saved name that matches none of these leaves selectedLanguage unchanged, which is 0 on
        // the first call.
        if (chosenLanguage.Equals("English"))
        {
            selectedLanguage = 0;
        }
        else if (chosenLanguage.Equals("Portuguese-BR"))
        {
            selectedLanguage = 1;
        }
        else if (chosenLanguage.Equals("Espanol-ES"))
        {
            selectedLanguage = 2;
        }
        else if (chosenLanguage.Equals("Russian"))
        {
            selectedLanguage = 3;
        }
        else if (chosenLanguage.Equals("German"))
        {
            selectedLanguage = 4;
        }

        CheckAudioVisuals();
        CheckBattery();
    }
    #endregion

    #region CONFIG
    private void OnClickedConfig()
    {
        configPopup.SetActive(true);
        CloseOverlay.SetActive(true);
        openedPanel = 1;
        // Re-read on every opening so the icons match the current login state.
        CheckFacebook();
    }

    private void CheckFacebook()
    {
        bool isFacebookOn = manager.model.GameSparksConnection.IsFacebookLoggedIn();

        fbOn.SetActive(isFacebookOn);
        fbOff.SetActive(!isFacebookOn);
        // The button is disabled while logged in, so a connect cannot be started again.
        btnFB.enabled = !isFacebookOn;
    }

    #region AUDIO
    private void OnClickedSound()
    {
        Singleton<SoundManager>.Instance.ToggleSFX();
        // The toggles are set from SoundManager's state rather than from the click, so they show
        // what the manager actually did.
        CheckAudioVisuals();
    }

    private void OnClickedMusic()
    {
        Singleton<SoundManager>.Instance.ToggleMusic();
        CheckAudioVisuals();
    }

    private void CheckAudioVisuals()
    {
        toggleMusic.value = Singleton<SoundManager>.Instance.IsMusicActive;
        toggleSound.value = Singleton<SoundManager>.Instance.IsSFXActive;
    }
    #endregion

    #region BATTERY
    private void OnClickBattery()
    {
        // Copies the toggle's current state into saved data, then CheckBattery applies it.
        if (toggleBattery.value)
        {
            LocalSaveData.LocalData.CanSaveBattery = true;
        }
        else
        {
            LocalSaveData.LocalData.CanSaveBattery = false;
        }
        CheckBattery();
    }

    private void CheckBattery()
    {
        // Battery saving caps Application.targetFrameRate at 30; otherwise it is 60.
        if (toggleBattery.value)
        {
            Application.targetFrameRate = 30;
        }
        else
        {
            Application.targetFrameRate = 60;
        }
    }
    #endregion

    #region SHADOW
    private void OnClickedShadow()
    {
        // Only saved here; nothing in this class applies shadows.
        if (toggleShadows.value)
        {
            LocalSaveData.LocalData.CanShowShadows = true;
        }
        else
        {
            LocalSaveData.LocalData.CanShowShadows = false;
        }
    }
    #endregion

    #region CHANGE NAME
    public void OnClickedChangeName(UIInput _input)
    {
        // Prefills the input with the current player name.
        _input.value = LocalGameData.PersonalData.PlayerName;
    }

    public void OnConfirmChangeName(UIInput _input, GameObject _popup)
    {
        // Only an exactly empty value is rejected; whitespace is sent to the server.
        if (_input.value != string.Empty)
        {
            // The reply arrives asynchronously. The local name changes only after the server
            // accepts it, and on an error the popup stays open behind the warning.
            new ChangeUserDetailsRequest().SetDisplayName(_input.value).Send((response) =>
            {
                if (!response.HasErrors)
                {
                    LocalGameData.PersonalData.PlayerName = _input.value;
                    _popup.SetActive(false);
                    UIUtils.SetButtonChildrenStates(btnChangeName, true, false);
                }
                else
                {
                    Modals.ShowWarning(null, LangKeys.SomethingWrong, LangKeys.Ok);
                }
            });
        }
        else
        {
            Modals.ShowWarning(null, LangKeys.PleaseChooseNick, LangKeys.Ok);
        }
    }
    #endregion

    #region CREDITS
    private void OnClickedCredits()
    {
        creditsPopup.SetActive(true);
        openedPanel = 2;
    }
    #endregion

    #region LANGUAGE
    private void OnClickedLanguage()
    {
        selectedLanguage++;

        // Wraps to the first language: with five known languages, index 4 becomes 5 and then 0.
        if (selectedLanguage >= Localization.knownLanguages.Length)
        {
            selectedLanguage = 0;
        }

        OnChangeLanguage(selectedLanguage);
    }

    private void OnChangeLanguage(int languageIndex)
    {
        string language = Localization.knownLanguages[languageIndex];

        // Applies the language at once and saves its name, so CheckConfigurations can restore the
        // index later.
        Localization.language = language;

        LocalSaveData.LocalData.ChosenLanguage = language;
    }
    #endregion

    #region RECOVER ACCOUNT
    public void OnClickedEditRecoverId(UIInput input)
    {
        input.isSelected = true;
    }

    public void RecoverAccount(string playerId)
    {
        // Recovery runs only if the player answers yes.
        Modals.ShowQuestionPopup(() =>
        {
            ConfirmRecoverAccount(playerId);
        }, null, LangKeys.ConfirmRecoverAccount, LangKeys.Yes, LangKeys.No);
    }

    private void ConfirmRecoverAccount(string playerId)
    {
        // An empty id is rejected locally, without a server call.
        if (string.IsNullOrEmpty(playerId))
        {
            Modals.ShowWarning(null, LangKeys.RecoverIdNotFound, LangKeys.Retry);
            return;
        }

        Modals.ShowLoadingPopup();
        // Asks the server event SEARCH_PLAYER for the device id tied to this player id; the
        // loading popup is closed first in every reply branch.
        new LogEventRequest().SetEventKey("SEARCH_PLAYER").SetEventAttribute("userId", playerId).Send(response =>
        {
            Modals.CloseLoading();

            if (response.HasErrors)
            {
                Modals.ShowWarning(null, LangKeys.RecoverIdNotFound, LangKeys.Retry);
            }
            else
            {
                // A missing or empty deviceId is treated like a not-found error.
                string deviceId = response.ScriptData.GetString("deviceId");

                if (string.IsNullOrEmpty(deviceId))
                {
                    Modals.ShowWarning(null, LangKeys.RecoverIdNotFound, LangKeys.Retry);
                    return;
                }

                manager.model.GameSparksConnection.RecoverAuthentication(deviceId);
            }
        });
    }

    private void ClickedShowRecoverId()
    {
        string userId = LocalGameData.GeneralData.UserID;

        // Two-step flow: while the label shows the placeholder text, a tap reveals the id; any
        // later tap copies it.
        if (recoverIdLabel.text.Equals(Localization.Get("ViewRecoverId")))
        {
            recoverIdLabel.text = string.Format("{0} - {1}", userId, Localization.Get("TapToCopy"));
        }
        else
        {
            // On platforms other than Android and iPhone, the copy tap does nothing.
            if (Application.platform == RuntimePlatform.Android)
            {
                AndroidNative.CopyToClipboard(userId);
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                IOSNativeUtility.CopyToClipboard(userId);
            }
        }
    }
    #endregion
    #endregion

    #region COMMON METHODS
    private void OnDraggedSV()
    {
        hasDraggedSV = true;
    }

    /// <summary>
    /// Shows the "on" object when the toggle is set and the "off" object otherwise.
    /// </summary>
    public void ToggleHelper(UIToggle toggle, GameObject off, GameObject on)
    {
        off.SetActive(!toggle.value);
        on.SetActive(toggle.value);
    }
    #endregion
}
