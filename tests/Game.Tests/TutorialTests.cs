// The tutorial: a new player's first play led by the King through the town, the Tavern, the Caravan, the Blacksmith,
// the arena and the nickname, and the hero and card upgrade tutorials that come once later.
using System;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Each test drives one or two Play sessions and checks the scene, the visible buttons, the saved
/// account JSON and the controller's CurrentTutorialPart, which these tests step from 0 up to 6
/// across the first play.
/// </summary>
public class TutorialTests
{
	/// <summary>
	/// The expression is evaluated on every access, so after a new Play starts it reads whatever
	/// controller the manager holds at that moment.
	/// </summary>
	static TutorialController Controller => TutorialManager.Instance.controller;

	/// <summary>
	/// True while the controller's hand panel object is active. Tests read it to see whether the
	/// tutorial still marks a target.
	/// </summary>
	static bool Pointing => Controller.HandPanel.activeSelf;

	// The King's popup, read and confirmed.
	static void King (Play game, string text)
	{
		// Contains matches a substring, so callers may pass just the popup's opening words. For
		// example, "Welcome" matches "label bodyText: Welcome to my kingdom!…".
		Assert.Contains ("label bodyText: " + text, game.Screen ());
		// Confirming the popup is what lets the next step or popup appear, so every King call both
		// reads and dismisses.
		game.Tap ("ShowTutorialPopup(Clone)/posBtn");
	}

	/// <summary>
	/// A new player's first play that stopped at `part` and starts again: on MainScreen, the King tells of the part.
	/// </summary>
	static Play AtPart (int part, string text)
	{
		// The first session only has to create a data directory. It runs for 6 seconds so the save
		// exists before the part is overwritten.
		var first = new Play ();
		first.Wait (6);
		// This is set before the second Play is built on the same DataDir, so the restart resumes
		// at this part.
		LocalSaveData.TutorialData.TutorialPart = part;
		var game = new Play (first.DataDir);
		game.Wait (10);
		// Every resumed part, including 3 and 5, restarts on MainScreen, where the King repeats
		// the part's popup.
		Assert.Equal (SceneLoader.sceneMainScreen, SceneManager.GetActiveScene ().name);
		King (game, text);
		return game;
	}

	[Fact]
	public void AFirstBootRollsTheTownInAndPointsAtTheTavernAlone ()
	{
		using var game = new Play ();
		game.Wait (6);
		Assert.Equal (SceneLoader.sceneMainScreen, SceneManager.GetActiveScene ().name);
		// After 6 seconds the tutorial is initialised and a room exists, but neither the intro
		// label nor a King popup is up yet.
		Assert.True (Modals.Instance.HasInitTutorial);
		Assert.NotNull (PhotonNetwork.room);
		Assert.False (game.Shown ("introTextLabel"));
		Assert.DoesNotContain ("bodyText", game.Screen ());

		// The popup appears 4 seconds later, 10 in all, the same wait AtPart uses after a restart.
		game.Wait (4);
		King (game, "Welcome to my kingdom! Your heroes wait in the Tavern: tap it.");
		Assert.False (game.Shown ("TapToStart"));
		// The town exposes only the Tavern, so no other building can be entered at part 0.
		Assert.Equal ("buttons: Tavern", game.Buttons ());
		Assert.True (Pointing);
		Assert.Equal (0, Controller.CurrentTutorialPart);
	}

	[Fact]
	public void InTheTavernTwoHeroesSwapThenBackLeadsToTheCaravan ()
	{
		using var game = AtPart (0, "Welcome");
		game.Tap ("Tavern");
		game.Wait (0.5f);
		King (game, "Drag a hero onto another one to swap their places.");
		// The back button stays hidden until the swap is done, so the Tavern cannot be left early.
		Assert.DoesNotContain ("btnBack", game.Buttons ());

		game.Drag ("Surface0", "Surface1");
		King (game, "Well done! Now back to the town.");
		Assert.Equal (1, Controller.CurrentTutorialPart);
		game.Tap ("btnBack");
		game.Wait (6);
		// The saved order [1, 0, 2, 3, 4, 5] shows that only the first two slots, the ones
		// dragged, traded places.
		Assert.Equal (new[] { 1, 0, 2, 3, 4, 5 }, Play.Account () ["data"] ["heroes"] ["selectedIndexes"].AsArray ().Select (i => (int) i));
		King (game, "A caravan has come with heroes for hire. Tap it!");
		Assert.Equal ("buttons: Caravan", game.Buttons ());
	}

	[Fact]
	public void TheCaravanHiresAHeroThatStaysLocalAndItsPanelIsOnlyLeftByHiring ()
	{
		using var game = AtPart (1, "A caravan has come");
		game.Tap ("Caravan");
		game.Wait (0.5f);
		King (game, "Tap a hero and hire it: this one is on me.");
		game.Tap ("slot0");
		// Commands.Tap returns false here, so the close button cannot be used while the hire is
		// pending.
		Assert.False (Commands.Tap ("btnClose"));
		game.Tap ("btnHire");
		game.Tap ("ShowPaymentConfirmation(Clone)/posBtn");
		Assert.False (Pointing);
		game.Wait (1);

		King (game, "Well done! Now back to the town.");
		Assert.Equal (2, Controller.CurrentTutorialPart);
		// The roster holds 6 heroes after the hire, and the gold reads 1000, the same figure the
		// returning player sees at the end.
		Assert.Equal (6, Play.Account () ["data"] ["heroes"] ["allHeroes"].AsArray ().Count);
		Assert.Equal (1000, Play.Balance ("gold"));
		game.Tap ("btnBack");
		game.Wait (6);
		King (game, "The blacksmith forges new cards. Tap the forge!");
	}

	[Fact]
	public void TheBlacksmithForgesTheFreeBoosterAtOnceAndItsCardsAreCollectedLocally ()
	{
		using var game = AtPart (2, "The blacksmith");
		game.Tap ("Blacksmith");
		game.Wait (0.5f);
		King (game, "Forge the free booster.");
		game.Tap ("btnForge");
		game.Tap ("booster0");
		game.Tap ("forgeButton");
		game.Tap ("ShowPaymentConfirmation(Clone)/posBtn");
		game.Wait (0.5f);
		King (game, "Forging takes hours. This time I hurried the smith: collect your cards!");

		game.Tap ("btnCollect");
		game.Wait (3);
		// The three collect slots show cards 5, 4 and 3 in that order, so the free booster's
		// contents are fixed.
		Assert.Equal (new[] { 5, 4, 3 }, Enumerable.Range (0, 3).Select (i => Commands.Find ("collectCard" + i).GetComponentInChildren<ActionCardVisual> ().Card.CardID));
		for (int i = 0; i < 3; i++) {
			game.Tap ("collectCard" + i);
		}
		game.Wait (1);
		game.Tap ("closeCollectButton");
		King (game, "Well done! Now back to the town.");
		Assert.Equal (3, Controller.CurrentTutorialPart);
		// Card amounts across the whole deck add up to 28 once the booster's cards are collected.
		Assert.Equal (28, Play.Account () ["data"] ["deck"] ["allCards"].AsArray ().Sum (c => (int) c ["amount"]));
		Assert.Equal ("-1", Play.Account () ["data"] ["blacksmith"] ["forges"] [0] ["boosterType"].ToString ());
	}

	[Fact]
	public void TheArenasBuildingLoadsTheTutorialBattleAndItsEndReturnsToTheTown ()
	{
		using var game = AtPart (3, "Your army is ready. To the arena!");
		// The short wait lets the town refresh its buttons after the popup, leaving only the
		// arena's building.
		game.Wait (0.1f);
		Assert.Equal ("buttons: Gameplay", game.Buttons ());
		game.Tap ("Gameplay");
		game.Wait (6);
		Assert.Equal (SceneLoader.sceneGameplay, SceneManager.GetActiveScene ().name);
		// Entering the battle moves the part from 3 to 4 before the battle ends.
		Assert.Equal (4, Controller.CurrentTutorialPart);
		Assert.NotNull (PhotonNetwork.room);

		// A start in the middle of the battle goes back to it: the tutorial's AI is seated and the tutorial's cards dealt.
		using var again = new Play (game.DataDir);
		again.Wait (9);
		Assert.Equal (SceneLoader.sceneGameplay, SceneManager.GetActiveScene ().name);
		Assert.Contains ("IA_Player_Tutorial", UnityEngine.Object.FindObjectOfType<IAController> ().name);
		// Only cards whose parent is named cardSlot… count as dealt. Comparing as sets ignores
		// order and duplicates, and allows extra cards in hand.
		var hand = UnityEngine.Object.FindObjectsOfType<CardModel> ().Where (card => card.transform.parent.name.StartsWith ("cardSlot")).Select (card => card.CardID);
		Assert.Subset (Controller.tutorialArena.initialCards.ToHashSet (), hand.ToHashSet ());

		// The clock ends the battle; closing its result leads to the town and the nickname.
		again.Tap (BattleTests.Result (again) + "/btnClose");
		again.Wait (7);
		// Returning to the town after the result moves the part to 5.
		Assert.Equal (5, Controller.CurrentTutorialPart);
		King (again, "What a battle! Now tell me your name.");
	}

	[Fact]
	public void TheNicknameEndsTheFirstPlayAndTheNextStartIsAReturningPlayers ()
	{
		using var game = AtPart (5, "What a battle!");
		// The arena's building, on beside the login panel, leaves the part to the name.
		game.Tap ("Gameplay");
		game.Wait (1);
		// Entering the arena here does not advance the part. Only the nickname does.
		Assert.Equal (5, Controller.CurrentTutorialPart);
		game.Tap ("btnGuest");
		game.Type ("nameInput", "Neo");
		game.Wait (1);
		// The end of the first play is checked in both the server account and the local data, and
		// the tutorial is switched off.
		Assert.False ((bool) Play.Account () ["data"] ["general"] ["firstPlay"]);
		Assert.False (LocalGameData.GeneralData.FirstPlay);
		Assert.False (Modals.Instance.HasInitTutorial);
		Assert.Equal (6, Controller.CurrentTutorialPart);
		Assert.Contains ("btnBack", game.Buttons ());
		// The town's buttons are back, with the arena and the Tavern listed next to each other.
		Assert.Contains ("Gameplay, Tavern", game.Buttons ());

		using var again = new Play (game.DataDir);
		again.Wait (7);
		again.Start ();
		Assert.False (Modals.Instance.HasInitTutorial);
		// After the restart, a returning player still holds the 1000 gold left from the first
		// play.
		Assert.Contains ("label gold: 1000", again.Screen ());
	}

	[Fact]
	public void AQuestThatBringsEnoughHeroExperienceLeadsOnceToAHeroUpgradePaidWithGrantedGold ()
	{
		using var game = Play.Returning (account => {
			account ["displayName"] = "Neo";
			// Mission 0 starts with progress 1, so the daily quest tapped below completes at once.
			account ["data"] ["general"] ["missions"] [0] ["progress"] = 1;
		}, seconds: 6);
		// Past the first play.
		LocalSaveData.TutorialData.TutorialPart = 6;
		game.Start ();
		game.Tap ("PopupNews(Clone)/btnClose");
		game.Tap ("Caravan");
		game.Wait (0.5f);
		game.Tap ("btnQuests");
		game.Tap ("gridDaily/QuestItem(Clone)");
		game.Wait (4);
		King (game, "Your heroes have the experience to grow stronger. Go to the Tavern!");
		// The flag is cleared as soon as the popup shows, which keeps this tutorial from coming a
		// second time.
		Assert.False (LocalSaveData.TutorialData.CanShowTutorialHeroUpgrade);

		game.Tap ("Quests/btnClose");
		game.Tap ("btnBack");
		game.Wait (6);
		Assert.Equal ("buttons: Tavern", game.Buttons ());
		game.Tap ("Tavern");
		game.Wait (0.5f);
		King (game, "Open this hero's info and upgrade it. The gold is on me!");
		game.Tap ("Surface0/buttonInfo");
		game.Wait (0.1f);
		// A second tap on the info button leaves the tutorial at the upgrade.
		game.Tap ("Surface0/buttonInfo");
		Assert.True (Modals.Instance.HasInitTutorial);
		Assert.False (Commands.Tap ("HeroInfo/btnClose"));
		// Gold is read before the upgrade. The equality after it shows the tutorial's upgrade cost
		// nothing and asked for no payment confirmation.
		int gold = Play.Balance ("gold");
		game.Tap ("upgradeButton");
		game.Wait (1);

		Assert.Equal (1, (int) Play.Account () ["data"] ["heroes"] ["levels"] [0] ["level"]);
		Assert.Equal (gold, Play.Balance ("gold"));
		Assert.False (Modals.Instance.HasInitTutorial);
		Assert.False (game.Shown ("HeroInfo"));
		// The tutorial has ended, so the heading buttons are shown again.
		Assert.Contains ("btnBack, btnProfile, btnStore", game.Buttons ());

		// The Tavern as outside the tutorial: the next upgrade is paid, and the description closes.
		game.Tap ("Surface1/buttonInfo");
		game.Wait (0.1f);
		game.Tap ("upgradeButton");
		game.Tap ("ShowPaymentConfirmation(Clone)/posBtn");
		game.Wait (1);
		Assert.Equal (1, (int) Play.Account () ["data"] ["heroes"] ["levels"] [1] ["level"]);
		// Outside the tutorial the same first upgrade costs 100 gold and needs a confirmed
		// payment.
		Assert.Equal (gold - 100, Play.Balance ("gold"));
		game.Tap ("HeroInfo/btnClose");
		Assert.False (game.Shown ("HeroInfo"));
	}

	/// <summary>
	/// A returning player's collect in the Blacksmith that makes a card upgradable: the King leads to the upgrade.
	/// </summary>
	static Play CardUpgradeTutorial ()
	{
		var game = Play.Returning (account => {
			// Forge 1 ends its free booster in half a minute.
			account ["data"] ["blacksmith"] ["forges"] [0] ["boosterType"] = 0;
			// The purchase is dated 4 hours minus 30 seconds ago, that is 3 h 59 min 30 s, so the
			// booster is 30 seconds short of 4 hours.
			account ["data"] ["blacksmith"] ["forges"] [0] ["boosterPurchaseTime"] = DateTime.UtcNow.AddSeconds (30 - 4 * 3600).ToString ("o");
		}, seconds: 8);
		game.Start ("Neo");
		game.Tap ("Blacksmith");
		// Waiting 40 seconds covers the 30 left on the forge with a margin.
		game.Wait (40);
		game.Tap ("btnCollect");
		game.Wait (3);
		for (int i = 0; i < 3; i++) {
			game.Tap ("collectCard" + i);
		}
		game.Wait (1);
		game.Tap ("closeCollectButton");
		King (game, "You have enough copies to upgrade a card. Tap Upgrade!");
		// Cleared on showing, like the hero flag, so this tutorial comes only once.
		Assert.False (LocalSaveData.TutorialData.CanShowTutorialCardUpgrade);
		return game;
	}

	[Fact]
	public void ACollectThatMakesACardUpgradableLeadsOnceToACardUpgrade ()
	{
		using var game = CardUpgradeTutorial ();
		game.Tap ("btnUpgrade");
		game.Wait (0.5f);
		game.Tap ("upgradeTag");
		game.Tap ("ShowPaymentConfirmation(Clone)/posBtn");
		game.Wait (0.5f);
		// At least one card in the saved deck reaches level 1, which shows the upgrade was
		// applied.
		Assert.Contains (Play.Account () ["data"] ["deck"] ["levels"].AsArray (), c => (int) c ["level"] == 1);
		Assert.False (Modals.Instance.HasInitTutorial);
		Assert.False (Pointing);
		Assert.Contains ("btnBack, btnProfile, btnStore", game.Buttons ());
	}

	[Fact]
	public void TheCardUpgradeTutorialEndsWhenTheBlacksmithIsLeftAndTheHeadingWorksAgain ()
	{
		using var game = CardUpgradeTutorial ();
		game.Tap ("btnBack");
		game.Wait (6);
		Assert.False (Modals.Instance.HasInitTutorial);
		Assert.False (Pointing);
		// Leaving the Blacksmith drops the card tutorial, and the town's full heading returns,
		// starting with btnConfig.
		Assert.Contains ("btnConfig, btnProfile, btnBack, btnStore", game.Buttons ());
		game.Tap ("Blacksmith");
		game.Wait (1);
		// Entering the Blacksmith again shows its heading buttons with no tutorial restarting.
		Assert.Contains ("btnBack, btnProfile, btnStore", game.Buttons ());
	}
}
