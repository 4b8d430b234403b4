/*
 * Tests the loading scene from device sign-in to MainScreen, each on a fresh Play whose backend or
 * Photon connection the test cuts or restores at set times. The progress label is the main probe:
 * Progress records each new text while the scene stays active. That lets a test check both a step
 * passed on the way (50%) and where loading stopped (99% while waiting, 100% on arrival). Other
 * tests check the warnings for a failed sign-in, a dropped Photon connection, an outdated client
 * and no network, and what a reload of the scene leaves behind.
 */
using System.Collections.Generic;
using GameSparks.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LoadingTests
{
	// Runs frame by frame while the loading scene is active (at most `seconds`) and returns the progress texts shown.
	static List<string> Progress (Play game, float seconds)
	{
		var label = Object.FindObjectOfType<LoadingScreen> ().progressLabel;
		var shown = new List<string> { label.text };
		// The loop ends after `seconds` of frames, or as soon as another scene is active.
		for (float t = 0; t < seconds && SceneManager.GetActiveScene ().name == SceneLoader.sceneLoading; t += Host.FrameTime) {
			game.Wait (Host.FrameTime);
			// Only a change is recorded, so a label that reads 50% for many frames and then 60%
			// gives 50%, 60%, and shown[^1] is the last text.
			if (shown [^1] != label.text) {
				shown.Add (label.text);
			}
		}
		return shown;
	}

	[Fact]
	public void ANewDeviceSignsInAndItsDataLoads ()
	{
		using var game = new Play ();
		game.Wait (0.5f);

		// Half a second in, the new device has signed in and progress reads between 50% and 99%.
		Assert.Matches ("label progressLabel: ([5-9][0-9])%", game.Screen ());
		var account = Play.Account ();
		Assert.True ((bool)account ["hasPlayerData"]);
		Assert.True ((bool)account ["data"] ["general"] ["firstPlay"]);
		Assert.Equal (SystemInfo.deviceUniqueIdentifier, LocalSaveData.LocalData.DeviceId);
		Assert.Equal (LocalBackend.CurrentUserId, LocalGameData.GeneralData.UserID);
	}

	[Fact]
	public void AFailedSignInWarnsAndRetryReloadsTheLoadingScene ()
	{
		using var game = new Play ();
		// The connection drops as the device sign-in is sent, so the backend never answers it.
		System.Action<bool> drop = null;
		// Declared null first so the lambda can unsubscribe itself; it runs on the first
		// availability event and then takes the backend offline.
		drop = available => {
			GS.GameSparksAvailable -= drop;
			LocalBackend.Online = false;
		};
		GS.GameSparksAvailable += drop;
		game.Wait (0.5f);

		Assert.Contains ("label bodyText: Could not sign in", game.Screen ());
		Assert.Contains ("label posBtnText: Retry", game.Screen ());
		Assert.Null (LocalBackend.CurrentUserId);
		var first = Object.FindObjectOfType<LoadingScreen> ();
		var connection = Object.FindObjectOfType<GameSparksConnection> ();

		LocalBackend.Online = true;
		game.Tap ("posBtn");
		game.Wait (0.1f);
		// Unity's == reports a destroyed object as null, so this checks that the first
		// LoadingScreen went with the reload.
		Assert.True (first == null);
		Assert.Equal (SceneLoader.sceneLoading, SceneManager.GetActiveScene ().name);
		Assert.NotNull (Object.FindObjectOfType<LoadingScreen> ());
		Assert.DoesNotContain ("bodyText", game.Screen ());
		// The kept GameSparks object stays the only one: the reloaded scene's copy removes itself.
		Assert.Same (connection, Assert.Single (Object.FindObjectsOfType<GameSparksConnection> ()));
	}

	[Fact]
	public void AnOutdatedClientIsStoppedByAnUpdatePromptThatCannotBeClosed ()
	{
		using var game = new Play ();
		// A backend version one above the client's marks the client outdated.
		LocalBackend.GameVersionOverride = BatlURL.gameSparksVersion + 1;
		game.Wait (5);

		Assert.Equal (SceneLoader.sceneLoading, SceneManager.GetActiveScene ().name);
		Assert.Contains ("label progressLabel: 99%", game.Screen ());
		// Shown in the backend's localization, loaded after sign-in.
		Assert.Contains ("label bodyText: A new version is available", game.Screen ());
		Assert.Contains ("label posBtnText: Update", game.Screen ());
		// A tap on close does not dismiss the prompt: a second later it still shows and the scene
		// stays.
		game.Tap ("closeBtn");
		game.Wait (1);
		Assert.Contains ("label bodyText: A new version is available", game.Screen ());
		Assert.Equal (SceneLoader.sceneLoading, SceneManager.GetActiveScene ().name);
	}

	[Fact]
	public void AReturningPlayerGoesOnToMainScreenAtFullProgress ()
	{
		// The first Play runs its first start for five seconds, so ComeBack starts a player whose
		// FirstPlay is false.
		using var first = new Play ();
		first.Wait (5);
		using var game = first.ComeBack ();

		var shown = Progress (game, 5);
		Assert.Equal (SceneLoader.sceneMainScreen, SceneManager.GetActiveScene ().name);
		Assert.Contains ("50%", shown);
		Assert.Equal ("100%", shown [^1]);
		Assert.False (LocalGameData.GeneralData.FirstPlay);
		// A returning player gets no Photon room from loading.
		Assert.Null (PhotonNetwork.room);
	}

	[Fact]
	public void OnAFirstPlayTheSceneWaitsForTheTutorialRoom ()
	{
		using var game = new Play ();
		// Photon leaves the lobby before the player's data is in, so the tutorial room cannot be created yet.
		game.Wait (0.2f);
		Assert.True (PhotonNetwork.insideLobby);
		// Leaving the lobby 0.2 s in holds the scene at 99%; rejoining lets it make the closed
		// one-player tutorial room and move on.
		PhotonNetwork.LeaveLobby ();
		var shown = Progress (game, 5);
		Assert.Equal (SceneLoader.sceneLoading, SceneManager.GetActiveScene ().name);
		Assert.Equal ("99%", shown [^1]);
		Assert.Null (PhotonNetwork.room);

		PhotonNetwork.JoinLobby (null);
		shown = Progress (game, 2);
		Assert.Equal (SceneLoader.sceneMainScreen, SceneManager.GetActiveScene ().name);
		Assert.Equal ("100%", shown [^1]);
		Assert.Equal (1, PhotonNetwork.room.MaxPlayers);
		Assert.False (PhotonNetwork.room.IsOpen);
	}

	[Fact]
	public void APhotonDropOnTheLoadingScreenWarnsOnce ()
	{
		using var game = new Play ();
		game.Wait (0.2f);
		PhotonNetwork.Disconnect ();
		game.Wait (0.1f);
		Assert.Contains ("label bodyText: No connection", game.Screen ());
		game.Tap ("posBtn");
		Assert.DoesNotContain ("bodyText", game.Screen ());

		// After the warning is dismissed, Photon reconnects, and a second drop brings no warning.
		game.Wait (0.2f);
		Assert.True (PhotonNetwork.connected);
		PhotonNetwork.Disconnect ();
		game.Wait (0.1f);
		Assert.DoesNotContain ("bodyText", game.Screen ());
		Assert.Equal (SceneLoader.sceneLoading, SceneManager.GetActiveScene ().name);
	}

	[Fact]
	public void TheSceneWaitsForMetadataAndAchievements ()
	{
		using var game = new Play ();
		game.Wait (0.5f);
		// Half a second is enough for sign-in, checked before the backend goes offline.
		Assert.NotNull (LocalBackend.CurrentUserId);
		// Signed in with the player's data, but the data requests sent a second later go unanswered.
		LocalBackend.Online = false;
		game.Wait (5);
		Assert.Equal (SceneLoader.sceneLoading, SceneManager.GetActiveScene ().name);
		Assert.Contains ("label progressLabel: 99%", game.Screen ());
	}

	[Fact]
	public void WithNoConnectionTheLoadingScreenWarnsThenReloads ()
	{
		using var game = new Play ();
		Commands.Network (false);
		var first = Object.FindObjectOfType<LoadingScreen> ();

		// With no network, progress stays at 0% and the bad-connection label appears only after
		// about ten seconds.
		game.Wait (1);
		Assert.Contains ("label progressLabel: 0%", game.Screen ());
		Assert.DoesNotContain ("badConnectionLabel", game.Screen ());
		game.Wait (9.5f);
		Assert.Contains ("badConnectionLabel", game.Screen ());
		// Five seconds later the scene has reloaded; restoring the network then lets it reach
		// MainScreen within eight.
		game.Wait (5);
		Assert.True (first == null);
		Assert.Equal (SceneLoader.sceneLoading, SceneManager.GetActiveScene ().name);
		Assert.NotNull (Object.FindObjectOfType<LoadingScreen> ());

		Commands.Network (true);
		game.Wait (8);
		Assert.Equal (SceneLoader.sceneMainScreen, SceneManager.GetActiveScene ().name);
	}
}
