using System;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

// The starter-pack offer on MainScreen after a battle, the rate prompt on the arena's rank badge, and the arena's
// rewards board when its rewards come again.
public class OfferAndRateTests
{
	// A returning player (past the first play, named, with the given battles and stars stored), on MainScreen.
	static Play Returning (int battles, int stars)
	{
		return Play.Returning (account => {
			account ["displayName"] = "Arthur";
			account ["ranking"] ["playerBattles"] = battles;
			account ["ranking"] ["stars"] = stars;
		}, seconds: 6);
	}

	// From the arena, a battle played to its own end (a side wiped out, or the clock's timeout) and its result closed.
	static void Battle (Play game)
	{
		game.Tap ("btnFight");
		BattleTests.Until (() => Object.FindObjectOfType<MatchFSM> ()?.state == FSMState.StartMatch, 30);
		game.Tap (BattleTests.Result (game) + "/btnClose");
		game.Wait (1);
		Assert.Equal (SceneLoader.sceneGameplay, SceneManager.GetActiveScene ().name);
	}

	// From MainScreen, a battle in the arena and the arena's back to MainScreen.
	static void BackFromABattle (Play game)
	{
		game.Tap ("Buildings/Gameplay");
		game.Wait (6);
		Battle (game);
		game.Tap ("btnBack");
		game.Wait (6);
		Assert.Equal (SceneLoader.sceneMainScreen, SceneManager.GetActiveScene ().name);
	}

	static bool Offered (Play game) => game.Shown ("PopupStarterPack(Clone)");

	[Fact]
	public void AfterABattleTheStarterPackIsOfferedAndBillingAnswersUnpaidSoNothingIsGranted ()
	{
		using var game = Returning (6, 0);
		Assert.False (Offered (game));
		BackFromABattle (game);

		Assert.Equal ("1000", game.Text ("PopupStarterPack(Clone)/goldLabel"));
		Assert.Equal ("100", game.Text ("PopupStarterPack(Clone)/diamondLabel"));
		Assert.Equal ("100", game.Text ("PopupStarterPack(Clone)/heroExpLabel"));
		Assert.Equal ("$ 2.99", game.Text ("PopupStarterPack(Clone)/priceLabel"));
		Assert.Equal ("Excalibur", game.Text ("PopupStarterPack(Clone)/cardLabel"));
		Assert.Equal ("King", game.Text ("PopupStarterPack(Clone)/heroLabel"));

		var before = Play.Account ();
		UM_PurchaseResult billed = null;
		UM_InAppPurchaseManager.Client.OnPurchaseFinished += result => billed = result;
		game.Tap ("PopupStarterPack(Clone)/btnBuy");
		game.Wait (1);

		Assert.Equal ("com.batlgame.starterpack1", billed.product.id);
		Assert.True (Offered (game));
		var after = Play.Account ();
		Assert.Equal (before ["balance"].ToJsonString (), after ["balance"].ToJsonString ());
		Assert.Equal (before ["data"] ["heroes"].ToJsonString (), after ["data"] ["heroes"].ToJsonString ());
		Assert.Equal (before ["data"] ["deck"].ToJsonString (), after ["data"] ["deck"].ToJsonString ());
		Assert.DoesNotContain (LocalGameData.HeroData.AllHeroes, hero => hero.HeroID == 18);
	}

	[Fact]
	public void TheOfferWaitsForSixBattlesAndComesOnlyInTheFirstWeekAtMostEveryEightHours ()
	{
		// Four battles stored, and a fifth at most from this one.
		using (var few = Returning (4, 0)) {
			BackFromABattle (few);
			Assert.False (Offered (few));
		}

		using var game = Returning (6, 0);
		LocalSaveData.LocalData.FirstAccessTime = DateTime.Now.AddDays (-8);
		BackFromABattle (game);
		Assert.False (Offered (game));

		LocalSaveData.LocalData.FirstAccessTime = DateTime.Now;
		LocalSaveData.LocalData.StarterPackLastShownTime = DateTime.Now.AddHours (-7);
		BackFromABattle (game);
		Assert.False (Offered (game));

		LocalSaveData.LocalData.StarterPackLastShownTime = DateTime.Now.AddHours (-9);
		BackFromABattle (game);
		Assert.True (Offered (game));
	}

	[Fact]
	public void AtRankThreeTheArenaAsksOnceForARatingAndYesOpensTheStore ()
	{
		using var game = Returning (6, 7);
		game.Tap ("Buildings/Gameplay");
		game.Wait (6);
		Assert.Equal (SceneLoader.sceneGameplay, SceneManager.GetActiveScene ().name);
		Assert.Equal ("3", game.Text ("Ranking/rankLabel"));
		Assert.Equal ("rei2", Commands.Find ("PopupRate(Clone)/kingSprite").GetComponent<UISprite> ().spriteName);

		var printed = Play.Printed (() => game.Tap ("PopupRate(Clone)/posBtn"));
		Assert.Contains ("Application.OpenURL: market://details?id=com.zaltelio.batlgame" + Environment.NewLine, printed);
		Assert.Null (Commands.Find ("PopupRate(Clone)"));

		// A battle's close brings the arena back: it is not asked twice.
		Battle (game);
		Assert.Null (Commands.Find ("PopupRate(Clone)"));
	}

	[Fact]
	public void BelowRankThreeTheBadgeShowsItsStarsAndNoRatingIsAsked ()
	{
		// 5 stars: rank 2 with 2 of its 3 stars.
		using var game = Returning (6, 5);
		game.Tap ("Buildings/Gameplay");
		game.Wait (6);
		Assert.Equal ("2", game.Text ("Ranking/rankLabel"));
		Assert.NotNull (Commands.Find ("Ranking/rank0"));
		Assert.Null (Commands.Find ("Ranking/rank1"));
		Assert.Null (Commands.Find ("Ranking/stars1"));
		var stars = Enumerable.Range (0, 3).Select (i => Commands.Find ("Ranking/stars0/star" + i).GetComponent<UISprite> ().spriteName);
		Assert.Equal (new[] { "star_full", "star_full", "star_empty" }, stars);
		Assert.Null (Commands.Find ("PopupRate(Clone)"));
		Assert.False (LocalSaveData.LocalData.HasShownRate);
	}

	[Fact]
	public void WhenTheBattleRewardsComeAgainTheArenaBoardShowsTheWonOnesAfresh ()
	{
		// Two rewards won since the last refresh, a day ago but for the last seconds, which pass for real (the
		// countdown reads the real clock).
		var end = DateTime.UtcNow.AddSeconds (3);
		using var game = Play.Returning (account => {
			account ["displayName"] = "Arthur";
			account ["data"] ["general"] ["rewardsWin"] = 2;
			account ["data"] ["general"] ["rewardsLastRefresh"] = end.AddDays (-1).ToString ("o");
		}, seconds: 6);
		game.Tap ("Buildings/Gameplay");
		game.Wait (6);
		Assert.Equal ("folha arrancada", Commands.Find ("reward1").GetComponent<UISprite> ().spriteName);
		Assert.False (game.Shown ("reward1Label"));

		Thread.Sleep (end - DateTime.UtcNow + TimeSpan.FromMilliseconds (100));
		game.Wait (15);
		Assert.Equal (0, (int) Play.Account () ["data"] ["general"] ["rewardsWin"]);
		Assert.NotEqual ("folha arrancada", Commands.Find ("reward0").GetComponent<UISprite> ().spriteName);
		Assert.Equal (Color.white, Commands.Find ("reward0Label").GetComponent<UILabel> ().color);
		Assert.NotEqual ("folha arrancada", Commands.Find ("reward1").GetComponent<UISprite> ().spriteName);
		Assert.Equal (Color.grey, Commands.Find ("reward1Label").GetComponent<UILabel> ().color);
	}
}
