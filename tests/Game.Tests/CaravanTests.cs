// The Caravan scene's jobs for a returning player who taps the "Caravan" building: the slots and the timer, hiring a
// hero, opening a chest, renewing, the quests and back.
using System;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class CaravanTests
{
	/// <summary>
	/// In the caravan with 1000 gold and 100 diamonds: hero 7 (600 gold), a chest, and hero 18 already hired.
	/// </summary>
	static Play InTheCaravan (Action<JsonNode> change = null)
	{
		// Replaces the slots: slot 0 holds hero 7 and is open, slot 1 (id 999) shows as a chest,
		// and slot 2 holds hero 18 and is inactive. The test's own change runs last, so it can
		// override any of this.
		var game = Play.Returning (account => {
			account ["displayName"] = "Tester";
			account ["data"] ["caravan"] ["slots"] = JsonNode.Parse (
				"[{\"heroID\": 7, \"isActive\": true}, {\"heroID\": 999, \"isActive\": true}, {\"heroID\": 18, \"isActive\": false}]");
			change?.Invoke (account);
		});
		game.Wait (1);
		game.Start ();
		game.Tap ("Buildings/Caravan");
		game.Wait (1);
		// Fails at once if the building tap didn't reach the caravan scene.
		Assert.Equal (SceneLoader.sceneCaravan, SceneManager.GetActiveScene ().name);
		return game;
	}

	/// <summary>
	/// Reads the caravan section of the saved account, not the screen.
	/// </summary>
	static JsonNode Stored () => Play.Account () ["data"] ["caravan"];

	[Fact]
	public void TheCaravanShowsItsSlotsTheTimerAndTheRenewCost ()
	{
		using var game = InTheCaravan ();
		var screen = game.Screen ();
		Assert.Contains ("label goldPriceLabel: 600", screen);
		Assert.True (game.Shown ("slot1/Chest(Clone)"));
		// The hour has no leading zero: a fresh 4-hour period shows as 3:59:5x.
		Assert.Matches ("label timeText: 3:59:5[0-9]", screen);
		// Four hours left at 10 diamonds an hour, less the seconds gone.
		Assert.Contains ("label renewCost: 39", screen);
		// The hired slot 2 is no button.
		Assert.StartsWith ("buttons: slot0, slot1, btnRenew", game.Buttons ());
		// A hero that has already been hired is drawn in grey.
		Assert.Equal (Color.grey, Commands.Find ("slot2/HeroCard(Clone)/heroSprite").GetComponent<UISprite> ().color);
	}

	[Fact]
	public void WhenTheTimerEndsTheCaravanIsRefreshedFromTheBackend ()
	{
		// The countdown reads the real clock: the caravan was refreshed nearly four hours ago and its last two
		// seconds pass for real.
		var end = DateTime.UtcNow.AddSeconds (2);
		// Backdates the refresh by 4 hours from `end`, so the period runs out two seconds from
		// now.
		using var game = InTheCaravan (account => account ["data"] ["caravan"] ["refreshedTime"] = end.AddSeconds (-14400).ToString ("o"));
		Assert.Matches ("label timeText: 0:00:0[0-2]", game.Screen ());
		// Within the last minute the caravan cannot be renewed.
		Assert.DoesNotContain ("btnRenew", game.Buttons ());

		// Sleeps the real thread until 100 milliseconds past `end`, because the countdown follows
		// the wall clock.
		Thread.Sleep (end - DateTime.UtcNow + TimeSpan.FromMilliseconds (100));
		game.Wait (2);
		Assert.Matches ("label timeText: 3:59:5[0-9]", game.Screen ());
		Assert.StartsWith ("buttons: slot0, slot1, slot2, btnRenew", game.Buttons ());
		// A refresh time later than `end` shows the backend wrote a new period.
		Assert.True (DateTime.Parse ((string) Stored () ["refreshedTime"]).ToUniversalTime () > end);
		Assert.All (Stored () ["slots"].AsArray (), slot => Assert.True ((bool) slot ["isActive"]));
	}

	[Fact]
	public void WhenTheTimerEndsWithTheNetworkDownTheRefreshFailsWithAWarning ()
	{
		var end = DateTime.UtcNow.AddSeconds (2);
		using var game = InTheCaravan (account => account ["data"] ["caravan"] ["refreshedTime"] = end.AddSeconds (-14400).ToString ("o"));
		// The network is down before the timer runs out, so the automatic refresh is what fails.
		Commands.Network (false);
		Thread.Sleep (end - DateTime.UtcNow + TimeSpan.FromMilliseconds (100));
		game.Wait (2);
		game.Warned ();
	}

	[Fact]
	public void AHeroIsHiredForItsGoldAndJoinsTheAccount ()
	{
		using var game = InTheCaravan ();
		game.Tap ("slot0");
		game.Wait (1);
		// Hero 7 is shown as "Paladin" at 600 gold.
		Assert.Contains ("label heroName: Paladin", game.Screen ());
		Assert.Contains ("label price: 600", game.Screen ());
		// Closing puts the card back in its slot.
		game.Tap ("btnClose");
		game.Wait (1);
		Assert.False (game.Shown ("panelHire"));
		Assert.True (game.Shown ("grid/slot0/HeroCard(Clone)"));

		game.Tap ("slot0");
		game.Wait (1);
		game.Tap ("btnHire");
		Assert.Contains ("label goldCostText: 600", game.Screen ());
		game.Tap ("posBtn");
		game.Wait (2);
		Assert.Contains ("label gold: 400", game.Screen ());
		// The hired slot stops being a button; the chest and the renew button remain.
		Assert.StartsWith ("buttons: slot1, btnRenew", game.Buttons ());
		Assert.Equal (400, Play.Balance ("gold"));
		Assert.Contains (7, Play.Account () ["data"] ["heroes"] ["allHeroes"].AsArray ().Select (hero => (int) hero ["heroID"]));
		Assert.False ((bool) Stored () ["slots"] [0] ["isActive"]);
	}

	[Fact]
	public void WithTooLittleGoldTheHireIsRefusedAndNothingIsPaid ()
	{
		// 100 gold is below the 600 price.
		using var game = InTheCaravan (account => account ["balance"] ["gold"] = 100);
		game.Tap ("slot0");
		game.Wait (1);
		game.Tap ("btnHire");
		game.Tap ("posBtn");
		Assert.Contains ("label bodyText: Not enough gold", game.Screen ());
		Assert.Equal (100, Play.Balance ("gold"));
		// The account still has its starter 6 heroes.
		Assert.Equal (6, Play.Account () ["data"] ["heroes"] ["allHeroes"].AsArray ().Count);
		Assert.True ((bool) Stored () ["slots"] [0] ["isActive"]);
	}

	[Fact]
	public void AHireThatFailsWarnsAndPaysNothing ()
	{
		using var game = InTheCaravan ();
		game.Tap ("slot0");
		game.Wait (1);
		game.Tap ("btnHire");
		Commands.Network (false);
		game.Tap ("posBtn");
		game.Wait (1);
		game.Warned ();
		Assert.Equal (1000, Play.Balance ("gold"));
	}

	[Fact]
	public void AChestGivesItsCoinsAndShowsOpened ()
	{
		using var game = InTheCaravan ();
		game.Tap ("slot1");
		game.Wait (3);
		// The chest adds 150 gold: 1000 + 150 = 1150.
		Assert.Contains ("label gold: 1150", game.Screen ());
		Assert.Equal (1150, Play.Balance ("gold"));
		// The chest's sprite switches to the opened one.
		Assert.Equal ("baus2", Commands.Find ("slot1/Chest(Clone)/chestSprite").GetComponent<UISprite> ().spriteName);
		Assert.StartsWith ("buttons: slot0, btnRenew", game.Buttons ());
		Assert.False ((bool) Stored () ["slots"] [1] ["isActive"]);
		Assert.Equal (6, Play.Account () ["data"] ["heroes"] ["allHeroes"].AsArray ().Count);
	}

	[Fact]
	public void AChestThatFailsWarnsAndStaysClosed ()
	{
		using var game = InTheCaravan ();
		// The network is down before the tap, so opening the chest fails.
		Commands.Network (false);
		game.Tap ("slot1");
		game.Wait (1);
		game.Warned ();
		Assert.True ((bool) Stored () ["slots"] [1] ["isActive"]);
	}

	[Fact]
	public void RenewingWithDiamondsOrTheVideoBringsThreeNewSlots ()
	{
		using var game = InTheCaravan ();
		var refreshed = (string) Stored () ["refreshedTime"];
		game.Tap ("btnRenew");
		// On the renew choice, negBtn takes the diamond option; the confirmation that follows
		// shows its cost.
		game.Tap ("negBtn");
		Assert.Contains ("label diamondCostText: 39", game.Screen ());
		game.Tap ("posBtn");
		game.Wait (3);
		// 100 − 39 = 61.
		Assert.Contains ("label diamond: 61", game.Screen ());
		Assert.Equal (61, Play.Balance ("diamond"));
		Assert.StartsWith ("buttons: slot0, slot1, slot2, btnRenew", game.Buttons ());
		Assert.NotEqual (refreshed, (string) Stored () ["refreshedTime"]);
		Assert.All (Stored () ["slots"].AsArray (), slot => Assert.True ((bool) slot ["isActive"]));

		// The new slots are drawn at random: a hero's card opens its description, which closes.
		game.Tap ("slot" + Enumerable.Range (0, 3).First (i => game.Shown ("slot" + i + "/HeroCard(Clone)")));
		game.Tap ("btnClose");
		game.Wait (1);
		game.Tap ("btnRenew");
		// posBtn on the renew choice takes the video, so the balance stays at 61.
		game.Tap ("posBtn");
		game.Wait (3);
		Assert.Equal (61, Play.Balance ("diamond"));
		Assert.False ((bool) Stored () ["canUseVideo"]);
		// The video is used: the next renew only asks for diamonds.
		game.Tap ("btnRenew");
		Assert.Contains ("label posBtnText: Yes", game.Screen ());
	}

	[Fact]
	public void ARenewThatFailsWarnsAndPaysNothing ()
	{
		using var game = InTheCaravan ();
		game.Tap ("btnRenew");
		game.Tap ("negBtn");
		Commands.Network (false);
		game.Tap ("posBtn");
		game.Wait (1);
		game.Warned ();
		Assert.Equal (100, Play.Balance ("diamond"));
	}

	[Fact]
	public void TheQuestsListTheMissionsAndSeriesAndAFinishedOneIsCollected ()
	{
		// Sets the first daily mission's progress so it shows as done.
		using var game = InTheCaravan (account => account ["data"] ["general"] ["missions"] [0] ["progress"] = 1);
		Assert.Contains ("label questsLabel: 1", game.Screen ());
		game.Tap ("btnQuests");
		game.Wait (1);
		var screen = game.Screen ();
		Assert.Contains ("label doneLabel: done\nlabel descriptionLabel: Play 3 battles\nlabel expRewardLabel: 10\n" +
			"label coinRewardLabel: 50\nlabel diamondRewardLabel: -\nlabel progressLabel: 3/3", screen);
		Assert.Contains ("label descriptionLabel: Play 5 battles as Yellow", screen);
		Assert.Contains ("label descriptionLabel: Hire 1 hero\nlabel expRewardLabel: 10\nlabel coinRewardLabel: 100\n" +
			"label diamondRewardLabel: -\nlabel progressLabel: 0/1", screen);

		game.Tap ("gridDaily/QuestItem(Clone)");
		game.Wait (4);
		screen = game.Screen ();
		Assert.DoesNotContain ("Play 3 battles\n", screen);
		// The mission pays 50 gold (1000 + 50) and 10 experience (50 + 10 = 60).
		Assert.Contains ("label gold: 1050", screen);
		Assert.Contains ("label heroExpLabel: 60", screen);
		Assert.Equal ((1050, 60), (Play.Balance ("gold"), Play.Balance ("heroExp")));
		Assert.True ((bool) Play.Account () ["data"] ["general"] ["missions"] [0] ["hasEarned"]);
		Assert.False (game.Shown ("questsAlertIcon"));

		// The daily missions start again at UTC midnight.
		Func<string> left = () => (TimeSpan.FromDays (1) - DateTime.UtcNow.TimeOfDay).ToString ("hh\\:mm");
		var before = left ();
		game.Tap ("btnDailyTooltip");
		Assert.Contains (Modals.Instance.PopupTooltip.DescriptionText, new[] { before, left () }.Select (time => "Daily missions reset in\n[FFC000FF]" + time + "[-]"));
	}

	[Fact]
	public void HiringFinishesTheHireQuestWhichThenMovesOnToItsNextStep ()
	{
		using var game = InTheCaravan ();
		game.Tap ("slot0");
		game.Wait (1);
		game.Tap ("btnHire");
		game.Tap ("posBtn");
		game.Wait (2);
		game.Tap ("btnQuests");
		game.Wait (1);
		Assert.Contains ("label doneLabel: done\nlabel descriptionLabel: Hire 1 hero\nlabel expRewardLabel: 10\n" +
			"label coinRewardLabel: 100\nlabel diamondRewardLabel: -\nlabel progressLabel: 1/1", game.Screen ());

		// Collects the finished hire quest's row in the fixed grid.
		game.Tap ("gridFixed/QuestItem(Clone)#4");
		game.Wait (4);
		// The next step keeps the one hire already made, so it shows 1/3.
		Assert.Contains ("label descriptionLabel: Hire 3 heroes\nlabel expRewardLabel: 20\nlabel coinRewardLabel: 200\n" +
			"label diamondRewardLabel: 5\nlabel progressLabel: 1/3", game.Screen ());
		// 1000 − 600 for the hire + 100 reward = 500 gold; 50 + 10 = 60 experience.
		Assert.Equal ((500, 60), (Play.Balance ("gold"), Play.Balance ("heroExp")));
		// The collected step is stored as the code "hire_1" in the account's earned list.
		Assert.Contains ("hire_1", Play.Account () ["earned"].AsArray ().Select (code => (string) code));
	}

	[Fact]
	public void BackClosesTheQuestsFirstThenReturnsToMainScreen ()
	{
		using var game = InTheCaravan ();
		game.Tap ("btnQuests");
		// The back key closes the quests but stays in the caravan scene.
		Commands.Key ("escape", 0);
		Assert.False (game.Shown ("Quests"));
		Assert.Equal (SceneLoader.sceneCaravan, SceneManager.GetActiveScene ().name);

		game.Tap ("Heading/btnBack");
		game.Wait (0.1f);
		// A tenth of a second after back, the loading scene is already active; six more seconds
		// reach the main screen.
		Assert.Equal (SceneLoader.sceneLoading, SceneManager.GetActiveScene ().name);
		game.Wait (6);
		Assert.Equal (SceneLoader.sceneMainScreen, SceneManager.GetActiveScene ().name);
	}
}
