// The Tavern scene: the six team surfaces, the faction tabs and plates, the grid of hero and faction cards, the hero
// and faction description panels and the heading bar; and the hero and faction card prefabs the grid instantiates.
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class Scenes
{
	static partial void Tavern ()
	{
		SceneManager.Register (SceneLoader.sceneTavern, TavernScene);
		Resources.Register ("Tavern/HeroCard", () => {
			var card = new GameObject ("HeroCard", typeof (UIWidget), typeof (BoxCollider), typeof (UIButton), typeof (DragDropHeroCard));
			HeroVisual (Child (card, "HeroCardVisual"));
			return card;
		});
		Resources.Register ("Tavern/FactionCard", () => new GameObject ("FactionCard", typeof (UIWidget), typeof (UIButton), typeof (FactionPlate)));
	}

	static void TavernScene ()
	{
		var root = new GameObject ("UIRoot", typeof (UIRoot));
		var manager = Child (root, "Tavern", typeof (TavernManager)).GetComponent<TavernManager> ();
		var model = Child (manager.gameObject, "Model", typeof (TavernModel)).GetComponent<TavernModel> ();
		var view = Child (manager.gameObject, "View", typeof (TavernView)).GetComponent<TavernView> ();
		var controller = Child (manager.gameObject, "Controller", typeof (TavernController)).GetComponent<TavernController> ();
		Set (Set (Set (manager, "_model", model), "_view", view), "_controller", controller);
		// Before the description panels, so that on Escape the heading sees a panel open before the panel closes.
		var heading = Heading (root, controller, "ExitCheck");

		// The six team surfaces: the touch finds them by their collider and tag; the hero and info button show when full.
		var surfaces = new DragDropHeroSurface[6];
		for (int i = 0; i < surfaces.Length; i++) {
			var surface = Child (controller.gameObject, "Surface" + i, typeof (BoxCollider), typeof (DragDropHeroSurface));
			surface.tag = "Surface";
			var heroVisual = InactiveChild (surface, "heroVisual");
			HeroVisual (Child (heroVisual, "HeroCardVisual"));
			surfaces [i] = Set (Set (surface.GetComponent<DragDropHeroSurface> (), "heroVisual", heroVisual), "buttonInfo",
				InactiveChild (surface, "buttonInfo", typeof (UIButton)).GetComponent<UIButton> ());
		}
		Set (controller, "surfaces", surfaces);
		// The tutorial: the swap that the back button waits for, and the hero upgrade through the first surface's info.
		var tutorial = Child (manager.gameObject, "Tutorial", typeof (TutorialTavernHandler)).GetComponent<TutorialTavernHandler> ();
		Set (tutorial, "surfaceInfoButtons", System.Array.ConvertAll (surfaces, surface => surface.ButtonInfo.transform));
		var back = Child (heading.gameObject, "btnBack", typeof (UIButton)).GetComponent<UIButton> ();
		Set (heading, "btnBack", back);
		Set (tutorial, "btnBack", back);

		// One tab per Faction, and the main and two secondary plates; the controller wires their buttons.
		var tabs = new UIToggle[6];
		for (int i = 0; i < tabs.Length; i++) {
			tabs [i] = Child (controller.gameObject, "tab" + (Faction) i, typeof (UIToggle), typeof (UIButton)).GetComponent<UIToggle> ();
		}
		Set (controller, "tabs", tabs);
		var plates = new FactionPlate[3];
		for (int i = 0; i < plates.Length; i++) {
			plates [i] = Child (controller.gameObject, "factionPlate" + i, typeof (UIButton), typeof (FactionPlate)).GetComponent<FactionPlate> ();
		}
		Set (controller, "factionPlates", plates);

		// The grid of cards in a scroll view that sizes them; a release over it takes a hero off the team.
		var sView = Child (view.gameObject, "sView", typeof (UIPanel), typeof (UIScrollView), typeof (BoxCollider), typeof (SVResizeItems));
		Set (view, "sView", sView.GetComponent<UIScrollView> ());
		Set (view, "grid", Child (sView, "grid", typeof (UIGrid)).GetComponent<UIGrid> ());
		Set (view, "heroCardPrefab", Resources.Load<GameObject> ("Tavern/HeroCard"));
		Set (view, "factionCardPrefab", Resources.Load<GameObject> ("Tavern/FactionCard"));
		Set (view, "heroFeedback", InactiveChild (view.gameObject, "heroFeedback"));
		Set (view, "surfaceHighlight", InactiveChild (view.gameObject, "surfaceHighlight"));

		var heroInfo = TavernHeroDescription (manager.gameObject, tutorial);
		Set (model, "heroDescription", heroInfo);
		Set (view, "panelInfo", heroInfo.gameObject);

		var factionInfo = InactiveChild (manager.gameObject, "FactionInfo", typeof (FactionDescriptionHandler)).GetComponent<FactionDescriptionHandler> ();
		Set (factionInfo, "factionColors", new[] { Color.yellow, Color.red, Color.green, Color.magenta, Color.blue, Color.gray });
		PopupButton (factionInfo.gameObject, "btnClose", factionInfo, "Close");
		Set (view, "factionDescription", factionInfo);
	}

	/// <summary>
	/// The hero description panel, hidden until shown: it is its own panelHeroInfo, which its Close hides. A tap on its
	/// overlay closes it too; the tutorial turns both off, and its upgrade button to its own.
	/// </summary>
	static HeroDescriptionHandler TavernHeroDescription (GameObject parent, TutorialTavernHandler tutorial)
	{
		var handler = HeroDescription (parent);
		var panel = handler.gameObject;
		panel.SetActive (false);
		Set (handler, "panelHeroInfo", panel);
		var buyButton = Child (panel, "buyButton", typeof (UIButton));
		Label (buyButton, "buyPriceLabel");
		Set (handler, "buyButton", buyButton.GetComponent<UIButton> ());
		Set (tutorial, "heroDescCloseButton", PopupButton (panel, "btnClose", handler, "Close").GetComponent<UIButton> ());
		Set (tutorial, "heroDescOverlayButton", PopupButton (panel, "overlay", handler, "Close").GetComponent<UIButton> ());
		var upgrade = Child (panel, "upgradeButton", typeof (UIButton)).GetComponent<UIButton> ();
		Set (handler, "upgradeButton", upgrade);
		Set (tutorial, "heroDescUpgradeButton", upgrade);
		return handler;
	}
}
