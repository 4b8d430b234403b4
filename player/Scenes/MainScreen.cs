// The MainScreen scene: the title with tap-to-start and login, the building buttons, the settings, the alerts,
// the heading bar and the debug panel, and the tooltip prefab that Modals shows.
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class Scenes
{
	static readonly string[] mainScreenBuildings = { "Shop", "DeckScreen", "Gameplay", "Tavern", "Blacksmith", "Caravan", "Events", "Exit" };

	static partial void MainScreen ()
	{
		SceneManager.Register (SceneLoader.sceneMainScreen, MainScreenScene);
		Resources.Register ("Player/PopupTooltip", () => new GameObject ("PopupTooltip", typeof (PopupTooltip)));
	}

	static void MainScreenScene ()
	{
		var root = new GameObject ("UIRoot", typeof (UIRoot));
		var manager = Child (root, "MainScreen", typeof (MainScreenManager)).GetComponent<MainScreenManager> ();
		manager.model = Child (manager.gameObject, "Model", typeof (MainScreenModel)).GetComponent<MainScreenModel> ();
		var view = Child (manager.gameObject, "View", typeof (MainScreenViewController)).GetComponent<MainScreenViewController> ();
		manager.mainViewController = view;
		var config = Child (manager.gameObject, "Config", typeof (ConfigViewController)).GetComponent<ConfigViewController> ();
		Set (view, "configController", config);

		// The title: a tap anywhere on it starts; the login panel asks for Facebook or a guest nickname.
		var tapToStart = PopupButton (view.gameObject, "TapToStart", view, "ActivateLoginPanel");
		Set (view, "blockPanel", tapToStart);
		var intro = Child (tapToStart, "introTextLabel", typeof (UILabel)).GetComponent<UILabel> ();
		Set (view, "introTextLabel", intro);
		var scrollView = Child (view.gameObject, "scrollView", typeof (UIScrollView), typeof (UIPanel)).GetComponent<UIScrollView> ();
		Set (view, "scrollView", scrollView);
		var loginPanel = InactiveChild (view.gameObject, "loginPanel");
		var loginBox = Child (loginPanel, "loginBox");
		Set (view, "loginPanel", loginPanel);
		Set (view, "loginBox", loginBox);
		Set (view, "btnFB", Child (loginBox, "btnFB", typeof (UIButton)).GetComponent<UIButton> ());
		PopupButton (loginBox, "btnGuest", view, "DeactivateLoginPanel");
		var chooseNameBox = InactiveChild (loginPanel, "chooseNameBox");
		Set (view, "chooseNameBox", chooseNameBox);
		var nameInput = InputChild (chooseNameBox, "nameInput");
		EventDelegate.Set (nameInput.onSubmit, new EventDelegate (view, "OnClickedLogin"));
		Set (view, "nameInput", nameInput);
		PopupButton (chooseNameBox, "btnLogin", view, "OnClickedLogin");

		// The buildings, in MainScreenModel.SceneNames order.
		var town = Child (view.gameObject, "Buildings");
		var sceneBtns = new UIButton[mainScreenBuildings.Length];
		for (int i = 0; i < mainScreenBuildings.Length; i++) {
			sceneBtns [i] = Child (town, mainScreenBuildings [i], typeof (UIWidget), typeof (UIButton)).GetComponent<UIButton> ();
			Label (sceneBtns [i].gameObject, "nameLabel");
		}
		Set (view, "sceneBtns", sceneBtns);
		// The shop's promo alert: the alerts show it, the shop button clears it.
		var storeAlertIcon = InactiveChild (sceneBtns [0].gameObject, "storeAlertIcon");
		Set (view, "storeAlertIcon", storeAlertIcon);
		// The game services' buttons: the tutorial hides them until the nickname.
		var services = Child (view.gameObject, "gameServicesPanel");
		Set (view, "btnServicesLogin", Child (services, "btnServicesLogin", typeof (UIButton)).GetComponent<UIButton> ());
		Set (view, "btnLeaderboard", InactiveChild (services, "btnLeaderboard", typeof (UIButton)).GetComponent<UIButton> ());
		Set (view, "btnAchievements", InactiveChild (services, "btnAchievements", typeof (UIButton)).GetComponent<UIButton> ());

		// The debug panel (shown off the prod key): its test options open with their own button.
		var debugPanel = InactiveChild (view.gameObject, "debugPanel");
		Set (view, "debugPanel", debugPanel);
		Set (view, "debugLabel", Child (debugPanel, "debugLabel", typeof (UILabel)).GetComponent<UILabel> ());

		var testOptions = InactiveChild (debugPanel, "TestOptions");
		var showOptions = new EventDelegate (view, "OnClickShowHideTestOptions");
		showOptions.parameters [0].value = testOptions;
		EventDelegate.Set (Child (debugPanel, "btnTestOptions", typeof (UIButton)).GetComponent<UIButton> ().onClick, showOptions);
		foreach (var method in new[] { "OnClickAddGold", "OnClickAddDiamond", "OnClickAddHeroExp", "OnClickTestTutorial", "OnClickHeyzap" }) {
			PopupButton (testOptions, "btn" + method.Substring (7), view, method);
		}

		var btnConfig = MainScreenConfig (config, view);

		// Building and quest alerts, and a tooltip beside the quests.
		var alerts = Child (manager.gameObject, "Alerts", typeof (MainScreenAlertController)).GetComponent<MainScreenAlertController> ();
		Set (alerts, "caravanAlertIcon", InactiveChild (sceneBtns [5].gameObject, "alertIcon"));
		Set (alerts, "blacksmithAlertIcon", InactiveChild (sceneBtns [4].gameObject, "alertIcon"));
		Set (alerts, "deckAlertIcon", InactiveChild (sceneBtns [1].gameObject, "alertIcon"));
		Set (alerts, "tavernAlertIcon", InactiveChild (sceneBtns [3].gameObject, "alertIcon"));
		Set (alerts, "storeAlertIcon", storeAlertIcon);
		var quests = Child (alerts.gameObject, "QuestsAlert", typeof (QuestsAlert)).GetComponent<QuestsAlert> ();
		var questsIcon = InactiveChild (quests.gameObject, "questsAlertIcon");
		Set (quests, "questsAlertIcon", questsIcon);
		Set (quests, "questsLabel", Child (questsIcon, "questsLabel", typeof (UILabel)).GetComponent<UILabel> ());
		Set (alerts, "questsAlert", quests);
		Child (quests.gameObject, "questsTooltip", typeof (BoxCollider), typeof (ButtonShowTooltip)).GetComponent<ButtonShowTooltip> ().tagText = "TooltipDailyMission";

		// Back closes settings panels, then asks to quit.
		var heading = Heading (root, view, "OnClickedExit");

		// The first play's guide: the title and the town it scrolls, the buildings it shows one at a time, the login panel.
		var tutorial = Child (manager.gameObject, "Tutorial", typeof (TutorialMainScreenHandler)).GetComponent<TutorialMainScreenHandler> ();
		var title = Child (view.gameObject, "titleWidget", typeof (UIWidget)).GetComponent<UIWidget> ();
		var dummy = Child (view.gameObject, "dummyContainer", typeof (UIWidget));
		Set (Set (view, "titleWidget", title), "dummyContainer", dummy);
		Set (Set (tutorial, "titleWidget", title), "dummyWidget", dummy.GetComponent<UIWidget> ());
		Set (Set (tutorial, "sceneBtns", sceneBtns), "buildings", System.Array.ConvertAll (sceneBtns, b => b.GetComponent<UIWidget> ()));
		Set (Set (tutorial, "blockPanel", tapToStart), "introObj", intro.gameObject);
		Set (Set (Set (tutorial, "loginPanel", loginPanel), "mainSV", scrollView), "gameServicesPanel", services);
		var btnProfile = Child (heading.gameObject, "btnProfile", typeof (UIButton)).GetComponent<UIButton> ();
		Set (heading, "btnProfile", btnProfile);
		Set (Set (tutorial, "btnProfile", btnProfile), "btnConfig", btnConfig);

		new GameObject ("PhotonConnection", typeof (PhotonConnection));
	}

	// The settings button and its popup; it returns the button.
	static UIButton MainScreenConfig (ConfigViewController config, MainScreenViewController view)
	{
		var go = config.gameObject;
		var btnConfig = Child (go, "btnConfig", typeof (UIButton)).GetComponent<UIButton> ();
		Set (config, "btnConfig", btnConfig);
		var popup = InactiveChild (go, "configPopup");
		Set (config, "configPopup", popup);
		var overlay = PopupButton (go, "btnCloseOverlay", view, "OnClickedExit");
		overlay.SetActive (false);
		Set (config, "btnCloseOverlay", overlay.GetComponent<UIButton> ());
		// A toggle takes the tap before its button's handler reads it.
		foreach (var toggle in new[] { "btnSound", "btnMusic", "btnBattery", "btnShadow" }) {
			Set (config, toggle, Child (popup, toggle, typeof (UIToggle), typeof (UIButton)).GetComponent<UIButton> ());
		}
		foreach (var button in new[] { "btnFB", "btnLanguage", "btnCredits" }) {
			Set (config, button, Child (popup, button, typeof (UIButton)).GetComponent<UIButton> ());
		}
		var showRecoverId = Child (popup, "btnShowRecoverId", typeof (UIButton));
		Set (config, "btnShowRecoverId", showRecoverId.GetComponent<UIButton> ());
		Set (config, "recoverIdLabel", Child (showRecoverId, "recoverIdLabel", typeof (UILabel)).GetComponent<UILabel> ());

		var credits = InactiveChild (popup, "creditsPopup");
		Set (config, "creditsPopup", credits);
		Set (config, "creditsSV", Child (credits, "creditsSV", typeof (UIScrollView), typeof (UIPanel)).GetComponent<UIScrollView> ());

		// Change name: the button opens the panel with the current name; the input's submit or the confirm button saves it.
		var changeName = InactiveChild (popup, "changeNamePopup");
		Set (config, "changeNamePopup", changeName);
		var nameInput = InputChild (changeName, "changeNameInput");
		var btnChangeName = Child (popup, "btnChangeName", typeof (UIButton)).GetComponent<UIButton> ();
		Set (config, "btnChangeName", btnChangeName);
		EventDelegate.Set (btnChangeName.onClick, () => {
			changeName.SetActive (true);
			config.OnClickedChangeName (nameInput);
		});
		var confirm = new EventDelegate (config, "OnConfirmChangeName");
		confirm.parameters [0].value = nameInput;
		confirm.parameters [1].value = changeName;
		EventDelegate.Set (nameInput.onSubmit, confirm);
		EventDelegate.Set (Child (changeName, "btnConfirmName", typeof (UIButton)).GetComponent<UIButton> ().onClick, confirm);

		// Recover account: the button opens the panel; submitting the typed id asks to recover it.
		var recover = InactiveChild (popup, "recoverAccountPopup");
		Set (config, "recoverAccountPopup", recover);
		EventDelegate.Set (Child (popup, "btnRecoverAccount", typeof (UIButton)).GetComponent<UIButton> ().onClick, () => recover.SetActive (true));
		var recoverInput = InputChild (recover, "recoverIdInput");
		EventDelegate.Set (recoverInput.onSubmit, () => config.RecoverAccount (recoverInput.value));
		return btnConfig;
	}

	static GameObject InactiveChild (GameObject parent, string name, params System.Type[] components)
	{
		var go = Child (parent, name, components);
		go.SetActive (false);
		return go;
	}

	static UIInput InputChild (GameObject parent, string name)
	{
		var input = Child (parent, name, typeof (UIInput)).GetComponent<UIInput> ();
		input.label = Child (input.gameObject, "label", typeof (UILabel)).GetComponent<UILabel> ();
		return input;
	}
}
