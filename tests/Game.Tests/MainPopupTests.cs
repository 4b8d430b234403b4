/*
 * Plays MainScreen as a returning player: most tests start a game, close the day's news and open
 * one popup, then check its labels against the local data and the account JSON the backend keeps.
 * The recovery test builds a second account on the same data directory and switches back to the
 * first by its id. The debug tests restart a finished first game through DevStarted with a
 * different API key so the test panel shows. The quest tests share InTheQuests, which marks two
 * daily missions done before the start.
 */
using System;
using System.IO;
using System.Text.Json.Nodes;
using GameSparks.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// MainScreen's popups and settings, played by a returning player.
public class MainPopupTests
{
	[Fact]
	public void NewsShowsOnTheFirstStartOfTheDayOnly ()
	{
		using var game = Play.Returning (seconds: 6);
		game.Start ("Neo");
		// The first start of the day opens the news popup.
		Assert.Contains ("label _labelBody: New heroes in the caravan!", game.Screen ());
		Assert.Contains ("label _labelVersion: v1.0", game.Screen ());
		game.Tap ("PopupNews(Clone)/btnClose");
		Assert.DoesNotContain ("_labelBody", game.Screen ());

		// A second Play on the same data directory the same day starts with no news.
		using var again = new Play (game.DataDir);
		again.Wait (6);
		again.Start ();
		Assert.DoesNotContain ("_labelBody", again.Screen ());
	}

	[Fact]
	public void ProfileShowsThePlayersNameLevelAndCards ()
	{
		using var game = Play.Returning (seconds: 6);
		game.Start ("Neo");
		game.Tap ("PopupNews(Clone)/btnClose");
		game.Tap ("btnProfile");
		var screen = game.Screen ();
		Assert.Contains ("label playerNameLabel: Neo", screen);
		Assert.Contains ("label levelLabel: " + LocalGameData.CurrencyData.PlayerLevel, screen);
		// The cards-found count starts with the length of the total cards list; the rest of the
		// label is not checked.
		Assert.Contains ($"label cardsFoundLabel: {LocalGameData.DeckData.TotalCardsList.Length}/", screen);
		Assert.Contains ("label favoriteCardLabel: -", screen);
		game.Tap ("PopupProfile(Clone)/btnClose");
		Assert.DoesNotContain ("playerNameLabel", game.Screen ());
	}

	[Fact]
	public void SettingsSwitchSoundMusicBatteryShadowsLanguageAndShowAndCopyTheRecoverId ()
	{
		using var game = Play.Returning (seconds: 6);
		game.Start ("Neo");
		game.Tap ("PopupNews(Clone)/btnClose");
		game.Tap ("btnConfig");
		game.Tap ("btnShowRecoverId");
		// The first tap shows the id and the second copies it, which is seen in the printed
		// output.
		Assert.Contains ($"label recoverIdLabel: {LocalBackend.CurrentUserId} - {Localization.Get ("TapToCopy")}", game.Screen ());
		var printed = Play.Printed (() => game.Tap ("btnShowRecoverId"));
		Assert.Contains ("AndroidNative.CopyToClipboard: " + LocalBackend.CurrentUserId + Environment.NewLine, printed);
		bool battery = LocalSaveData.LocalData.CanSaveBattery, shadows = LocalSaveData.LocalData.CanShowShadows;
		string language = Localization.language;

		game.Tap ("btnSound");
		game.Tap ("btnMusic");
		game.Tap ("btnBattery");
		game.Tap ("btnShadow");
		game.Tap ("btnLanguage");
		Assert.False (SoundManager.Instance.IsSFXActive);
		Assert.False (SoundManager.Instance.IsMusicActive);
		Assert.NotEqual (battery, LocalSaveData.LocalData.CanSaveBattery);
		// Battery saving sets the frame rate to 30, otherwise 60.
		Assert.Equal (LocalSaveData.LocalData.CanSaveBattery ? 30 : 60, Application.targetFrameRate);
		Assert.NotEqual (shadows, LocalSaveData.LocalData.CanShowShadows);
		// Language moves to the next known language and wraps, so the last in the list goes back
		// to index 0.
		int next = (Array.IndexOf (Localization.knownLanguages, language) + 1) % Localization.knownLanguages.Length;
		Assert.Equal (Localization.knownLanguages [next], Localization.language);
		Assert.Equal (Localization.language, LocalSaveData.LocalData.ChosenLanguage);

		game.Tap ("btnCredits");
		Assert.True (game.Shown ("creditsPopup"));
	}

	[Fact]
	public void ChangingTheNameSavesItOnTheBackend ()
	{
		using var game = Play.Returning (seconds: 6);
		game.Start ("Neo");
		game.Tap ("PopupNews(Clone)/btnClose");
		game.Tap ("btnConfig");
		game.Tap ("btnChangeName");
		Assert.Contains ("label label: Neo", game.Screen ());
		game.Type ("changeNameInput", "Trinity");
		game.Wait (0.5f);
		// The new name is set locally and as the account's display name, and the popup closes.
		Assert.Equal ("Trinity", LocalGameData.PersonalData.PlayerName);
		Assert.Equal ("Trinity", (string) Play.Account () ["displayName"]);
		Assert.False (game.Shown ("changeNamePopup"));
	}

	[Fact]
	public void RecoveringAnAccountByIdSwitchesToItAndAnUnknownIdIsNotFound ()
	{
		// The account to recover was made on another phone; this phone then starts a new account.
		var old = new Play ();
		old.Wait (6);
		string oldId = LocalBackend.CurrentUserId;
		// The old account is marked past its first play and bound to another device id.
		Play.EditAccount (a => {
			a ["data"] ["general"] ["firstPlay"] = false;
			a ["deviceId"] = "other-phone";
		}, oldId);
		// devices.json, next to the account file, maps other-phone to the old id; after recovery
		// the local device id reads other-phone.
		File.WriteAllText (Path.Combine (Path.GetDirectoryName (LocalBackend.AccountFile (oldId)), "devices.json"),
			new JsonObject { ["other-phone"] = oldId }.ToJsonString ());
		// Clearing the saved device id makes the next start sign in as a different account, as the
		// NotEqual check confirms.
		LocalSaveData.LocalData.DeviceId = "";
		using var game = Play.Returning (dataDir: old.DataDir, seconds: 6);
		Assert.NotEqual (oldId, LocalBackend.CurrentUserId);
		game.Start ("Neo");
		game.Tap ("PopupNews(Clone)/btnClose");
		game.Tap ("btnConfig");
		game.Tap ("btnRecoverAccount");

		// An unknown id gets the not-found warning, which is closed before the next try.
		game.Type ("recoverIdInput", "nobody");
		game.Tap ("ShowQuestionPopup(Clone)/posBtn");
		game.Wait (0.5f);
		Assert.Contains ("label bodyText: " + LocalizationManager.GetKeys (LangKeys.RecoverIdNotFound), game.Screen ());
		game.Tap ("ShowWarningPopup(Clone)/posBtn");

		game.Type ("recoverIdInput", oldId);
		game.Tap ("ShowQuestionPopup(Clone)/posBtn");
		game.Wait (6);
		// The real id switches the game to the old account, takes its device id and, with no name
		// ever set there, an empty player name.
		Assert.Equal (oldId, LocalBackend.CurrentUserId);
		Assert.Equal ("other-phone", LocalSaveData.LocalData.DeviceId);
		Assert.True (string.IsNullOrEmpty (LocalGameData.PersonalData.PlayerName));
		Assert.Equal (SceneLoader.sceneMainScreen, SceneManager.GetActiveScene ().name);
	}

	[Fact]
	public void TheDebugPanelAddsCurrencyOffTheProdKeyOnly ()
	{
		var prod = new Play ();
		prod.Wait (6);
		// With the prod key, the test options button is hidden.
		Assert.False (prod.Shown ("btnTestOptions"));
		using var game = DevStarted (prod);
		Assert.Contains ("label debugLabel: BATL DEV", game.Screen ());
		int gold = LocalGameData.CurrencyData.Gold;
		game.Tap ("btnTestOptions");
		game.Tap ("btnAddGold");
		game.Wait (0.5f);
		Assert.Contains ("label bodyText: Added 5000 Gold", game.Screen ());
		Assert.Equal (gold + 5000, Play.Balance ("gold"));
		Assert.Contains ("label gold: " + (gold + 5000), game.Screen ());
	}

	[Fact]
	public void APlayerExpRiseShowsTheLevelUpFeedback ()
	{
		var first = new Play ();
		first.Wait (6);
		using var game = DevStarted (first);
		int level = LocalGameData.CurrencyData.PlayerLevel;
		// Experience the backend recorded reaches the next level; the next balance it sends brings it.
		Play.EditAccount (a => a ["balance"] ["playerExp"] = level * 5);
		game.Tap ("btnTestOptions");
		game.Tap ("btnAddGold");
		game.Wait (0.5f);
		Assert.Equal ((level + 1).ToString (), game.Text ("LevelUpFeedback(Clone)/levelLabel"));
		Assert.Equal ($"+{level * 5}%", game.Text ("LevelUpFeedback(Clone)/goldLabel"));
		game.Tap ("LevelUpFeedback(Clone)/btnClose");
		Assert.False (game.Shown ("LevelUpFeedback(Clone)"));
	}

	[Fact]
	public void CollectingAnEventRewardFliesTheGoldToTheHeading ()
	{
		using var game = Play.Returning (a => a ["data"] ["specialEvent"] ["score"] = 150, seconds: 6);
		game.Start ("Neo");
		game.Tap ("PopupNews(Clone)/btnClose");
		int gold = Play.Balance ("gold");
		game.Tap ("Buildings/Events");
		// A score of 150 against the first reward's 100.
		Assert.Contains ("label progressLabel: 150/100", game.Screen ());

		game.Tap ("PopupEvent(Clone)/rewardItem");
		game.Wait (0.5f);
		Assert.Contains ("label currencyLabel0: +100", game.Screen ());
		// Collecting pays 100 gold and leaves 150 - 100 = 50 against the next reward's 200.
		Assert.Contains ("label progressLabel: 50/200", game.Screen ());
		game.Wait (3);
		Assert.False (game.Shown ("CurrenciesFeedback(Clone)"));
		Assert.Equal (gold + 100, Play.Balance ("gold"));
		Assert.Contains ("label gold: " + (gold + 100), game.Screen ());
	}

	// A returning player with the first two daily missions done (50 gold and 10 hero experience, then 5 diamonds),
	// in the caravan's quests.
	static Play InTheQuests ()
	{
		var game = Play.Returning (account => {
			// Missions 0 and 1 each get progress 1, which completes them.
			account ["data"] ["general"] ["missions"] [0] ["progress"] = 1;
			account ["data"] ["general"] ["missions"] [1] ["progress"] = 1;
		}, seconds: 6);
		game.Start ("Neo");
		game.Tap ("PopupNews(Clone)/btnClose");
		game.Tap ("Buildings/Caravan");
		game.Wait (1);
		game.Tap ("btnQuests");
		game.Wait (1);
		return game;
	}

	[Fact]
	public void QuestRewardsFlyingAtOnceAllLandAndLeaveTheHeadingAndTheQuestsInPlace ()
	{
		using var game = InTheQuests ();
		// The diamonds are still flying to the heading when the gold and the hero experience set off.
		game.Tap ("gridDaily/QuestItem(Clone)#2");
		game.Wait (1);
		game.Tap ("gridDaily/QuestItem(Clone)");
		game.Wait (5);
		Assert.False (game.Shown ("CurrenciesFeedback(Clone)"));
		// 1000 + 50 gold and 100 + 5 diamonds, with the heading's two labels on adjacent lines.
		Assert.Contains ("label gold: 1050\nlabel diamond: 105", game.Screen ());
		Assert.Contains ("label heroExpLabel: 60", game.Screen ());
	}

	[Fact]
	public void AQuestThatFailsToCollectSaysSoAndCanBeCollectedAgain ()
	{
		using var game = InTheQuests ();
		// Offline, the collect fails with a warning; back online, the same quest can be collected.
		Commands.Network (false);
		game.Tap ("gridDaily/QuestItem(Clone)");
		game.Wait (0.5f);
		game.Warned ();
		game.Tap ("ShowWarningPopup(Clone)/posBtn");

		Commands.Network (true);
		game.Tap ("gridDaily/QuestItem(Clone)");
		game.Wait (4);
		// The collect after reconnecting lands its 50 gold: 1000 + 50.
		Assert.Equal (1050, Play.Balance ("gold"));
	}

	// A returning player on a test build (the debug panel shows off the prod key), started and past the news.
	static Play DevStarted (Play first)
	{
		var game = first.ComeBack ();
		// Set after ComeBack and before the wait, so the started game uses this key instead of the
		// prod one.
		GameSparksSettings.ApiKey = "YOUR_DEV_API_KEY";
		game.Wait (6);
		game.Start ("Neo");
		game.Tap ("PopupNews(Clone)/btnClose");
		return game;
	}
}
