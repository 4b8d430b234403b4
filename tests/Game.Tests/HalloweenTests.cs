/*
 * Drives the Halloween event from a returning player's account: each test edits the account's
 * specialEvent node, opens the event popup from MainScreen, then reads labels, Photon state and
 * the account the backend keeps. The event score carries from one reward to the next. Collecting a
 * reward takes off its required score, and the progress label shows what is left against the next
 * reward's requirement. The fight test plays a whole event battle and comes back to MainScreen,
 * and the cooldown test pays diamonds to skip the wait before fighting again.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

// The Halloween event: its popup on MainScreen (open, fight, rush the cooldown, collect, close) and the event battle
// against the boss, back to the popup.
public class HalloweenTests
{
	// A returning player (with `change` made to the account's event) past the news, with the event popup open.
	static Play Event (Action<JsonNode> change = null)
	{
		// The change gets only the specialEvent node, and the null-conditional call lets Event()
		// run with no change at all.
		var game = Play.Returning (account => change?.Invoke (account ["data"] ["specialEvent"]), seconds: 6);
		game.Start ("Neo");
		game.Tap ("PopupNews(Clone)/btnClose");
		game.Tap ("Buildings/Events");
		game.Wait (0.5f);
		return game;
	}

	/// <summary>
	/// Formats a UTC time `minutes` in the past as an ISO 8601 stamp with milliseconds and a Z, so
	/// Ago(10) is a last play ten minutes back.
	/// </summary>
	static string Ago (double minutes) => DateTime.UtcNow.AddMinutes (-minutes).ToString ("yyyy-MM-dd'T'HH:mm:ss.fff'Z'");

	[Fact]
	public void TheEventShowsTheHighscoreTheNextRewardAndTheProgressBarWithFightInTheLobby ()
	{
		using var game = Event (e => {
			// Progress uses the score, 30 of the first reward's 100 (bar 0.30), while the
			// highscore label shows the separate 25.
			e ["score"] = 30;
			e ["highestScore"] = 25;
		});
		var screen = game.Screen ();
		Assert.Contains ("label highestScoreLabel: Highscore 25", screen);
		Assert.Contains ("label descriptionLabel: Next reward", screen);
		Assert.Contains ("label coinLabel: 100", screen);
		Assert.Contains ("label diamondLabel: -", screen);
		Assert.Contains ("label progressLabel: 30/100", screen);
		Assert.Contains ("bar UIRoot/PopupEvent(Clone)/progressBar: 0.30", screen);
		// Fight is tappable here, with Photon inside the lobby.
		Assert.True (PhotonNetwork.insideLobby);
		Assert.True (ArenaTests.Tappable ("btnFight"));
		Assert.True (game.Shown ("btnFight/fightContainer"));
		Assert.False (game.Shown ("btnFight/awaitContainer"));
	}

	[Fact]
	public void FightPlaysTheBossWithScorePopUpsTheScoreReachesTheAccountAndTheEventOpensAgainOnMainScreen ()
	{
		using var game = Event ();
		game.Tap ("btnFight");
		BattleTests.Until (() => SceneManager.GetActiveScene ().name == SceneLoader.sceneGameplayHalloween, 2);
		// The event battle runs in a one-player Photon room against a side that is not human.
		Assert.Equal (1, PhotonNetwork.room.MaxPlayers);
		game.Wait (3.5f);
		var table = Object.FindObjectOfType<TableController> ();
		Assert.False (table.T2Player.IsHuman);
		Assert.Equal (18, table.t2 [1].heroModel.heroID);
		Assert.True (game.Shown ("eventWidget"));
		Assert.False (game.Shown ("topPlayerName"));

		// Each hit on the boss scores 1 (a death 1, the boss's 50): a pop-up flies to the counter.
		var halloween = Object.FindObjectOfType<HalloweenBattle> ();
		BattleTests.Until (() => halloween.Score > 0, 60);
		Assert.Contains ("label uiLabelPrefab(Clone): +1", game.Screen ());
		Assert.Equal (halloween.Score.ToString (), game.Text ("Halloween/scoreLabel"));

		var fsm = Object.FindObjectOfType<MatchFSM> ();
		BattleTests.Until (() => fsm.state == FSMState.EndMatch, 120);
		// The score is taken at match end, before the panel wait, and must match the panel, the
		// event's score and highscore, and a played count of 1.
		int score = halloween.Score;
		game.Wait (2.5f);
		Assert.Equal (score.ToString (), game.Text ("scorePanel/scoreLabel"));
		Assert.False (game.Shown ("Result/victory") || game.Shown ("Result/defeat"));
		var e = Play.Account () ["data"] ["specialEvent"];
		Assert.Equal (score, (int) e ["score"]);
		Assert.Equal (score, (int) e ["highestScore"]);
		Assert.Equal (1, (int) e ["playedCount"]);

		// The ad doubles the score on the panel, and the event's score grows by it once more.
		game.Tap ("scorePanel/btnWatchAd");
		game.Wait (1);
		Assert.Equal ((score * 2).ToString (), game.Text ("scorePanel/scoreLabel"));
		Assert.Equal (score * 2, (int) Play.Account () ["data"] ["specialEvent"] ["score"]);
		Assert.False (game.Shown ("scorePanel/btnWatchAd"));

		game.Tap ("scorePanel/btnClose");
		BattleTests.Until (() => SceneManager.GetActiveScene ().name == SceneLoader.sceneMainScreen, 10);
		game.Wait (1);
		Assert.False (PhotonNetwork.inRoom);
		// Back on MainScreen, the highscore stays the match score while the progress shows the
		// doubled score against the first reward's 100.
		Assert.Contains ("label highestScoreLabel: Highscore " + score, game.Screen ());
		Assert.Contains ($"label progressLabel: {score * 2}/100", game.Screen ());
		Assert.True (ArenaTests.Tappable ("btnFight"));
	}

	[Fact]
	public void AfterTheFreePlaysTheCooldownShowsAndFightRushesItForDiamonds ()
	{
		using var game = Event (e => {
			// Six plays, the last ten minutes ago, start a cooldown that reads 0:49 and some
			// seconds, with 20 diamonds to skip it.
			e ["playedCount"] = 6;
			e ["lastPlayed"] = Ago (10);
		});
		int diamonds = LocalGameData.CurrencyData.Diamond;
		var screen = game.Screen ();
		Assert.Matches (@"label waitTimeLabel: 0:49:\d\d", screen);
		Assert.Contains ("label cooldownCostLabel: 20", screen);
		Assert.False (game.Shown ("btnFight/fightContainer"));

		// Fight during the cooldown asks for the 20 diamonds; posBtn pays them and the fight
		// container shows again.
		game.Tap ("btnFight");
		Assert.Contains ("label diamondCostText: 20", game.Screen ());
		game.Tap ("posBtn");
		game.Wait (0.5f);
		Assert.True (game.Shown ("btnFight/fightContainer"));
		Assert.False (game.Shown ("btnFight/awaitContainer"));
		Assert.Equal (diamonds - 20, Play.Balance ("diamond"));
		Assert.Contains ("label diamond: " + (diamonds - 20), game.Screen ());

		game.Tap ("btnFight");
		BattleTests.Until (() => SceneManager.GetActiveScene ().name == SceneLoader.sceneGameplayHalloween, 2);
	}

	[Fact]
	public void CollectPaysTheDiamondsRevealsTheCardThenTheHeroAndShowsEachNextReward ()
	{
		// The second reward (10 diamonds for 200) reached, and the score for the card (300) and the hero (500) after it.
		using var game = Event (e => {
			e ["score"] = 1000;
			e ["rewardProgress"] = 1;
			e ["reward"] = JsonNode.Parse ("{\"gold\":0,\"diamond\":10,\"heroID\":0,\"cardID\":0,\"scoreRequired\":200}");
		});
		int diamonds = LocalGameData.CurrencyData.Diamond;
		game.Tap ("PopupEvent(Clone)/rewardItem");
		game.Wait (0.5f);
		// Collecting leaves 1000 - 200 = 800 of the score, shown against the card reward's 300.
		Assert.Equal (diamonds + 10, Play.Balance ("diamond"));
		Assert.Contains ("label progressLabel: 800/300", game.Screen ());
		Assert.True (game.Shown ("PopupEvent(Clone)/cardsPack"));

		// The card comes face down; a tap turns it.
		game.Tap ("PopupEvent(Clone)/rewardItem");
		game.Wait (1);
		Assert.False (game.Shown ("closeCollectButton"));
		game.Tap ("collectPanel/cardBack");
		// Turning the card shows card 10, and the score drops to 800 - 300 = 500 against the hero
		// reward's 500, hero 9.
		Assert.Equal (10, Commands.Find ("collectPanel/actionCard").GetComponent<ActionCard> ().CurrentCardModel.CardID);
		Assert.Contains ("label progressLabel: 500/500", game.Screen ());
		Assert.Equal (9, Commands.Find ("PopupEvent(Clone)/heroCard").GetComponent<HeroCard> ().CurrentHeroStats.heroID);
		game.Tap ("closeCollectButton");
		Assert.False (game.Shown ("collectPanel"));

		// The hero shows itself; it was the last reward, so the event is over.
		game.Tap ("PopupEvent(Clone)/rewardItem");
		game.Wait (1);
		Assert.True (game.Shown ("collectPanel/collectHeroCard"));
		Assert.True (game.Shown ("closeCollectButton"));
		Assert.Contains ("label descriptionLabel: -", game.Screen ());
		Assert.False (game.Shown ("btnFight"));

		var account = Play.Account ();
		// The account gains one copy of card 10 and hero 9, and the hero's 500 spends the score
		// down to 0.
		Assert.Equal (1, (int) account ["data"] ["deck"] ["allCards"].AsArray ().Single (c => (int) c ["cardID"] == 10) ["amount"]);
		Assert.Contains (account ["data"] ["heroes"] ["allHeroes"].AsArray (), h => (int) h ["heroID"] == 9);
		Assert.Contains (LocalGameData.HeroData.AllHeroes, h => h.HeroID == 9);
		Assert.Equal (0, (int) account ["data"] ["specialEvent"] ["score"]);
	}

	[Fact]
	public void CloseSlidesThePopupOutAndEventsSlidesItInAgain ()
	{
		using var game = Event ();
		var container = Commands.Find ("PopupEvent(Clone)/container").transform;
		// The container rests at y 0; a tenth of a second after close it is partway down, and half
		// a second later the popup is hidden.
		Assert.Equal (0, container.position.y);
		game.Tap ("PopupEvent(Clone)/btnClose");
		game.Wait (0.1f);
		Assert.InRange (container.position.y, -1399, -1);
		game.Wait (0.5f);
		Assert.False (game.Shown ("PopupEvent(Clone)"));

		game.Tap ("Buildings/Events");
		game.Wait (0.5f);
		Assert.True (game.Shown ("PopupEvent(Clone)"));
		// Reopening puts the container back at 0.
		Assert.Equal (0, container.position.y);
	}
}
