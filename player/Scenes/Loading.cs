// The loading scene: the loading screen under the UI root, the GameSparks and Photon connections and the
// singletons that are kept across scenes, the tutorial's among them.
using UnityEngine;

public static partial class Scenes
{
	static void Loading ()
	{
		var root = new GameObject ("UIRoot", typeof (UIRoot));
		var screen = Child (root, "LoadingScreen", typeof (LoadingScreen)).GetComponent<LoadingScreen> ();
		screen.badConnectionLabel = Child (screen.gameObject, "badConnectionLabel", typeof (UILabel)).GetComponent<UILabel> ();
		screen.badConnectionLabel.text = "No connection";

		new GameObject ("GameSparks", typeof (GameSparksUnity), typeof (GameSparksConnection), typeof (KeepGamesparksAlive));
		new GameObject ("PhotonConnection", typeof (PhotonConnection));

		var singletons = new GameObject ("Singletons", typeof (Modals), typeof (TutorialManager), typeof (TutorialController),
			typeof (SceneLoader), typeof (SoundManager), typeof (AnalyticsController), typeof (InitIAP), typeof (com.zaltelio.standards.GamePlatform));
		var tutorial = singletons.GetComponent<TutorialController> ();
		singletons.GetComponent<TutorialManager> ().controller = tutorial;
		// The hand that points at what the tutorial asks for, kept across scenes with the controller; the free booster's
		// cards, and the deck of the tutorial's battle.
		tutorial.HandPanel = InactiveChild (singletons, "HandPanel");
		Set (tutorial, "boosterCards", new System.Collections.Generic.List<int> { 3, 4, 5 });
		tutorial.tutorialArena.initialCards = new[] { 4, 4, 3, 1, 2, 4, 3, 1, 10, 13 };
		ModalsPopups (singletons.GetComponent<Modals> ());
	}
}
