// The MainScreen popups: the news prefab in Resources/PopupModals, and the prefabs Modals holds in its inspector
// fields (currencies and level-up feedback, starter pack, profile, rate and event popups), each with the buttons
// the scene would wire to its methods.
using UnityEngine;

public static partial class Scenes
{
	static partial void MainPopups ()
	{
		Resources.Register ("PopupModals/PopupNews", () => {
			var news = new GameObject ("PopupNews", typeof (PopupNews));
			PopupButton (news, "btnClose", news.GetComponent<PopupNews> (), "ClosePopup");
			return news;
		});
		Resources.Register ("Player/CurrenciesFeedback", CurrenciesFeedbackPrefab);
		Resources.Register ("Player/LevelUpFeedback", () => {
			var feedback = new GameObject ("LevelUpFeedback", typeof (LevelUpFeedback));
			PopupButton (feedback, "btnClose", feedback.GetComponent<LevelUpFeedback> (), "CloseFeedback");
			return feedback;
		});
		Resources.Register ("Player/StarterPack", StarterPackPrefab);
		Resources.Register ("Player/Profile", () => {
			var profile = new GameObject ("PopupProfile", typeof (PopupProfile));
			PopupButton (profile, "btnClose", profile.GetComponent<PopupProfile> (), "ClosePopup");
			return profile;
		});
		Resources.Register ("Player/Rate", () => new GameObject ("PopupRate", typeof (PopupModal)));
		Resources.Register ("Player/Event", EventPrefab);
	}

	/// <summary>
	/// Modals' inspector fields for its popups: those above and the tooltip (the loading scene's setup calls it).
	/// </summary>
	static void ModalsPopups (Modals modals)
	{
		Set (modals, "_currenciesFeedbackPrefab", Resources.Load<GameObject> ("Player/CurrenciesFeedback"));
		Set (modals, "_levelUpFeedbackPrefab", Resources.Load<GameObject> ("Player/LevelUpFeedback"));
		Set (modals, "_tooltipPrefab", Resources.Load<GameObject> ("Player/PopupTooltip"));
		Set (modals, "_starterPackPrefab", Resources.Load<GameObject> ("Player/StarterPack"));
		Set (modals, "_profilePrefab", Resources.Load<GameObject> ("Player/Profile"));
		Set (modals, "_ratePrefab", Resources.Load<GameObject> ("Player/Rate"));
		Set (modals, "_eventPrefab", Resources.Load<GameObject> ("Player/Event"));
	}

	// Labels, colours and sprite names are indexed by Currency (gold, diamond, hero exp, player exp).
	static Object CurrenciesFeedbackPrefab ()
	{
		var feedback = new GameObject ("CurrenciesFeedback", typeof (CurrenciesFeedback));
		// The flying icons and particles are copies of these sprites.
		foreach (var sprite in new[] { "iconSprite", "particleSprite" }) {
			var template = Child (feedback, sprite, typeof (UISprite));
			template.SetActive (false);
			Set (feedback.GetComponent<CurrenciesFeedback> (), sprite, template);
		}
		var labels = new UILabel[4];
		for (int i = 0; i < labels.Length; i++) {
			labels [i] = Child (feedback, "currencyLabel" + i, typeof (UILabel)).GetComponent<UILabel> ();
		}
		Set (feedback.GetComponent<CurrenciesFeedback> (), "currencyLabels", labels);
		Set (feedback.GetComponent<CurrenciesFeedback> (), "currencyColors", new[] { Color.yellow, Color.cyan, Color.green, Color.magenta });
		return feedback;
	}

	static Object StarterPackPrefab ()
	{
		var pack = new GameObject ("PopupStarterPack", typeof (PopupStarterPack));
		var popup = pack.GetComponent<PopupStarterPack> ();
		Set (popup, "actionCardVisual", CardVisual (Child (pack, "actionCardVisual")));
		Set (popup, "heroCardVisual", HeroVisual (Child (pack, "heroCardVisual")));
		PopupButton (pack, "btnBuy", popup, "OnClickBuy");
		PopupButton (pack, "btnClose", popup, "ClosePopup");
		return pack;
	}

	// The event screen carries its own PhotonConnection for the fight room (the scene's one is not reachable
	// from a prefab); Photon is already connected on MainScreen, so it does not connect by itself.
	static Object EventPrefab ()
	{
		var root = new GameObject ("PopupEvent", typeof (HalloweenEvent), typeof (PhotonConnection));
		var halloween = root.GetComponent<HalloweenEvent> ();
		var photon = root.GetComponent<PhotonConnection> ();
		photon.AutoConnect = false;
		Set (halloween, "photonConnection", photon);
		var fight = PopupButton (root, "btnFight", halloween, "OnClickFight");
		Set (halloween, "fightButtonContainer", fight);
		// The fight button shows the cooldown and its rush price until the event opens the fight (the free plays, or
		// the cooldown's end).
		Set (halloween, "fightContainer", InactiveChild (fight, "fightContainer"));
		var cooldown = Child (fight, "awaitContainer");
		Set (halloween, "awaitContainer", cooldown);
		Set (halloween, "waitTimeLabel", Label (cooldown, "waitTimeLabel"));
		Set (halloween, "cooldownCostLabel", Label (cooldown, "cooldownCostLabel"));
		var reward = PopupButton (root, "rewardItem", halloween, "OnClickCollect");
		reward.AddComponent<UIButtonScale> ();
		Set (halloween, "rewardItem", reward);
		PopupButton (root, "btnClose", halloween, "OnClose");

		// The reward reveal: hidden until a collect opens it; its close button hides it again.
		var collect = Child (root, "collectPanel", typeof (SetActiveRoot));
		collect.SetActive (false);
		Set (halloween, "collectPanel", collect);
		Set (halloween, "closeCollectButton", PopupButton (collect, "closeCollectButton", collect.GetComponent<SetActiveRoot> (), "DisableRoot"));
		var cardBack = PopupButton (collect, "cardBack", halloween, "OnClickedCollectCard");
		cardBack.AddComponent<UISprite> ();
		cardBack.AddComponent<BoxCollider> ();
		Set (halloween, "cardBack", cardBack);

		var heroVisual = HeroVisual (new GameObject ("HeroCardVisual"));
		Set (halloween, "heroCard", HeroCardOf (Child (root, "heroCard"), heroVisual));
		Set (halloween, "collectHeroCard", HeroCardOf (Child (collect, "collectHeroCard"), heroVisual));
		var actionCard = Child (collect, "actionCard", typeof (ActionCard), typeof (UIWidget), typeof (BoxCollider)).GetComponent<ActionCard> ();
		Set (actionCard, "cardVisual", CardVisual (new GameObject ("ActionCardVisual")));
		Set (halloween, "actionCard", actionCard);

		// One glow colour and one particle per rarity.
		Set (halloween, "glowColors", new[] { Color.white, Color.blue, Color.magenta, Color.yellow });
		var particles = new GameObject[4];
		for (int i = 0; i < particles.Length; i++) {
			particles [i] = Child (root, "collectParticle" + i);
		}
		Set (halloween, "collectParticles", particles);
		return root;
	}

	static HeroCard HeroCardOf (GameObject go, HeroCardVisual visual)
	{
		var card = go.AddComponent<HeroCard> ();
		go.AddComponent<UIWidget> ();
		Set (card, "heroCardVisual", visual);
		return card;
	}

	// A card or hero visual: a widget with its three level stars.
	static ActionCardVisual CardVisual (GameObject go)
	{
		go.AddComponent<UIWidget> ();
		return Set (go.AddComponent<ActionCardVisual> (), "rankSprites", Stars (go));
	}

	static HeroCardVisual HeroVisual (GameObject go)
	{
		go.AddComponent<UIWidget> ();
		return Set (go.AddComponent<HeroCardVisual> (), "rankSprites", Stars (go));
	}

	static UISprite[] Stars (GameObject go)
	{
		var stars = new UISprite[3];
		for (int i = 0; i < stars.Length; i++) {
			stars [i] = Child (go, "rankSprite" + i, typeof (UISprite)).GetComponent<UISprite> ();
		}
		return stars;
	}

	/// <summary>
	/// A button under parent whose tap calls the named method, as the inspector would wire it.
	/// </summary>
	static GameObject PopupButton (GameObject parent, string name, MonoBehaviour target, string method)
	{
		var button = Child (parent, name, typeof (UIButton));
		EventDelegate.Set (button.GetComponent<UIButton> ().onClick, new EventDelegate (target, method));
		return button;
	}
}
