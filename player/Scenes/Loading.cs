// The loading scene: the loading screen under the UI root, the GameSparks and Photon connections and the
// singletons that are kept across scenes.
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
		singletons.GetComponent<TutorialManager> ().controller = singletons.GetComponent<TutorialController> ();
		ModalsPopups (singletons.GetComponent<Modals> ());
	}
}
