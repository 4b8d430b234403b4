// The Caravan scene: three hero slots in a grid with the hire panel and the hero's description, the renew button
// and its timer, the quests popup with its alert, and the heading; and the prefabs it copies: the slot's hero card,
// the chest, the quest row, and the chest among the heroes (id 999, blocked so that no hero list shows it).
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class Scenes
{
	static partial void Caravan ()
	{
		SceneManager.Register (SceneLoader.sceneCaravan, CaravanScene);
		Resources.Register ("Player/CaravanHeroCard", () => HeroVisual (new GameObject ("HeroCard")).gameObject);
		Resources.Register ("Player/CaravanChest", () => {
			var chest = new GameObject ("Chest", typeof (UIWidget));
			Child (chest, "chestSprite", typeof (UISprite)).GetComponent<UISprite> ().spriteName = "baus1";
			return chest;
		});
		Resources.Register ("Player/QuestItem", QuestItemPrefab);
		Resources.Register ("Heroes/Hero999", () => {
			var chest = new GameObject ("Hero999", typeof (HeroStats));
			chest.GetComponent<HeroStats> ().heroID = 999;
			chest.GetComponent<HeroStats> ().isBlocked = true;
			return chest;
		});
	}

	static void CaravanScene ()
	{
		var root = new GameObject ("UIRoot", typeof (UIRoot));
		var manager = Child (root, "Caravan", typeof (CaravanManager)).GetComponent<CaravanManager> ();
		manager.model = Child (manager.gameObject, "Model", typeof (CaravanModel)).GetComponent<CaravanModel> ();
		manager.view = Child (manager.gameObject, "View", typeof (CaravanView)).GetComponent<CaravanView> ();
		manager.controller = Child (manager.gameObject, "Controller", typeof (CaravanController)).GetComponent<CaravanController> ();
		var view = manager.view;
		var controller = manager.controller;
		// Back closes the quests first, then returns to MainScreen. The heading comes first so that its Escape is
		// read before the popups close on theirs.
		Heading (root, controller, "Exit");

		// The slots sit in a grid in a scroll view; a card opened for hiring moves to the hire panel and back.
		var sView = Child (view.gameObject, "sView", typeof (UIPanel), typeof (UIScrollView), typeof (SVResizeItems));
		var grid = Child (sView, "grid", typeof (UIGrid));
		var slots = new UIButton[3];
		for (int i = 0; i < slots.Length; i++) {
			slots [i] = Child (grid, "slot" + i, typeof (UIWidget), typeof (UIButton)).GetComponent<UIButton> ();
		}
		Set (view, "sView", sView.GetComponent<UIScrollView> ());
		Set (view, "grid", grid.GetComponent<UIGrid> ());
		Set (view, "heroesSlot", slots);
		Set (view, "heroCardPrefab", Resources.Load<GameObject> ("Player/CaravanHeroCard"));
		Set (view, "chestPrefab", Resources.Load<GameObject> ("Player/CaravanChest"));

		// Ten coins fly from an opened chest; one particle per rarity greets a hired hero.
		var coins = new Transform[10];
		for (int i = 0; i < coins.Length; i++) {
			coins [i] = InactiveChild (view.gameObject, "coin" + i).transform;
		}
		Set (view, "coins", coins);
		var particles = new GameObject[4];
		for (int i = 0; i < particles.Length; i++) {
			particles [i] = InactiveChild (view.gameObject, "hireParticle" + i);
		}
		Set (view, "hireParticles", particles);

		// The hire panel: the card's container, the hire button, the close button and the hero's description.
		var panelHire = InactiveChild (view.gameObject, "panelHire");
		Set (view, "panelHire", panelHire);
		Set (view, "heroContainer", Child (panelHire, "heroContainer", typeof (UIWidget)));
		var hireBox = Child (panelHire, "hireBox");
		Set (view, "hireBox", hireBox);
		Set (view, "btnHire", Child (hireBox, "btnHire", typeof (UIButton)).GetComponent<UIButton> ());
		var info = HeroDescription (panelHire);
		Set (view, "heroDescription", info);
		Set (view, "btnClose", PopupButton (panelHire, "btnClose", info, "Close").GetComponent<UIButton> ());

		// The renew button shows its diamond cost; the quests button carries the count of quests to collect.
		var btnRenew = Child (controller.gameObject, "btnRenew", typeof (UIButton));
		Child (btnRenew, "renewCost", typeof (UILabel));
		Set (controller, "btnRenew", btnRenew.GetComponent<UIButton> ());
		var btnQuests = Child (controller.gameObject, "btnQuests", typeof (UIButton), typeof (QuestsAlert));
		var alert = btnQuests.GetComponent<QuestsAlert> ();
		var alertIcon = InactiveChild (btnQuests, "questsAlertIcon");
		Set (alert, "questsAlertIcon", alertIcon);
		Set (alert, "questsLabel", Child (alertIcon, "questsLabel", typeof (UILabel)).GetComponent<UILabel> ());
		Set (controller, "questsAlert", alert);

		var quests = CaravanQuests (root, alert);
		Set (controller, "questPanel", quests.gameObject);
		EventDelegate.Set (btnQuests.GetComponent<UIButton> ().onClick, () => quests.gameObject.SetActive (true));
	}

	// The quests popup: daily missions and the series in two grids of a table in a scroll view.
	static PopupQuests CaravanQuests (GameObject root, QuestsAlert alert)
	{
		var go = InactiveChild (root, "Quests", typeof (PopupQuests));
		var quests = go.GetComponent<PopupQuests> ();
		Set (quests, "_questAlert", alert);
		Set (quests, "_questPrefab", Resources.Load<GameObject> ("Player/QuestItem"));
		var scrollView = Child (go, "scrollView", typeof (UIPanel), typeof (UIScrollView));
		var table = Child (scrollView, "table", typeof (UITable));
		var dailyTitle = Child (table, "dailyTitle");
		PopupButton (dailyTitle, "btnDailyTooltip", quests, "OnShowDailyTooltip");
		Set (quests, "_scrollView", scrollView.GetComponent<UIScrollView> ());
		Set (quests, "_table", table.GetComponent<UITable> ());
		Set (quests, "_dailyTitle", dailyTitle.transform);
		Set (quests, "_gridDaily", Child (table, "gridDaily", typeof (UIGrid)).GetComponent<UIGrid> ());
		Set (quests, "_gridFixed", Child (table, "gridFixed", typeof (UIGrid)).GetComponent<UIGrid> ());
		// Collected hero experience flies to this container; its parent is lifted above the feedback meanwhile.
		var heroExp = Child (Child (go, "heroExp"), "heroExpContainer");
		Set (quests, "_heroExpContainer", heroExp);
		Set (quests, "_heroExpLabel", Child (heroExp, "heroExpLabel", typeof (UILabel)).GetComponent<UILabel> ());
		PopupButton (go, "btnClose", quests, "ClosePopup");
		return quests;
	}

	// A quest row: tapping it collects a finished quest. Index 0 of its colours and sprites is for daily missions.
	static Object QuestItemPrefab ()
	{
		var go = new GameObject ("QuestItem", typeof (UIWidget), typeof (QuestItem));
		var item = go.GetComponent<QuestItem> ();
		EventDelegate.Set (go.AddComponent<UIButton> ().onClick, new EventDelegate (item, "OnClickedQuestItem"));
		var doneLabel = Child (go, "doneLabel", typeof (UILabel)).GetComponent<UILabel> ();
		doneLabel.text = "done";
		Set (item, "doneLabel", doneLabel);
		Set (item, "stars", Stars (go));
		Set (item, "missionsColor", new[] { Color.yellow, Color.white });
		Set (item, "pamphletSpriteNames", new[] { "pamphlet_daily", "pamphlet_quest" });
		Set (item, "starSpriteNames", new[] { "star_full" });
		return go;
	}
}
