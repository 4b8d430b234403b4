// The store popup's jobs for a returning player on MainScreen: packs and balance, gold bought with diamonds, billing,
// the card shop and the daily and video rewards.
using System;
using System.Linq;
using Xunit;

/// <summary>
/// Every test starts from ReturningPlayer in its own folder, and balances are checked both on the
/// store labels and in the stored account through Play.Balance.
/// </summary>
public class StoreTests
{
	/// <summary>
	/// A player who signed in before and finished the tutorial, past the title with a nickname (1000 gold, 100 diamonds).
	/// </summary>
	static Play ReturningPlayer ()
	{
		// Waiting until eight seconds after the boot lets the title become tappable; Start with a
		// nickname then taps btnGuest and types it, because this player has none yet.
		var game = Play.Returning (seconds: 8);
		game.Start ("Tester");
		game.Wait (1);
		return game;
	}

	[Fact]
	public void TheShopBuildingOpensTheStoreWithTheBalanceAndThePacks ()
	{
		using var game = ReturningPlayer ();
		// The Shop building opens the same store that the other tests reach through btnStore.
		game.Tap ("Shop");
		game.Wait (0.5f);

		var screen = game.Screen ();
		Assert.Contains ("label goldLabel: 1000", screen);
		Assert.Contains ("label diamondLabel: 100", screen);
		Assert.Contains ("label GoldPack2Gold: 2400", screen);
		Assert.Contains ("label GoldPack2Cost: 200", screen);
		Assert.Contains ("label DiamondPack5Diamond: 14000", screen);
		Assert.Contains ("label DiamondPack5Cost: $ 99.99", screen);
	}

	[Fact]
	public void GoldIsBoughtWithDiamondsAfterConfirmation ()
	{
		using var game = ReturningPlayer ();
		game.Tap ("btnStore");
		game.Tap ("GoldPack0");
		// GoldPack0 costs 20 diamonds, so confirming brings the balance to 1000 + 200 = 1200 gold
		// and 100 − 20 = 80 diamonds, and MainScreen's own gold label follows.
		Assert.Contains ("label diamondCostText: 20", game.Screen ());
		game.Tap ("ShowPaymentConfirmation(Clone)/posBtn");
		game.Wait (0.5f);

		var screen = game.Screen ();
		Assert.Contains ("label goldLabel: 1200", screen);
		Assert.Contains ("label diamondLabel: 80", screen);
		Assert.Contains ("label gold: 1200", screen);
		Assert.Equal ((1200, 80), (Play.Balance ("gold"), Play.Balance ("diamond")));
	}

	[Fact]
	public void ADiamondPackGoesToBillingWhichAnswersUnpaidAndNothingIsGranted ()
	{
		using var game = ReturningPlayer ();
		UM_PurchaseResult billed = null;
		// The handler is attached before the tap so the billing result is captured; since billing
		// answers unpaid, the diamonds stay at 100.
		UM_InAppPurchaseManager.Client.OnPurchaseFinished += result => billed = result;
		game.Tap ("btnStore");
		game.Tap ("DiamondPack0");
		game.Wait (1);

		Assert.Equal ("com.batlgame.diamondpack1", billed.product.id);
		Assert.Contains ("label diamondLabel: 100", game.Screen ());
		Assert.Equal (100, Play.Balance ("diamond"));
	}

	[Fact]
	public void TheCardShopSellsItsCardsForTheirCost ()
	{
		using var game = ReturningPlayer ();
		game.Tap ("btnStore");
		game.Wait (0.5f);

		var screen = game.Screen ();
		// Only the hours and minutes are fixed, because the countdown's seconds depend on how long
		// the run took.
		Assert.Matches ("label cardsSubtitle: New cards in 23:59:\\d\\d", screen);
		Assert.Contains ("label Product0GoldCost: 250", screen);
		Assert.Contains ("label Product1GoldCost: 500", screen);
		Assert.Contains ("label Product2DiamondCost: 50", screen);
		Assert.Contains ("label Product0Quantity: 1", screen);

		// Product0 costs 250 gold, so 1000 − 250 leaves 750, and card 7 then appears in the deck
		// once.
		game.Tap ("Product0");
		Assert.Contains ("label buyCostLabel: 250", game.Screen ());
		game.Tap ("buyButton");
		game.Wait (0.5f);
		Assert.Contains ("label goldLabel: 750", game.Screen ());
		Assert.Equal (750, Play.Balance ("gold"));
		var cards = Play.Account () ["data"] ["deck"] ["allCards"].AsArray ();
		Assert.Equal (1, (int) cards.Single (card => (int) card ["cardID"] == 7) ["amount"]);
		// A sold card can no longer be tapped.
		Assert.False (Commands.Tap ("Product0"));
	}

	[Fact]
	public void ACardThePlayerCannotPayForIsRefusedAndStaysForSale ()
	{
		using var game = ReturningPlayer ();
		game.Tap ("btnStore");
		// GoldPack1 takes all 100 diamonds, leaving 0, so Product2 at 50 diamonds cannot be paid
		// for.
		game.Tap ("GoldPack1");
		game.Tap ("ShowPaymentConfirmation(Clone)/posBtn");
		game.Wait (0.5f);
		game.Tap ("Product2");
		game.Tap ("buyButton");
		game.Wait (0.5f);

		// After the refusal the loading popup is closed, the diamonds stay at 0, card 9 is not in
		// the deck, and Product2 can still be tapped.
		Assert.False (Modals.Instance.IsLoading);
		Assert.Equal (0, Play.Balance ("diamond"));
		var cards = Play.Account () ["data"] ["deck"] ["allCards"].AsArray ();
		Assert.DoesNotContain (cards, card => (int) card ["cardID"] == 9);
		Assert.True (Commands.Tap ("Product2"));
	}

	[Fact]
	public void TheDailyRewardThenTheVideoRewardGrantGoldAndTheVideoWaitsItsCooldown ()
	{
		using var game = ReturningPlayer ();
		game.Tap ("btnStore");
		Assert.Contains ("label subtitleLabel: Get your daily reward", game.Screen ());
		// The first tap grants the daily 30 gold (1000 to 1030), and the same button then offers
		// the 40-gold video, which brings the total to 1070.
		game.Tap ("RewardButton");
		game.Wait (0.5f);

		var screen = game.Screen ();
		Assert.Contains ("label bodyText: Thanks for watching!", screen);
		Assert.Contains ("label goldLabel: 1030", screen);
		Assert.Contains ("label subtitleLabel: Watch a video for a reward?", screen);
		Assert.Contains ("label rewardLabel: 40", screen);

		game.Tap ("RewardButton");
		game.Wait (0.5f);
		Assert.Contains ("label goldLabel: 1070", game.Screen ());
		Assert.Equal (1070, Play.Balance ("gold"));
		// While the cooldown runs, the reward button cannot be tapped.
		Assert.False (Commands.Tap ("RewardButton"));

		// Five minutes on (the cooldown runs on the real clock), the reopened store offers the video again.
		LocalSaveData.LocalData.VideoRewardTime = DateTime.UtcNow.AddSeconds (-1);
		// Closing and reopening the store makes it read the moved VideoRewardTime, so the button
		// comes back.
		game.Tap ("btnCloseStore");
		game.Tap ("btnStore");
		Assert.True (Commands.Tap ("RewardButton"));
	}
}
