// The Blacksmith scene: the five smith buttons with their highlight, lock, alert, smith animation and time label, the
// forges built from the forge prefab, the booster list and details, the collect panel with its five cards, the card
// upgrade list and the heading bar; and the forge, upgrade row and card visual prefabs the scene instantiates.
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class Scenes
{
	// One colour per booster type (free, video, gold, diamond) and per card rarity.
	static readonly Color[] boosterColors = { Color.white, Color.green, Color.yellow, Color.cyan };
	static readonly Color[] rarityColors = { Color.white, Color.blue, Color.magenta, Color.yellow };

	static partial void Blacksmith ()
	{
		SceneManager.Register (SceneLoader.sceneBlacksmith, BlacksmithScene);
		Resources.Register ("Blacksmith/ForgeObj", ForgePrefab);
		Resources.Register ("Blacksmith/UpgradeCard", UpgradeCardPrefab);
		Resources.Register ("Blacksmith/ActionCardVisual", () => CardVisual (new GameObject ("ActionCardVisual")).gameObject);
	}

	static void BlacksmithScene ()
	{
		var root = new GameObject ("UIRoot", typeof (UIRoot));
		var manager = Child (root, "Blacksmith", typeof (BlacksmithManager)).GetComponent<BlacksmithManager> ();
		var go = manager.gameObject;
		Set (manager, "_model", Child (go, "Model", typeof (BlacksmithModel)).GetComponent<BlacksmithModel> ());
		var view = Child (go, "View", typeof (BlacksmithView)).GetComponent<BlacksmithView> ();
		Set (manager, "_view", view);
		var controller = Child (go, "Controller", typeof (BlacksmithController)).GetComponent<BlacksmithController> ();
		Set (manager, "_controller", controller);
		Set (manager, "_cardBoosterVC", BoosterPanels (go));
		Set (manager, "_cardCollectVC", CollectPanel (go));
		Set (manager, "_cardSellVC", UpgradePanel (go));

		// The smith buttons: the highlight is child 0; the lock shows until the forge is unlocked, the alert when its
		// booster is done, the smith and the time left while it forges.
		var smithBtns = new UIButton[5];
		var locks = new GameObject[5];
		var alerts = new GameObject[5];
		var anims = new GameObject[5];
		var times = new UILabel[5];
		for (int i = 0; i < 5; i++) {
			var smith = Child (controller.gameObject, "Smith" + (i + 1), typeof (UIWidget), typeof (UIButton));
			smithBtns [i] = smith.GetComponent<UIButton> ();
			InactiveChild (smith, "highlight");
			locks [i] = Child (smith, "smithLock" + (i + 1));
			alerts [i] = InactiveChild (smith, "smithAlert" + (i + 1));
			anims [i] = InactiveChild (smith, "forgeAnim" + (i + 1));
			times [i] = Label (smith, "smithTime" + (i + 1));
			times [i].gameObject.SetActive (false);
		}
		Set (controller, "smithBtns", smithBtns);
		Set (view, "smithLocks", locks);
		Set (view, "smithAlerts", alerts);
		Set (view, "forgeAnims", anims);
		Set (view, "smithTimeLabels", times);
		Set (view, "unlockParticles", new[] { Child (view.gameObject, "unlockParticle0"), Child (view.gameObject, "unlockParticle1"), Child (view.gameObject, "unlockParticle2") });
		Set (view, "forgePrefab", Resources.Load<GameObject> ("Blacksmith/ForgeObj"));
		Set (view, "forgeContainer", Child (view.gameObject, "Forges", typeof (UIWidget)));

		// Back closes the open panel first; the upgrade list turns the heading's back button off while it is open.
		var heading = Heading (root, controller, "OnClickedExit");
		var back = Child (heading.gameObject, "btnBack", typeof (UIButton)).GetComponent<UIButton> ();
		Set (heading, "btnBack", back);
		Set (view, "headingBackButton", back);
	}

	static CardBoosterViewController BoosterPanels (GameObject parent)
	{
		var booster = Child (parent, "Booster", typeof (CardBoosterViewController)).GetComponent<CardBoosterViewController> ();
		// The list: one button per booster type; the gold and diamond ones show their price.
		var list = InactiveChild (booster.gameObject, "panelCardBooster");
		Set (booster, "panelCardBooster", list);
		var types = new UIButton[4];
		for (int i = 0; i < types.Length; i++) {
			types [i] = Child (list, "booster" + i, typeof (UIButton)).GetComponent<UIButton> ();
		}
		Set (booster, "boosterTypesButtons", types);
		Set (booster, "boosterTypePrices", new[] { Label (types [2].gameObject, "boosterPrice2"), Label (types [3].gameObject, "boosterPrice3") });
		Set (booster, "boosterTypeCloseButtons", new[] { Child (list, "btnCloseBoosters", typeof (UIButton)).GetComponent<UIButton> () });

		// The details of the booster chosen: its smith, pack, price, title, card count, time and description.
		var details = InactiveChild (booster.gameObject, "popupBoosterDetails");
		Set (booster, "popupBoosterDetails", details);
		var smiths = new GameObject[4];
		var priceTypes = new GameObject[4];
		for (int i = 0; i < 4; i++) {
			smiths [i] = Child (details, "boosterSmith" + i);
			priceTypes [i] = Child (details, "priceType" + i);
		}
		Set (booster, "smiths", smiths);
		Set (booster, "priceTypes", priceTypes);
		Set (booster, "cardPacks", new[] { Child (details, "boosterPack0"), Child (details, "boosterPack1") });
		Set (booster, "boosterDetailsPrices", new[] { Label (priceTypes [2], "detailsPrice2"), Label (priceTypes [3], "detailsPrice3") });
		Set (booster, "titleLabel", Label (details, "titleLabel"));
		Set (booster, "cardsAmountLabel", Label (details, "cardsAmountLabel"));
		Set (booster, "timeLabel", Label (details, "boosterTime"));
		Set (booster, "descriptionLabel", Label (details, "descriptionLabel"));
		Set (booster, "forgeButton", Child (details, "forgeButton", typeof (UIButton)).GetComponent<UIButton> ());
		Set (booster, "boosterDetailsCloseButtons", new[] { Child (details, "btnCloseDetails", typeof (UIButton)).GetComponent<UIButton> () });
		Set (booster, "glowColors", boosterColors);
		Set (booster, "titleColors", boosterColors);
		return Set (booster, "boosterColors", boosterColors);
	}

	static CardCollectViewController CollectPanel (GameObject parent)
	{
		var collect = Child (parent, "Collect", typeof (CardCollectViewController)).GetComponent<CardCollectViewController> ();
		var panel = InactiveChild (collect.gameObject, "collectPanel");
		Set (collect, "collectPanel", panel);
		Set (collect, "cardPacks", new[] { Child (panel, "collectPack0"), Child (panel, "collectPack1") });
		// Each card: its back (sprite, collider, button), the card itself as its first child, and a glow; in a slot.
		var visual = Resources.Load<GameObject> ("Blacksmith/ActionCardVisual").GetComponent<ActionCardVisual> ();
		var cards = new GameObject[5];
		var glows = new UISprite[5];
		for (int i = 0; i < cards.Length; i++) {
			var slot = Child (panel, "cardSlot" + i, typeof (UIWidget));
			cards [i] = Child (slot, "collectCard" + i, typeof (UIWidget), typeof (UISprite), typeof (BoxCollider), typeof (UIButton), typeof (Animator));
			NewActionCard (cards [i], visual);
			glows [i] = Child (cards [i], "glow", typeof (UISprite)).GetComponent<UISprite> ();
		}
		Set (collect, "collectCards", cards);
		Set (collect, "cardsGlows", glows);
		Set (collect, "glowColors", rarityColors);
		var particles = new GameObject[4];
		for (int i = 0; i < particles.Length; i++) {
			particles [i] = Child (collect.gameObject, "collectParticle" + i);
		}
		Set (collect, "collectParticles", particles);
		var close = Child (panel, "closeCollectButton", typeof (UIButton));
		close.SetActive (false);
		return Set (collect, "closeCollectButton", close.GetComponent<UIButton> ());
	}

	static CardSellViewController UpgradePanel (GameObject parent)
	{
		var sell = Child (parent, "Upgrade", typeof (CardSellViewController)).GetComponent<CardSellViewController> ();
		var panel = InactiveChild (sell.gameObject, "panelUpgrade");
		Set (sell, "panelUpgrade", panel);
		var scrollView = Child (panel, "scrollView", typeof (UIScrollView), typeof (UIPanel));
		Set (sell, "scrollView", scrollView.GetComponent<UIScrollView> ());
		Set (sell, "upgradeGrid", Child (scrollView, "upgradeGrid", typeof (UIGrid)).GetComponent<UIGrid> ());
		Set (sell, "closeButton", Child (panel, "btnCloseUpgrade", typeof (UIButton)).GetComponent<UIButton> ());
		return Set (sell, "upgradePrefab", Resources.Load<GameObject> ("Blacksmith/UpgradeCard"));
	}

	// A forge: its forge, collect and unlock states each under their own container.
	static Object ForgePrefab ()
	{
		var forge = new GameObject ("ForgeObj", typeof (ForgeObj), typeof (UIWidget));
		var obj = forge.GetComponent<ForgeObj> ();
		var forging = Child (forge, "forgeContainer");
		Set (obj, "forgeContainer", forging);
		Set (obj, "btnForge", Child (forging, "btnForge", typeof (UIButton)).GetComponent<UIButton> ());
		Set (obj, "btnFinishNow", Child (forging, "btnFinishNow", typeof (UIButton)).GetComponent<UIButton> ());
		Set (obj, "timeLabel", Label (forging, "timeLabel"));
		Set (obj, "diamondsLabel", Label (forging, "diamondsLabel"));
		Set (obj, "boosterColors", boosterColors);

		var collect = Child (forge, "collectContainer");
		Set (obj, "collectContainer", collect);
		Set (obj, "cardPacks", new[] { Child (collect, "forgePack0"), Child (collect, "forgePack1") });
		Set (obj, "btnCollect", Child (collect, "btnCollect", typeof (UIButton)).GetComponent<UIButton> ());

		var unlock = Child (forge, "forgeUnblockButton", typeof (UIButton));
		Set (obj, "forgeUnblockButton", unlock.GetComponent<UIButton> ());
		var smiths = new GameObject[5];
		for (int i = 0; i < smiths.Length; i++) {
			smiths [i] = InactiveChild (unlock, "lockedSmith" + i);
		}
		Set (obj, "smiths", smiths);
		Set (obj, "unblockLabel", Label (unlock, "unblockLabel"));
		Set (obj, "goldLabel", Label (InactiveChild (unlock, "goldCost"), "goldLabel"));
		Set (obj, "diamondLabel", Label (InactiveChild (unlock, "diamondCost"), "diamondLabel"));
		Set (obj, "rankLabel", Label (unlock, "rankLabel"));
		return forge;
	}

	// A row of the upgrade list: its card, name, copies "x/y", cost and upgrade tag are placeholders.
	static Object UpgradeCardPrefab ()
	{
		var row = new GameObject ("UpgradeCard", typeof (UpgradeCard), typeof (UIWidget));
		var card = row.GetComponent<UpgradeCard> ();
		var actionCard = new GameObject ("ActionCard", typeof (UIWidget), typeof (BoxCollider), typeof (ActionCard));
		Set (actionCard.GetComponent<ActionCard> (), "cardVisual", Resources.Load<GameObject> ("Blacksmith/ActionCardVisual").GetComponent<ActionCardVisual> ());
		Set (card, "actionCardPrefab", actionCard.GetComponent<ActionCard> ());
		Set (card, "currencyIcons", new[] { Child (row, "goldIcon"), Child (row, "diamondIcon") });
		return row;
	}
}
