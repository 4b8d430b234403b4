using System;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The arena (the Gameplay scene before a match): entering it, leaving it for the deck and the team, finding a match,
// cancelling, going back and losing the connection.
public class ArenaTests
{
	// A returning player named Arthur (with `change` made to the account) who taps the arena building, on the first
	// frame the arena is active.
	internal static Play Arena (Action<JsonNode> change = null)
	{
		var game = Play.Returning (account => {
			account ["displayName"] = "Arthur";
			change?.Invoke (account);
		});
		game.Wait (1);
		game.Tap ("Buildings/Gameplay");
		for (int frame = 0; frame < 300 && SceneManager.GetActiveScene ().name != SceneLoader.sceneGameplay; frame++) {
			Host.Frame ();
		}
		Assert.Equal (SceneLoader.sceneGameplay, SceneManager.GetActiveScene ().name);
		return game;
	}

	internal static bool Tappable (string button) => Commands.Find (button)?.GetComponent<UIButton> ().isEnabled == true;

	[Fact]
	public void TheArenaShowsTheFactionRankAndRewardsAndFightOnceTheRankedLobbyIsJoined ()
	{
		using var game = Arena (account => {
			account ["data"] ["heroes"] ["chosenFaction"] = "GREEN";
			account ["data"] ["general"] ["rewardsWin"] = 2;
		});
		Assert.False (Tappable ("btnFight"));
		game.Wait (0.5f);
		Assert.True (Tappable ("btnFight"));
		Assert.Equal ("rankedLobby", PhotonNetwork.lobby.Name);

		Assert.Equal (BatlURL.factionSpriteNames [(int) Faction.GREEN], Commands.Find ("Arena/factionIcon").GetComponent<UISprite> ().spriteName);
		Assert.Equal ("1", game.Text ("Ranking/rankLabel"));
		Assert.True (game.Shown ("Ranking/stars0"));
		// Two rewards won (torn, amount hidden), the third next, the rest grey; slots 3, 5 and 7 are diamonds.
		var screen = game.Screen ();
		Assert.DoesNotContain ("reward1Label", screen);
		Assert.Contains ("label reward2Label: 40", screen);
		Assert.Contains ("label reward3Label: 5", screen);
		Assert.Equal ("folha arrancada", Commands.Find ("reward1").GetComponent<UISprite> ().spriteName);
		Assert.Equal (Color.white, Commands.Find ("reward2Label").GetComponent<UILabel> ().color);
		Assert.Equal (Color.grey, Commands.Find ("reward3Label").GetComponent<UILabel> ().color);
		// The rewards came a moment ago and come again a day later.
		Assert.Matches (new Regex (@"^23:5\d$"), game.Text ("rewardTime"));
	}

	[Fact]
	public void EditDeckAndEditTeamOpenTheirScenesToComeBackToTheArena ()
	{
		using var game = Arena ();
		game.Wait (0.5f);
		game.Tap ("btnEditCard");
		Assert.Equal (SceneLoader.sceneDeckScreen, SceneManager.GetActiveScene ().name);
		Assert.True (SceneLoader.I.CanReturnToArena);

		// Each screen's back saves and returns to the arena through the loading scene.
		game.Wait (2);
		game.Tap ("Heading/btnBack");
		game.Wait (7);
		Assert.Equal (SceneLoader.sceneGameplay, SceneManager.GetActiveScene ().name);
		game.Tap ("btnEditTeam");
		Assert.Equal (SceneLoader.sceneTavern, SceneManager.GetActiveScene ().name);
		Assert.True (SceneLoader.I.CanReturnToArena);
		game.Wait (2);
		game.Tap ("Heading/btnBack");
		game.Wait (7);
		Assert.Equal (SceneLoader.sceneGameplay, SceneManager.GetActiveScene ().name);
	}

	[Fact]
	public void FightSearchesTheRankedLobbyAndAfterTheCountdownSeatsTheAIOfThePlayersRank ()
	{
		// 28 stars: rank 10, which is searched for in the ranked lobby and meets the medium AI.
		using var game = Arena (account => account ["ranking"] ["stars"] = 28);
		game.Wait (0.5f);
		game.Tap ("btnFight");
		Assert.Equal ("Connecting to the arena...", game.Text ("matchmakingPopup/bodyText"));
		// No room is found in any range of ranks, so the player's own room waits for an opponent.
		for (int frame = 0; frame < 90 && !PhotonNetwork.inRoom; frame++) {
			Host.Frame ();
		}
		Assert.StartsWith ("Ranked_", PhotonNetwork.room.Name);
		// The room is found by what the searches compare: the rank and twice the average hero and card levels (1 each).
		Assert.Equal (14, PhotonNetwork.room.CustomProperties ["C0"]);
		Assert.Matches ("^matchmaking_[1-8]$", MatchmakingKey (game.Text ("matchmakingPopup/bodyText")));
		Assert.True (Tappable ("matchmakingPopup/posBtn"));

		var table = UnityEngine.Object.FindObjectOfType<TableController> ();
		game.Wait (11.5f);
		Assert.True (table.T1Player.IsHuman);
		Assert.Null (table.T2Player);
		game.Wait (1.5f);
		Assert.False (table.T2Player.IsHuman);
		Assert.Equal (IADifficulty.MEDIUM, UnityEngine.Object.FindObjectOfType<IAController> ().difficulty);
		Assert.False (PhotonNetwork.room.IsOpen);
		Assert.Equal (FSMState.Prematch, UnityEngine.Object.FindObjectOfType<MatchFSM> ().state);
		game.Wait (3);
		Assert.False (game.Shown ("matchmakingPopup"));
		Assert.False (game.Shown ("Arena"));
		Assert.True (game.Shown ("Board/CardSlots"));
	}

	static string MatchmakingKey (string text)
	{
		return Enumerable.Range (1, 8).Select (i => "matchmaking_" + i).FirstOrDefault (key => Localization.Get (key) == text);
	}

	[Fact]
	public void CancelDuringTheSearchLeavesTheRoomAndReloadsTheArena ()
	{
		using var game = Arena ();
		game.Wait (0.5f);
		var arena = Commands.Find ("Arena");
		game.Tap ("btnFight");
		game.Wait (1);
		Assert.True (PhotonNetwork.inRoom);
		game.Tap ("matchmakingPopup/posBtn");
		game.Wait (0.5f);
		Assert.False (PhotonNetwork.inRoom);
		Assert.Equal (SceneLoader.sceneGameplay, SceneManager.GetActiveScene ().name);
		Assert.NotSame (arena, Commands.Find ("Arena"));
		Assert.False (game.Shown ("matchmakingPopup"));
		Assert.True (Tappable ("btnFight"));
		game.Wait (15);
		Assert.Null (UnityEngine.Object.FindObjectOfType<GuildPlayer> ());
	}

	[Fact]
	public void EscapeReturnsToMainScreenThroughTheLoadingSceneButNotDuringTheSearch ()
	{
		using var game = Arena ();
		game.Wait (0.5f);
		game.Tap ("btnFight");
		Commands.Key ("escape", 0);
		Assert.Equal (SceneLoader.sceneGameplay, SceneManager.GetActiveScene ().name);
		Assert.True (game.Shown ("matchmakingPopup"));
		game.Wait (1);
		game.Tap ("matchmakingPopup/posBtn");
		game.Wait (0.5f);

		Commands.Key ("escape", 0);
		Assert.Equal (SceneLoader.sceneLoading, SceneManager.GetActiveScene ().name);
		game.Wait (6);
		Assert.Equal (SceneLoader.sceneMainScreen, SceneManager.GetActiveScene ().name);
	}

	[Fact]
	public void EnteredWithTheNetworkOffTheArenaShowsNoConnectionWithoutTryingToConnect ()
	{
		using var game = Arena ();
		var printed = Play.Printed (() => Commands.Network (false));
		Assert.Contains ("PhotonNetwork.connected: False", printed);
		Assert.DoesNotContain ("ConnectUsingSettings", printed);
		Assert.Equal ("No connection", game.Text ("ShowWarningPopup(Clone)/bodyText"));
	}

	[Fact]
	public void ALostConnectionShowsAWarningWhoseButtonBringsTheArenaBackOnceTheNetworkIsOn ()
	{
		using var game = Arena ();
		game.Wait (0.5f);
		Commands.Network (false);
		game.Wait (0.5f);
		Assert.Equal ("No connection", game.Text ("ShowWarningPopup(Clone)/bodyText"));
		game.Tap ("ShowWarningPopup(Clone)/closeBtn");
		Assert.True (game.Shown ("ShowWarningPopup(Clone)"));

		game.Tap ("ShowWarningPopup(Clone)/posBtn");
		game.Wait (6);
		Assert.Equal (SceneLoader.sceneLoading, SceneManager.GetActiveScene ().name);
		Commands.Network (true);
		game.Wait (6);
		Assert.Equal (SceneLoader.sceneGameplay, SceneManager.GetActiveScene ().name);
		Assert.True (Tappable ("btnFight"));
	}
}
