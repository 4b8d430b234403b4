/*
 * Each test boots a returning player with Play.Returning, either directly or through Named, which
 * also sets a display name and waits one second. It drives MainScreen with taps, typing and waits,
 * then checks the text dump from Screen, Shown lookups, the stored account, PlayerPrefs or
 * Host.QuitRequested. Every game is disposed by `using`, which deletes its own temporary data
 * folder.
 */
using UnityEngine;
using Xunit;

// The MainScreen scene's own jobs, played by a returning player.
public class MainScreenTests
{
	// A returning player named `name`, a second after MainScreen is loaded.
	static Play Named (string name = "Arthur")
	{
		// The change edits the stored account before the second boot, so MainScreen loads with the
		// name already saved; the caller owns the returned game and must dispose it.
		var game = Play.Returning (account => account ["displayName"] = name);
		game.Wait (1);
		return game;
	}

	[Fact]
	public void TheTitleSaysConnectingThenTapToStart ()
	{
		using var game = Play.Returning ();
		// Right after Returning the title still reads Connecting; a tenth of a second is enough
		// for it to switch.
		Assert.Contains ("label introTextLabel: Connecting...", game.Screen ());
		game.Wait (0.1f);
		Assert.Contains ("label introTextLabel: Tap to start", game.Screen ());
	}

	[Fact]
	public void TapToStartScrollsDownToTheTownAndShowsTheBalance ()
	{
		using var game = Named ();
		// Before Start the gold label still reads 0; the account's 1000 only shows once the title
		// is passed.
		Assert.Contains ("label gold: 0", game.Screen ());
		game.Start ();
		var screen = game.Screen ();
		Assert.DoesNotContain ("TapToStart", screen);
		Assert.DoesNotContain ("loginPanel", screen);
		Assert.Contains ("label gold: 1000", screen);
		Assert.Contains ("label diamond: 100", screen);
	}

	[Fact]
	public void ANewNicknameIsSavedAndAnEmptyOneAsksForAName ()
	{
		// No change is made, so the account has no display name and tapping login without typing
		// asks for one.
		using var game = Play.Returning ();
		game.Wait (1);
		game.Tap ("TapToStart");
		game.Tap ("btnGuest");
		game.Tap ("btnLogin");
		Assert.Contains ("label bodyText: Please choose a name", game.Screen ());
		// posBtn closes the prompt so the name input can be typed into.
		game.Tap ("posBtn");

		game.Type ("nameInput", "Lancelot");
		game.Wait (1);
		Assert.False (game.Shown ("loginPanel"));
		Assert.Contains ("label gold: 1000", game.Screen ());
		// The nickname is read back from the stored account file, not only from the screen.
		Assert.Equal ("Lancelot", (string)Play.Account () ["displayName"]);
	}

	[Fact]
	public void AFailedGooglePlaySignInKeepsTheLoginButtonAndIsRemembered ()
	{
		using var game = Named ();
		game.Tap ("btnServicesLogin");
		// Google Play sign-in fails in this host, and the refusal is stored in PlayerPrefs as 1.
		Assert.Equal (1, PlayerPrefs.GetInt ("GPRefused"));
		Assert.Contains ("btnServicesLogin", game.Screen ());
		Assert.DoesNotContain ("btnLeaderboard", game.Screen ());
	}

	[Fact]
	public void TheExitButtonAsksToLeaveAndYesQuits ()
	{
		using var game = Named ();
		game.Start ();
		game.Tap ("Buildings/Exit");
		Assert.Contains ("label bodyText: Leave the game?", game.Screen ());
		game.Tap ("posBtn");
		Assert.True (Host.QuitRequested);
	}

	[Fact]
	public void BackClosesCreditsThenSettingsThenAsksToQuit ()
	{
		using var game = Named ();
		game.Tap ("btnConfig");
		game.Tap ("btnCredits");
		Assert.True (game.Shown ("configPopup/creditsPopup"));
		game.Tap ("Heading/btnBack");
		Assert.False (game.Shown ("configPopup/creditsPopup"));
		Assert.True (game.Shown ("configPopup"));
		game.Tap ("Heading/btnBack");
		Assert.False (game.Shown ("configPopup"));
		// After two backs nothing is open, yet no quit has been requested.
		Assert.False (Host.QuitRequested);
		game.Tap ("Heading/btnBack");
		Assert.Contains ("label bodyText: Leave the game?", game.Screen ());
		// negBtn answers no, so the game keeps running.
		game.Tap ("negBtn");
		Assert.False (Host.QuitRequested);
	}

	[Fact]
	public void AlertsShowWhatIsReadyInTheAccount ()
	{
		// A fresh account already shows the caravan and blacksmith alerts but no quests alert.
		using (var fresh = Named ()) {
			Assert.True (fresh.Shown ("Buildings/Caravan/alertIcon"));
			Assert.True (fresh.Shown ("Buildings/Blacksmith/alertIcon"));
			Assert.False (fresh.Shown ("QuestsAlert/questsAlertIcon"));
		}

		// A busy forge, and two missions done but not yet claimed.
		using var game = Play.Returning (account => {
			account ["data"] ["blacksmith"] ["forges"] [0] ["boosterType"] = 0;
			account ["data"] ["general"] ["missions"] [0] ["progress"] = 1;
			account ["data"] ["general"] ["missions"] [1] ["progress"] = 1;
			account ["data"] ["general"] ["missions"] [1] ["hasEarned"] = true;
			account ["data"] ["general"] ["missions"] [2] ["progress"] = 1;
		});
		game.Wait (1);
		Assert.False (game.Shown ("Buildings/Blacksmith/alertIcon"));
		// Missions 0 and 2 are done and unclaimed, while mission 1 has already been earned, so the
		// count is 2.
		Assert.Contains ("label questsLabel: 2", game.Screen ());
	}

	[Fact]
	public void ATooltipShowsItsLocalizedText ()
	{
		using var game = Named ();
		game.Tap ("QuestsAlert/questsTooltip");
		// The tooltip is checked on the Modals singleton as well as in the screen dump.
		Assert.True (Modals.Instance.PopupTooltip.gameObject.activeInHierarchy);
		Assert.Equal ("Daily missions reset in", Modals.Instance.PopupTooltip.DescriptionText);
		Assert.Contains ("label descriptionLabel: Daily missions reset in", game.Screen ());
	}
}
