// The Blacksmith's jobs for a returning player who taps its building: the forges, unlocking, forging a booster,
// rushing, collecting, the card upgrade list and back. The starter account has 1000 gold, 100 diamonds, forge 1
// unlocked, and 6 copies of cards 1 (Fireball) and 2 (Healing).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class BlacksmithTests
{
	/// <summary>
	/// Starts a returning game with the optional account change applied, signs in as "Tester", taps
	/// the Blacksmith building and waits one second so the scene is up before any test reads it.
	/// Each test disposes the returned game through `using`.
	/// </summary>
	static Play InBlacksmith (Action<JsonNode> change = null)
	{
		var game = Play.Returning (change, seconds: 8);
		game.Start ("Tester");
		game.Tap ("Blacksmith");
		game.Wait (1);
		return game;
	}

	/// <summary>
	/// Forges are zero-based here: Forge (account, 0) is the one labelled "Forge 1", and Forge
	/// (account, 1) is "Forge 2".
	/// </summary>
	static JsonNode Forge (JsonNode account, int i) => account ["data"] ["blacksmith"] ["forges"] [i];

	// Forge i forging a booster of `type` with `left` seconds to go (the metadata's boosters take 4, 4, 8 and 8 hours).
	static void Forging (JsonNode account, int i, int type, int left)
	{
		Forge (account, i) ["boosterType"] = type;
		// Backdates the purchase so exactly `left` seconds remain: types 0 and 1 last 4 hours and
		// types 2 and 3 last 8. For example, type 2 with 5400 gives now + 5400 − 28800 seconds,
		// which is a purchase 6.5 hours ago with 1.5 hours to go.
		Forge (account, i) ["boosterPurchaseTime"] = DateTime.UtcNow.AddSeconds (left - (type < 2 ? 4 : 8) * 3600).ToString ("o");
	}

	/// <summary>
	/// Reads the saved account, not the screen. Single throws if the card is missing or listed
	/// twice.
	/// </summary>
	static int Copies (int cardId) => (int) Play.Account () ["data"] ["deck"] ["allCards"].AsArray ().Single (c => (int) c ["cardID"] == cardId) ["amount"];

	[Fact]
	public void FiveForgesTheFirstSelectedLocksOnTheLockedOnesTheForgingOnesCountingAndARefreshEveryMinute ()
	{
		// Forge 2 is unlocked and already 1.5 hours from done, while forge 1 stays idle.
		using var game = InBlacksmith (account => {
			Forge (account, 1) ["isUnlocked"] = true;
			Forging (account, 1, 2, 5400);
		});
		var forges = UnityEngine.Object.FindObjectOfType<BlacksmithController> ().ForgeObjList;
		Assert.Equal (new[] { "Forge 1", "Forge 2", "Forge 3", "Forge 4", "Forge 5" }, forges.Select (f => f.ForgeName.text));
		var screen = game.Screen ();
		Assert.Contains ("label forgeName: Forge 1", screen);
		// The 5400 seconds less the second waited leave 01:29:59, and the forge tile shows only
		// hours and minutes.
		Assert.Contains ("label smithTime2: 01:29", screen);
		// An idle forge has no timer label at all, not an empty one.
		Assert.DoesNotContain ("smithTime1", screen);
		Assert.True (game.Shown ("Smith1/highlight"));
		Assert.True (game.Shown ("forgeAnim2"));
		// Only forges 1 and 2 are unlocked, so the locks show on 3 to 5.
		Assert.Equal (new[] { false, false, true, true, true }, Enumerable.Range (1, 5).Select (i => game.Shown ("smithLock" + i)));

		// Forge 1 starts forging elsewhere: the next refresh shows it.
		Play.EditAccount (account => Forging (account, 0, 0, 600));
		// Waiting the full minute lets the periodic refresh pick up the edited account. About 540
		// seconds remain, which shows as 00:09, or 00:08 if a little more time has passed.
		game.Wait (60);
		Assert.Matches ("label smithTime1: 00:0[89]", game.Screen ());
		Assert.True (game.Shown ("forgeAnim1"));
	}

	[Fact]
	public void AJobWithMoreThanADayLeftShowsAllItsHours ()
	{
		using var game = InBlacksmith (account => Forging (account, 0, 2, 26 * 3600 + 300));
		var screen = game.Screen ();
		// Past a day the timer keeps counting hours rather than wrapping: 26 hours plus 300
		// seconds shows as 26:05 or 26:04.
		Assert.Matches ("label timeLabel: 26:0[45]:\\d\\d", screen);
		Assert.Matches ("label smithTime1: 26:0[45]", screen);
	}

	[Fact]
	public void Forge2UnlocksFor1000GoldAndForge3Asks500DiamondsWhichThePlayerLacks ()
	{
		using var game = InBlacksmith ();
		game.Tap ("Smith2");
		// The starter's 1000 gold is exactly this price, so the unlock leaves 0.
		Assert.Contains ("label goldLabel: 1000", game.Screen ());
		game.Tap ("forgeUnblockButton");
		game.Tap ("ShowPaymentConfirmation(Clone)/posBtn");
		game.Wait (0.5f);

		Assert.Contains ("label gold: 0", game.Screen ());
		Assert.Equal (0, Play.Balance ("gold"));
		Assert.True ((bool) Forge (Play.Account (), 1) ["isUnlocked"]);
		Assert.False (game.Shown ("smithLock2"));
		Assert.True (game.Shown ("btnForge"));

		game.Tap ("Smith3");
		// Forge 3 asks 500 diamonds against the 100 held, so the confirmation leads to a refusal.
		Assert.Contains ("label diamondLabel: 500", game.Screen ());
		game.Tap ("forgeUnblockButton");
		game.Tap ("ShowPaymentConfirmation(Clone)/posBtn");
		game.Wait (0.5f);
		Assert.Contains ("label bodyText: Not enough diamonds", game.Screen ());
		// The refusal leaves both the balance and the lock as they were.
		Assert.Equal (100, Play.Balance ("diamond"));
		Assert.False ((bool) Forge (Play.Account (), 2) ["isUnlocked"]);
		Assert.True (game.Shown ("smithLock3"));
	}

	[Fact]
	public void AtRank20TheFourthForgeUnlocksByItselfForFree ()
	{
		using var game = InBlacksmith (account => account ["ranking"] ["stars"] = 70);

		// This unlock needs no confirmation or payment, and forge 5 stays locked.
		Assert.Contains ("label bodyText: A new forge is unlocked!", game.Screen ());
		Assert.True ((bool) Forge (Play.Account (), 3) ["isUnlocked"]);
		Assert.False ((bool) Forge (Play.Account (), 4) ["isUnlocked"]);
		Assert.False (game.Shown ("smithLock4"));
		Assert.Equal ((1000, 100), (Play.Balance ("gold"), Play.Balance ("diamond")));
	}

	[Fact]
	public void AGoldBoosterAndAVideoBoosterStartForgingWithACountdownAndARushCost ()
	{
		// Forge 2 is opened up front so the second job, the video booster, has a free forge to
		// use.
		using var game = InBlacksmith (account => Forge (account, 1) ["isUnlocked"] = true);
		game.Tap ("btnForge");
		Assert.Contains ("label boosterPrice2: 500", game.Screen ());
		Assert.Contains ("label boosterPrice3: 50", game.Screen ());
		game.Tap ("booster2");
		var details = game.Screen ();
		Assert.Contains ("label titleLabel: Gold forge", details);
		Assert.Contains ("label cardsAmountLabel: 5", details);
		Assert.Contains ("label boosterTime: 8H", details);
		Assert.Contains ("label detailsPrice2: 500", details);
		game.Tap ("forgeButton");
		game.Tap ("ShowPaymentConfirmation(Clone)/posBtn");
		game.Wait (1);

		var screen = game.Screen ();
		// One second into an 8-hour gold booster.
		Assert.Matches ("label timeLabel: 07:59:5\\d", screen);
		// The rush cost for a just-started 8-hour job is 79 diamonds. The rush test pays exactly
		// this amount.
		Assert.Contains ("label diamondsLabel: 79", screen);
		Assert.Contains ("label smithTime1: 07:59", screen);
		Assert.Equal (500, Play.Balance ("gold"));
		Assert.Equal (2, (int) Forge (Play.Account (), 0) ["boosterType"]);

		// The video booster: the video is watched, nothing is paid.
		game.Tap ("Smith2");
		game.Tap ("btnForge");
		game.Tap ("booster1");
		game.Tap ("forgeButton");
		game.Wait (1);
		// Booster type 1 takes 4 hours.
		Assert.Matches ("label timeLabel: 03:59:5\\d", game.Screen ());
		Assert.Equal (1, (int) Forge (Play.Account (), 1) ["boosterType"]);
		// Only the earlier gold booster was paid for.
		Assert.Equal ((500, 100), (Play.Balance ("gold"), Play.Balance ("diamond")));
	}

	[Fact]
	public void ABoosterThatFailsToStartWarnsAndPaysNothing ()
	{
		using var game = InBlacksmith ();
		game.Tap ("btnForge");
		game.Tap ("booster2");
		game.Tap ("forgeButton");
		// The network goes down after the confirmation opens and before it is accepted, so it is
		// the start request itself that fails.
		Commands.Network (false);
		game.Tap ("ShowPaymentConfirmation(Clone)/posBtn");
		game.Wait (1);
		game.Warned ();
		Assert.Equal (1000, Play.Balance ("gold"));
	}

	[Fact]
	public void RushPaysTheDiamondsShownAndOpensTheCollect ()
	{
		// A full 8 hours left, which is the same state the forging test reaches.
		using var game = InBlacksmith (account => Forging (account, 0, 2, 28800));
		Assert.Contains ("label diamondsLabel: 79", game.Screen ());
		game.Tap ("btnFinishNow");
		game.Tap ("ShowPaymentConfirmation(Clone)/posBtn");
		game.Wait (3);

		// 100 − 79 = 21, both on screen and in the saved balance.
		Assert.Contains ("label diamond: 21", game.Screen ());
		Assert.Equal (21, Play.Balance ("diamond"));
		// A gold booster's pack holds five cards, collectCard0 to collectCard4, which matches the
		// cardsAmountLabel of 5 above.
		Assert.True (game.Shown ("collectCard4"));
		// −1 marks the forge as idle again once the pack is taken.
		Assert.Equal (-1, (int) Forge (Play.Account (), 0) ["boosterType"]);
	}

	[Fact]
	public void ARushThatFailsWarnsAndPaysNothing ()
	{
		using var game = InBlacksmith (account => Forging (account, 0, 2, 3600));
		game.Tap ("btnFinishNow");
		Commands.Network (false);
		game.Tap ("ShowPaymentConfirmation(Clone)/posBtn");
		game.Wait (1);
		game.Warned ();
		Assert.Equal (100, Play.Balance ("diamond"));
	}

	[Fact]
	public void ARushInTheLastMinutesCostsTheOneDiamondShown ()
	{
		using var game = InBlacksmith (account => Forging (account, 0, 0, 120));
		// Two minutes left still costs one diamond, not zero.
		Assert.Contains ("label diamondsLabel: 1", game.Screen ());
		game.Tap ("btnFinishNow");
		game.Tap ("ShowPaymentConfirmation(Clone)/posBtn");
		game.Wait (3);

		Assert.Equal (99, Play.Balance ("diamond"));
		// A type-0 pack has three cards, so collectCard2 is its last.
		Assert.True (game.Shown ("collectCard2"));
	}

	[Fact]
	public void WhenTheCountdownEndsThePackIsCollectedItsCardsRevealedOneByOneAndTheForgeCountsDownAgain ()
	{
		// Thirty seconds left; the wait of 40 carries the job past its end.
		using var game = InBlacksmith (account => Forging (account, 0, 0, 30));
		// The card upgrade tutorial that a first collect may start has been seen.
		LocalSaveData.TutorialData.CanShowTutorialCardUpgrade = false;
		Assert.True (game.Shown ("btnFinishNow"));
		game.Wait (40);
		// smithAlert1 signals that forge 1's pack is ready, replacing the rush button.
		Assert.True (game.Shown ("smithAlert1"));
		game.Tap ("btnCollect");
		game.Wait (3);

		// Only three cards, 0 to 2, in this pack.
		Assert.False (game.Shown ("collectCard3"));
		for (int i = 0; i < 3; i++) {
			// The close button stays hidden until all three cards are revealed.
			Assert.False (game.Shown ("closeCollectButton"));
			game.Tap ("collectCard" + i);
			Assert.False (Commands.Find ("collectCard" + i).GetComponent<UISprite> ().enabled);
			// A revealed card takes no second tap and is no button on the screen.
			Assert.False (Commands.Tap ("collectCard" + i));
			Assert.DoesNotMatch ("buttons:.*collectCard" + i, game.Screen ());
		}
		// Gives the close button time to appear after the last reveal.
		game.Wait (1);
		game.Tap ("closeCollectButton");
		Assert.False (game.Shown ("collectPanel"));
		Assert.True (game.Shown ("btnForge"));

		// The three cards are in the account (28 copies before) and marked new for DeckScreen.
		var cards = Play.Account () ["data"] ["deck"] ["allCards"].AsArray ();
		Assert.Equal (28 + 3, cards.Sum (c => (int) c ["amount"]));
		Assert.Equal (3, LocalSaveData.LocalData.NewCardsID.Count);
		Assert.All (LocalSaveData.LocalData.NewCardsID, id => Assert.Contains (cards, c => (int) c ["cardID"] == id));

		// The forge counts down again for the next booster.
		game.Tap ("btnForge");
		// booster0 takes 4 hours; after the 2 seconds waited it shows 03:59:5x.
		game.Tap ("booster0");
		game.Tap ("forgeButton");
		game.Tap ("ShowPaymentConfirmation(Clone)/posBtn");
		game.Wait (2);
		Assert.Matches ("label timeLabel: 03:59:5\\d", game.Screen ());
	}

	[Fact]
	public void ACollectThatFailsWarnsAndKeepsThePack ()
	{
		// Finished a minute ago, so the collect button is there from the start.
		using var game = InBlacksmith (account => Forging (account, 0, 2, -60));
		Commands.Network (false);
		game.Tap ("btnCollect");
		game.Wait (1);
		game.Warned ();
		// The button stays so the pack can be collected once the network is back.
		Assert.True (game.Shown ("btnCollect"));
	}

	[Fact]
	public void TheUpgradeListShowsCardsWithMoreThanFourCopiesAndAnUpgradeRedrawsIt ()
	{
		// Fireball at level 8, which costs diamonds, with its 10 copies to spare.
		using var game = InBlacksmith (account => {
			// Fireball at level 8 with 14 copies, 10 above the 4 that keep a card off the list.
			// Healing keeps its starter 6.
			account ["data"] ["deck"] ["levels"] [0] ["level"] = 8;
			account ["data"] ["deck"] ["allCards"] [0] ["amount"] = 14;
		});
		game.Tap ("btnUpgrade");
		game.Wait (0.5f);
		var screen = game.Screen ();
		Assert.Contains ("label cardNameLabel: Healing", screen);
		Assert.Contains ("label cardNameLabel: Fireball", screen);
		// Counting the rows proves the list holds just these two cards and no others.
		Assert.Equal (2, screen.Split ('\n').Count (line => line.StartsWith ("label cardNameLabel")));
		Assert.Contains ("label cardsAmountLabel: 2/2", screen);
		// 50 is Healing's upgrade price in gold, which takes the balance from 1000 to 950 below.
		Assert.Contains ("label costLabel: 50", screen);

		// The upgradable rows come first, the last one listed on top.
		game.Tap ("upgradeTag");
		game.Tap ("ShowPaymentConfirmation(Clone)/posBtn");
		game.Wait (0.5f);

		Assert.Equal (950, Play.Balance ("gold"));
		// The upgrade uses 2 of Healing's 6 copies, leaving 4, which drops it from the list.
		Assert.Equal (4, Copies (2));
		Assert.Equal (1, (int) Play.Account () ["data"] ["deck"] ["levels"].AsArray ().Single (c => (int) c ["cardID"] == 2) ["level"]);
		screen = game.Screen ();
		Assert.DoesNotContain ("label cardNameLabel: Healing", screen);
		Assert.Contains ("label cardNameLabel: Fireball", screen);
		// Fireball's level-8 upgrade costs 45 diamonds, taking the balance from 100 to 55.
		Assert.Contains ("label costLabel: 45", screen);
		game.Tap ("upgradeTag");
		Assert.Contains ("label diamondCostText: 45", game.Screen ());
		game.Tap ("ShowPaymentConfirmation(Clone)/posBtn");
		game.Wait (0.5f);
		Assert.Equal ((950, 55), (Play.Balance ("gold"), Play.Balance ("diamond")));
	}

	[Fact]
	public void BackClosesTheOpenPanelFirstThenGoesToMainScreenThroughTheLoadingScene ()
	{
		using var game = InBlacksmith ();
		var loaded = new List<string> ();
		// Subscribes only after the blacksmith is open, so only the loads caused by back are
		// recorded.
		SceneManager.sceneLoaded += (scene, mode) => loaded.Add (scene.name);

		// The upgrade list turns the heading's back button off; the back key closes it.
		game.Tap ("btnUpgrade");
		// Tap returns false when the button can't be tapped, which here means it has been turned
		// off.
		Assert.False (Commands.Tap ("btnBack"));
		Commands.Key ("escape", 0);
		Assert.False (game.Shown ("panelUpgrade"));

		game.Tap ("btnForge");
		game.Tap ("booster3");
		// Back closes only the booster details popup and leaves the booster panel open.
		game.Tap ("btnBack");
		Assert.False (game.Shown ("popupBoosterDetails"));
		Assert.True (game.Shown ("panelCardBooster"));
		game.Tap ("btnBack");
		Assert.False (game.Shown ("panelCardBooster"));
		// Closing the panels never leaves the blacksmith scene.
		Assert.Equal (SceneLoader.sceneBlacksmith, SceneManager.GetActiveScene ().name);

		game.Tap ("btnBack");
		// Six seconds lets the loading scene hand over to the main screen.
		game.Wait (6);
		Assert.Equal (new[] { SceneLoader.sceneLoading, SceneLoader.sceneMainScreen }, loaded);
	}
}
