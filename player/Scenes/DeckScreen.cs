// The DeckScreen scene (the deck editor): the collection grid, the six deck tabs and the selected deck's ten slots,
// the deck name and its input, the card options bubble and the heading bar; and the prefabs it instantiates (the
// collection card, which also fills the slots, with its action card and level-up marker).
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class Scenes
{
	static partial void DeckScreen ()
	{
		SceneManager.Register (SceneLoader.sceneDeckScreen, DeckScreenScene);
		Resources.Register ("Player/DeckCard", DeckCardPrefab);
		Resources.Register ("Player/DeckActionCard", DeckActionCardPrefab);
	}

	static void DeckScreenScene ()
	{
		var root = new GameObject ("UIRoot", typeof (UIRoot));
		var manager = Child (root, "DeckScreen", typeof (DeckScreenManager)).GetComponent<DeckScreenManager> ();
		var model = Child (manager.gameObject, "Model", typeof (DeckScreenModel)).GetComponent<DeckScreenModel> ();
		var view = Child (manager.gameObject, "View", typeof (DeckScreenView)).GetComponent<DeckScreenView> ();
		var controller = Child (manager.gameObject, "Controller", typeof (DeckScreenController)).GetComponent<DeckScreenController> ();
		Set (manager, "_model", model);
		Set (manager, "_view", view);
		Set (manager, "_controller", controller);

		// Behind the cards: a tap there closes the options bubble and ends replace mode.
		PopupButton (manager.gameObject, "Outside", controller, "OnClickedOutside");

		// The collection, four cards a row: the cards outside the deck, or in replace mode the copies of the card to place.
		var scrollView = Child (model.gameObject, "ScrollView", typeof (UIScrollView), typeof (UIPanel));
		var table = Child (scrollView, "Table", typeof (UITable));
		var cardsPanel = Child (table, "cardsPanel", typeof (UIWidget));
		var cardsGrid = Child (cardsPanel, "CardsGrid", typeof (UIGrid)).GetComponent<UIGrid> ();
		var selectedGrid = InactiveChild (table, "SelectedGrid", typeof (UIGrid)).GetComponent<UIGrid> ();
		cardsGrid.maxPerLine = selectedGrid.maxPerLine = 4;
		Set (model, "_sView", scrollView.GetComponent<UIScrollView> ());
		Set (model, "_cardsGrid", cardsGrid);
		Set (model, "_selectedGrid", selectedGrid);
		Set (view, "table", table.GetComponent<UITable> ());
		Set (view, "cardsPanel", cardsPanel);
		Set (view, "cardBgs", new[] { Child (cardsPanel, "cardsBg", typeof (UIWidget)).GetComponent<UIWidget> () });
		Set (view, "deckCardPrefab", Resources.Load<GameObject> ("Player/DeckCard"));

		// The deck's name is the name input's own label.
		var nameInput = Child (view.gameObject, "deckNameInput", typeof (UIInput)).GetComponent<UIInput> ();
		nameInput.label = Label (nameInput.gameObject, "deckName");
		Set (view, "deckNameInput", nameInput);
		Set (view, "deckName", nameInput.label);

		// Six deck tabs, one on at a time; ten slots, each in its own holder in slot order.
		var tabs = new UIToggle[6];
		for (int i = 0; i < tabs.Length; i++) {
			tabs [i] = Child (controller.gameObject, "DeckTab" + (i + 1), typeof (UIToggle), typeof (UIButton)).GetComponent<UIToggle> ();
			tabs [i].group = 1;
		}
		Set (controller, "tabs", tabs);
		var slotHolders = Child (controller.gameObject, "Slots");
		var slots = new Transform[10];
		for (int i = 0; i < slots.Length; i++) {
			slots [i] = Child (Child (slotHolders, "Holder" + i), "Slot" + i, typeof (UIWidget), typeof (UIButton)).transform;
		}
		Set (controller, "slots", slots);

		DeckCardOptions (model);
		Heading (root, controller, "ExitCheck");
	}

	// The bubble over a tapped card: Use (for a card outside the deck), and either the upgrade cost or Details, both of
	// which open the card's description.
	static void DeckCardOptions (DeckScreenModel model)
	{
		var options = Child (model.gameObject, "CardOptions", typeof (CardOptionsHandler)).GetComponent<CardOptionsHandler> ();
		Set (model, "_cardOptionsHandler", options);
		var bubble = InactiveChild (options.gameObject, "cardOptions");
		Set (options, "cardOptions", bubble);
		Set (options, "dummyActionCard", NGUITools.AddChild (bubble, Resources.Load<GameObject> ("Player/DeckActionCard")).GetComponent<ActionCard> ());
		var amount = Child (bubble, "amountObj");
		Set (options, "amountObj", amount);
		Set (options, "amountLabel", Label (amount, "amountLabel"));
		Set (options, "useObjs", new[] { PopupButton (bubble, "btnUse", options, "OnClickUseCard") });

		var upgrade = Child (bubble, "upgradeContainer");
		Set (options, "upgradeContainer", upgrade);
		PopupButton (upgrade, "btnUpgrade", options, "OnClickShowDescription");
		Set (options, "upgradeCostLabel", Label (upgrade, "upgradeCostLabel"));
		Set (options, "goldIcon", Child (upgrade, "goldIcon"));
		Set (options, "diamondIcon", Child (upgrade, "diamondIcon"));
		var details = Child (bubble, "detailsContainer");
		Set (options, "detailsContainer", details);
		PopupButton (details, "btnDetails", options, "OnClickShowDescription");
	}

	// A collection card: a tap opens its options; it shows how many copies are left, a "new" badge and a stack sprite.
	static Object DeckCardPrefab ()
	{
		var go = new GameObject ("DeckCard", typeof (UIWidget), typeof (BoxCollider), typeof (Animator), typeof (UIButton), typeof (DeckCard));
		var card = go.GetComponent<DeckCard> ();
		EventDelegate.Set (go.GetComponent<UIButton> ().onClick, new EventDelegate (card, "OnClickSelf"));
		Set (card, "actionCardPrefab", Resources.Load<GameObject> ("Player/DeckActionCard"));
		var amount = Child (go, "amountObj");
		Set (card, "amountObj", amount);
		Set (card, "amountLabel", Label (amount, "amountLabel"));
		var badge = Label (go, "newText");
		badge.text = "New";
		badge.gameObject.SetActive (false);
		Set (card, "newText", badge.gameObject);
		return go;
	}

	// The card shown inside a collection card and in the options bubble, with the marker it shows when it can level up.
	static Object DeckActionCardPrefab ()
	{
		var go = new GameObject ("ActionCard", typeof (UIWidget), typeof (BoxCollider), typeof (ActionCard));
		var card = Set (go.GetComponent<ActionCard> (), "cardVisual", CardVisual (new GameObject ("ActionCardVisual")));
		var marker = new GameObject ("levelUpMarker", typeof (UIWidget), typeof (CardLevelUpView));
		Label (marker, "levelUpLabel").text = "Level up!";
		Set (card, "levelUpPrefab", marker);
		return go;
	}
}
