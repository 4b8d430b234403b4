/*
 * Runs the first loading scene: it applies first-launch defaults and language, initialises IAP,
 * ads and analytics, then polls Photon and GameSparks every 0.1 s. Connections fill the bar to
 * 50%, a background scene load fills the rest, and the next scene activates only after GameSparks
 * essential data loads, the version check passes and, on first play, a tutorial room exists. A
 * watchdog coroutine restarts the loading scene if connections stay down.
 */
using System;
using System.Collections;
using System.Linq;
using com.zaltelio.standards;
using GameSparks.Core;
using Game.Backend.DataModels;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadingScreen : MonoBehaviour
{
	public string loadSceneName;
	public float  asyncProgress;

	public UILabel         progressLabel;
	public UILabel         badConnectionLabel;
	public UIProgressBar   progressBar;
	AsyncOperation         async;
	GameSparksConnection   gameSparksConnection;
	PhotonConnection       photonConnection;
	bool                   isPhotonConnected;
	bool                   isGamesparkConnected;
	bool                   canShowWarningPopup;
	float                  progress;

	readonly WaitForSeconds delay = new WaitForSeconds(0.1f);

	void Awake ()
	{
		// HasFirstAccess reads false on a fresh install because nothing is saved, so these
		// defaults and CheckSystem run once and are skipped on later launches.
		if(!LocalSaveData.LocalData.HasFirstAccess)
		{
			LocalSaveData.LocalData.HasFirstAccess = true;
			LocalSaveData.LocalData.MusicVolume = 1;
			LocalSaveData.LocalData.SfxVolume = 1;
			LocalSaveData.LocalData.CanNotify = true;
			CheckSystem();
		}

		// An unset language reads as an empty string, so the device language is used only until
		// one is saved.
		if(string.IsNullOrEmpty(LocalSaveData.LocalData.ChosenLanguage))
		{
			SetupLanguage();
		}
	}

	/// <summary>
	/// Maps the device language to a localisation name, e.g. Spanish gives "Espanol-ES"; unlisted
	/// languages, or names absent from Localization.knownLanguages, fall back to English.
	/// </summary>
	void SetupLanguage ()
	{
		string language = Application.systemLanguage.ToString ();

		if (language.Equals (SystemLanguage.Portuguese.ToString ())) {
			language = "Portuguese-BR";
		} else if (language.Equals (SystemLanguage.Spanish.ToString ())) {
			language = "Espanol-ES";
		} else if (language.Equals (SystemLanguage.Russian.ToString ())) {
			language = "Russian";
		} else if (language.Equals (SystemLanguage.German.ToString ())) {
			language = "German";
		} else {
			language = "English";
		}

		var lang = Localization.knownLanguages.Any (x => x.Equals (language)) ? language : "English";
		Localization.language = lang;
		LocalSaveData.LocalData.ChosenLanguage = lang;
	}

	/// <summary>
	/// Parses the last two characters of SystemInfo.operatingSystem as a version: 23 or above turns
	/// shadows on, and non-digits leave osVersion at 0, so shadows stay off.
	/// </summary>
	void CheckSystem ()
	{
		int     osVersion = 0;
		string  os        = SystemInfo.operatingSystem;
		Int32.TryParse(os.Substring(os.Length - 2), out osVersion);

		if(osVersion >= 23)
		{
			LocalSaveData.LocalData.CanSaveBattery  = false;
			LocalSaveData.LocalData.CanShowShadows  = true;
		}
		else
		{
			LocalSaveData.LocalData.CanSaveBattery  = false;
			LocalSaveData.LocalData.CanShowShadows  = false;
		}

		if(LocalSaveData.LocalData.CanSaveBattery)
		{
			Application.targetFrameRate = 30;
		}
		else
		{
			Application.targetFrameRate = 60;
		}
	}

	void Start ()
	{
		SceneLoader.GarbageCollector();
		Singleton<InitIAP>.Instance.Init();
		AdsController.Init();
		AnalyticsController.Init();
		badConnectionLabel.gameObject.SetActive(false);
        gameSparksConnection = FindObjectOfType<GameSparksConnection>();
		StartCoroutine(LoadConnections());
	}

	/// <summary>
	/// Watchdog: after 10 s it shows the warning and retries GameSparks, and after 5 s more it
	/// restarts the loading scene unless both services are up.
	/// </summary>
	IEnumerator ShowBadConnection ()
	{
		yield return new WaitForSeconds(10f);
		badConnectionLabel.gameObject.SetActive(true);
		if (!isGamesparkConnected) {
			GS.Reconnect ();
		}

		yield return new WaitForSeconds(5f);
		if (!isPhotonConnected || !isGamesparkConnected) {
			SceneManager.LoadScene (SceneLoader.sceneLoading);
		} else {
			badConnectionLabel.gameObject.SetActive(false);
		}
	}

	IEnumerator LoadConnections ()
	{
		// Started by name so LoadScene can stop it with StopCoroutine("ShowBadConnection") once
		// connections succeed.
		StartCoroutine ("ShowBadConnection");
		while (true) {
			isPhotonConnected = PhotonNetwork.connected;
			isGamesparkConnected = GS.Authenticated;
			// Progress is rebuilt each pass: Photon adds 20 and GameSparks 30, so GameSparks alone
			// shows 30%.
			progress = 0;
			if (isPhotonConnected) {
				progress += 20;
			}
			if (isGamesparkConnected) {
				progress += 30;
			}
			progress = Mathf.Floor (progress);
			progressBar.Set (progress / 100, true);
			progressLabel.text = string.Format("{0}%", progress);
			if (progress >= 50 && isPhotonConnected && gameSparksConnection.IsPlayerDataLoaded) {
				StartCoroutine(LoadScene());
				yield break;
			}			
			yield return delay;
		}
	}

	IEnumerator LoadScene ()
	{
		StopCoroutine ("ShowBadConnection");

		// The test tutorial flag forces FirstPlay on, which also makes CheckActivateScene wait for
		// a tutorial room.
		LocalGameData.GeneralData.FirstPlay |= LocalSaveData.TutorialData.IsTestTutorialActive;

		if (LocalGameData.GeneralData.FirstPlay 
			&& !Singleton<Modals>.Instance.HasInitTutorial) 
		{
			Debug.Log ("<color=yellow>FIRST PLAY - INIT TUTORIAL</color>");
			Singleton<TutorialManager>.Instance.controller.Init (true, false, false);
		}

		loadSceneName = !string.IsNullOrEmpty(Singleton<SceneLoader>.Instance.LevelLoaderScene)
			? Singleton<SceneLoader>.Instance.LevelLoaderScene
			: "MainScreen";

		yield return delay;
		async = SceneManager.LoadSceneAsync(loadSceneName);
		// Held activation keeps the loaded scene waiting until CheckActivateScene sets this true.
		async.allowSceneActivation = false;
		StartCoroutine(CheckAsyncProgress());
	}

	IEnumerator CheckAsyncProgress ()
	{
		badConnectionLabel.gameObject.SetActive(false);
		var isEssentialDataLoaded = false;
		while (!isEssentialDataLoaded)
		{
			asyncProgress = async.progress;
			// While activation is held Unity stops async.progress at 0.9, giving floor(50 + 0.9 *
			// 55) = floor(99.5) = 99, just enough to pass the check below.
			progress = Mathf.Floor(50 + (asyncProgress * 55));
			progressBar.Set(progress / 100, true);
			progressLabel.text = string.Format("{0}%", progress);

			if (progress >= 99) {
				if (GS.Authenticated) {
					isEssentialDataLoaded |= gameSparksConnection.IsEssentialDataLoaded ();
				} else {
					SceneManager.LoadScene (SceneLoader.sceneLoading);
				}
			}

			yield return delay;
		}
		
		StartCoroutine(CheckActivateScene());
	}

	IEnumerator CheckActivateScene ()
	{
		// If BatlURL.gameSparksVersion is below MetaData.GameVersion, an update popup that opens
		// the store is shown and the scene is never activated.
		if (BatlURL.gameSparksVersion < LocalGameData.MetaData.GameVersion) {
			Modals.ShowWarning (() => {
				Application.OpenURL (BatlURL.GetStoreURL ());
			}, LangKeys.GameOutdated, LangKeys.Update);
			Singleton<Modals>.Instance.currentPopupModal.CanBlockClose = true;
			yield break;
		}
		if (LocalGameData.GeneralData.FirstPlay) {
			// Asks for a tutorial room every second until Photon reports a room, and only then
			// lets the scene activate.
			while (PhotonNetwork.room == null) {
				if(photonConnection == null)
				{
					photonConnection = FindObjectOfType<PhotonConnection>();
				}
				
				photonConnection.CreateTutorialRoom ();
				yield return new WaitForSeconds (1);
			}
		}

		async.allowSceneActivation  = true;
		progressLabel.text          = string.Format("{0}%", 100);
	}

	/// <summary>
	/// Called by Photon on disconnect; canShowWarningPopup is set on the first call, so the warning
	/// shows only once for this screen.
	/// </summary>
	void OnDisconnectedFromPhoton ()
	{
		if (!canShowWarningPopup) {
			canShowWarningPopup = true;
			Modals.ShowWarning (null, LangKeys.NoConnection, LangKeys.Ok);
			Singleton<Modals>.Instance.currentPopupModal.CanBlockClose = false;
		}
	}
}
