// The deck editor's jobs for a returning player who taps the DeckScreen building: the collection and the deck, the deck
// tabs, card options, putting a card in the deck, renaming, card details and upgrade, and saving on the way out.
// The new player's collection: cards 1 and 2 six copies each (upgradable), cards 3 to 6 four each; every deck holds
// 1, 1, 2, 2, 3, 3, 4, 4, 5, 6.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class DeckScreenTests
{
	/// <summary>
	/// Starts a returning player with `change` applied to the account JSON, taps the DeckScreen
	/// building and fails at once if the deck screen is not the active scene after a one-second
	/// wait.
	/// </summary>
	static Play DeckScreen (Action<JsonNode> change = null, string dataDir = null)
	{
		var game = Play.Returning (change, dataDir, seconds: 8);
		// Only a run without a data directory of its own passes a name; a run that reuses one, as
		// the save test's second start does, passes null.
		game.Start (dataDir == null ? "Tester" : null);
		game.Tap ("DeckScreen");
		game.Wait (1);
		Assert.Equal (SceneLoader.sceneDeckScreen, SceneManager.GetActiveScene ().name);
		return game;
	}

	// A card of the collection grid, and the card in slot i.
	static string Grid (int cardId) => "CardsGrid/DeckCard" + cardId.ToString ("00");

	/// <summary>
	/// Pairs the slot index 0 to 9 with a two-digit card id, so Slot(4, 3) is Slot4/DeckCard03.
	/// </summary>
	static string Slot (int i, int cardId) => "Slot" + i + "/DeckCard" + cardId.ToString ("00");

	/// <summary>
	/// Reads the account afresh on every call, so a check made after a save sees the saved deck.
	/// </summary>
	static JsonNode Deck (int index) => Play.Account () ["data"] ["deck"] ["decks"] [index];

	static void SetDeck (JsonNode account, int index, params int[] cards)
	{
		// Replaces the whole card list of deck `index`; an id of -1 leaves that slot empty, which
		// is how the tests make a 9/10 deck.
		account ["data"] ["deck"] ["decks"] [index] ["cardData"] = new JsonArray (cards.Select (id => (JsonNode) id).ToArray ());
	}

	/// <summary>
	/// Taps a card to open its options and waits half a second for them before the test reads them.
	/// </summary>
	static void Options (Play game, string card)
	{
		game.Tap (card);
		game.Wait (0.5f);
	}

	[Fact]
	public void TheEditorShowsTheCollectionWithBadgesAndMarkersAndTheSelectedDeck ()
	{
		// Built by hand rather than through DeckScreen so the new-card list can be set after the
		// start and before the tap that opens the editor.
		using var game = Play.Returning (seconds: 8);
		game.Start ("Tester");
		// Card 5 is marked as newly received; the editor shows its badge and then empties the
		// list, as the last asserts check.
		LocalSaveData.LocalData.NewCardsID = new List<int> { 5 };
		game.Tap ("DeckScreen");
		game.Wait (1);

		var screen = game.Screen ();
		Assert.Contains ("label deckName: Deck 1", screen);
		Assert.Contains ("label cardsAmount: 10/10", screen);
		Assert.Contains ("label manaCost: 2.0", screen);
		int[] deck = { 1, 1, 2, 2, 3, 3, 4, 4, 5, 6 };
		for (int i = 0; i < deck.Length; i++) {
			Assert.True (game.Shown (Slot (i, deck [i])), "slot " + i);
		}
		// The copies outside the deck, at most four of each card owned.
		Assert.Equal ("2", game.Text (Grid (1) + "/amountObj/amountLabel"));
		// Card 5 has four owned and one in the deck, so 4 - 1 = 3 are left; card 1 gives min(6, 4)
		// - 2 = 2.
		Assert.Equal ("3", game.Text (Grid (5) + "/amountObj/amountLabel"));
		Assert.True (game.Shown (Grid (5) + "/newText"));
		Assert.False (game.Shown (Grid (6) + "/newText"));
		Assert.Empty (LocalSaveData.LocalData.NewCardsID);
		// Six copies of card 1 are two more than a deck takes: enough to level it up.
		Assert.True (game.Shown (Grid (1) + "/ActionCard(Clone)/levelUpContainer/levelUpMarker(Clone)"));
		// Card 3's four copies are no more than a deck takes, so it shows no marker.
		Assert.False (game.Shown (Grid (3) + "/ActionCard(Clone)/levelUpContainer/levelUpMarker(Clone)"));
	}

	[Fact]
	public void EachDeckTabShowsItsOwnDeck ()
	{
		// Deck index 1, shown on tab 2, gets four 3s, four 5s and two 6s and the name Rush.
		using var game = DeckScreen (account => {
			SetDeck (account, 1, 3, 3, 3, 3, 5, 5, 5, 5, 6, 6);
			account ["data"] ["deck"] ["decks"] [1] ["name"] = "Rush";
		});
		game.Tap ("DeckTab2");
		var screen = game.Screen ();
		Assert.Contains ("label deckName: Rush", screen);
		Assert.Contains ("label manaCost: 2.4", screen);
		Assert.True (game.Shown (Slot (0, 3)));
		Assert.True (game.Shown (Slot (9, 6)));
		// Card 1 is not in this deck, so all four usable copies show; going back to tab 1 brings
		// the counts 2 and 3 back.
		Assert.Equal ("4", game.Text (Grid (1) + "/amountObj/amountLabel"));

		game.Tap ("DeckTab1");
		Assert.Contains ("label deckName: Deck 1", game.Screen ());
		Assert.True (game.Shown (Slot (0, 1)));
		Assert.Equal ("2", game.Text (Grid (1) + "/amountObj/amountLabel"));
		Assert.Equal ("3", game.Text (Grid (5) + "/amountObj/amountLabel"));
	}

	[Fact]
	public void ACardsOptionsShowItsUpgradeCostOrDetailsAndUseOutsideTheDeck ()
	{
		using var game = DeckScreen ();
		Options (game, Grid (1));
		// Card 1, with six copies, offers an upgrade for 50 gold and, having copies outside the
		// deck, the Use button instead of Details.
		Assert.Equal ("50", game.Text ("upgradeContainer/upgradeCostLabel"));
		Assert.True (game.Shown ("upgradeContainer/goldIcon"));
		Assert.False (game.Shown ("upgradeContainer/diamondIcon"));
		Assert.True (game.Shown ("cardOptions/btnUse"));
		Assert.False (game.Shown ("detailsContainer/btnDetails"));

		// Card 3's four copies give no upgrade, so Details shows and the upgrade box is hidden.
		Options (game, Grid (3));
		Assert.True (game.Shown ("detailsContainer/btnDetails"));
		Assert.False (game.Shown ("upgradeContainer"));

		// A card tapped in a slot offers Details but no Use, since it is already in the deck.
		Options (game, Slot (4, 3));
		Assert.True (game.Shown ("detailsContainer/btnDetails"));
		Assert.False (game.Shown ("cardOptions/btnUse"));
	}

	[Fact]
	public void UseFillsAnEmptySlotOrReplacesATappedSlotAndATapOutsideCancels ()
	{
		// Slot 9 is empty (-1), so the count reads 9/10 and Use fills it without asking for a
		// slot.
		using var game = DeckScreen (account => SetDeck (account, 0, 1, 1, 2, 2, 3, 3, 4, 4, 5, -1));
		Assert.Contains ("label cardsAmount: 9/10", game.Screen ());
		Options (game, Grid (6));
		game.Tap ("btnUse");
		Assert.True (game.Shown (Slot (9, 6)));
		Assert.Contains ("label cardsAmount: 10/10", game.Screen ());

		// The deck is full: the copies of card 5 wait above the shaking slots for one to take.
		Options (game, Grid (5));
		game.Tap ("btnUse");
		Assert.True (game.Shown ("SelectedGrid/DeckCard05"));
		Assert.False (game.Shown ("CardsGrid"));
		// Slot 0 holds card 1, and its Animator is in the CardShake state while the slots wait for
		// a choice.
		Assert.Equal ("CardShake", Commands.Find (Slot (0, 1)).GetComponent<Animator> ().currentState);
		// Tapping slot 0 swaps card 1 for card 5, and the local deck data changes at once.
		game.Tap ("Slot0");
		Assert.True (game.Shown (Slot (0, 5)));
		Assert.Equal (new[] { 5, 1, 2, 2, 3, 3, 4, 4, 5, 6 }, LocalGameData.DeckData.Decks [0].deckCardsId);

		// A tap outside ends the choice: the selected grid hides and Commands.Tap returns false
		// for Slot1.
		game.Tap ("Outside");
		Assert.False (game.Shown ("SelectedGrid"));
		Assert.False (Commands.Tap ("Slot1"));
		// The counts follow the swap: card 1 now has one copy in the deck (4 - 1 = 3), card 5 two
		// (4 - 2 = 2).
		Assert.Equal ("3", game.Text (Grid (1) + "/amountObj/amountLabel"));
		Assert.Equal ("2", game.Text (Grid (5) + "/amountObj/amountLabel"));
	}

	[Fact]
	public void TheEditButtonAndTheNameInputRenameTheDeckButAnEmptyNameKeepsIt ()
	{
		using var game = DeckScreen ();
		// Tab 3 is deck index 2.
		game.Tap ("DeckTab3");
		game.Tap ("editBtn");
		var typed = new StringWriter ();
		// Submits the name input with nothing typed; the command prints nothing and the stored
		// name stays Deck 3.
		Commands.Run ("type deckNameInput", typed);
		game.Wait (0.5f);
		Assert.Equal ("", typed.ToString ());
		Assert.Equal ("Deck 3", (string) Deck (2) ["name"]);
		game.Type ("deckNameInput", "Fire Deck");
		game.Wait (0.5f);

		Assert.Contains ("label deckName: Fire Deck", game.Screen ());
		// Only deck index 2 is renamed; deck 0 keeps Deck 1.
		Assert.Equal ("Fire Deck", (string) Deck (2) ["name"]);
		Assert.Equal ("Deck 1", (string) Deck (0) ["name"]);
	}

	[Fact]
	public void DetailsShowTheEffectsAndAnUpgradePaidInGoldRedrawsTheLevel ()
	{
		using var game = DeckScreen ();
		Options (game, Grid (1));
		// btnUpgrade opens the card's details panel, with its effects and target markers.
		game.Tap ("btnUpgrade");
		var screen = game.Screen ();
		Assert.Contains ("label cardName: Fireball", screen);
		Assert.Contains ("label effectTitle: Damaged", screen);
		Assert.Contains ("label effectValue: 10", screen);
		Assert.True (game.Shown ("ShowCardDescription(Clone)/target1"));
		Assert.False (game.Shown ("ShowCardDescription(Clone)/target0"));

		// upgradeButton asks for the payment first; posBtn on the confirmation pays it.
		game.Tap ("upgradeButton");
		Assert.Contains ("label goldCostText: 50", game.Screen ());
		game.Tap ("ShowPaymentConfirmation(Clone)/posBtn");
		game.Wait (0.5f);

		screen = game.Screen ();
		// The upgrade takes gold from 1000 to 1000 - 50 = 950, raises the effect from 10 to 11 and
		// the next cost to 100.
		Assert.Contains ("label effectValue: 11", screen);
		Assert.Contains ("label upgradeCostLabel: 100", screen);
		Assert.Contains ("label gold: 950", screen);
		// The account counts levels from 0, so stored level 1 shows as Level 2; six copies drop to
		// four, which no longer exceed a deck's four, so the marker goes.
		Assert.Equal ("Level 2", game.Text (Grid (1) + "/ActionCard(Clone)/cardContainer/ActionCardVisual(Clone)/levelLabel"));
		Assert.False (game.Shown (Grid (1) + "/ActionCard(Clone)/levelUpContainer/levelUpMarker(Clone)"));
		Assert.False (Modals.Instance.IsLoading);
		var account = Play.Account ();
		Assert.Equal (950, (int) account ["balance"] ["gold"]);
		Assert.Equal (1, (int) account ["data"] ["deck"] ["levels"] [0] ["level"]);
		Assert.Equal (4, (int) account ["data"] ["deck"] ["allCards"] [0] ["amount"]);
	}

	[Fact]
	public void TheUpgradeBeforeAStarCostsDiamondsAndAMaxedCardOnlyShowsDetails ()
	{
		using var game = DeckScreen (account => {
			// Twenty copies of card 1 at stored level 8 (shown Level 9), and card 2 at stored
			// level 29 (shown Level 30).
			account ["data"] ["deck"] ["allCards"] [0] ["amount"] = 20;
			account ["data"] ["deck"] ["levels"] [0] ["level"] = 8;
			account ["data"] ["deck"] ["levels"] [1] ["level"] = 29;
		});
		Options (game, Grid (1));
		// At this level the cost is 45, paid in diamonds, not gold.
		Assert.Equal ("45", game.Text ("upgradeContainer/upgradeCostLabel"));
		Assert.True (game.Shown ("upgradeContainer/diamondIcon"));
		Assert.False (game.Shown ("upgradeContainer/goldIcon"));
		game.Tap ("btnUpgrade");
		game.Tap ("upgradeButton");
		Assert.Contains ("label diamondCostText: 45", game.Screen ());
		game.Tap ("ShowPaymentConfirmation(Clone)/posBtn");
		game.Wait (0.5f);
		var account = Play.Account ();
		// Gold stays at 1000 while diamonds fall 100 - 45 = 55, and the stored level goes from 8
		// to 9.
		Assert.Equal ((1000, 55), ((int) account ["balance"] ["gold"], (int) account ["balance"] ["diamond"]));
		Assert.Equal (9, (int) account ["data"] ["deck"] ["levels"] [0] ["level"]);

		// Closes the details panel before the next card's options are opened.
		game.Tap ("btnCloseCard");
		Options (game, Grid (2));
		game.Tap ("btnDetails");
		Assert.Equal ("Level 30", game.Text ("ShowCardDescription(Clone)/ActionCard/cardContainer/ActionCardVisual(Clone)/levelLabel"));
		Assert.False (game.Shown ("upgradeButton"));
	}

	[Fact]
	public void BackWarnsOfAnEmptySlotThenSavesTheDecksAndASecondStartShowsThem ()
	{
		// Deck index 1 has an empty slot 9, and its tab is chosen before leaving.
		using var game = DeckScreen (account => SetDeck (account, 1, 1, 1, 2, 2, 3, 3, 4, 4, 5, -1));
		game.Tap ("DeckTab2");
		// Back with an incomplete deck only warns; posBtn dismisses the warning and the editor
		// stays.
		game.Tap ("btnBack");
		Assert.Contains ("label bodyText: Complete your deck", game.Screen ());
		game.Tap ("posBtn");

		// The first Use fills slot 9 with card 6; the second finds the deck full and waits for a
		// slot, and Slot0 swaps card 1 for another 6.
		Options (game, Grid (6));
		game.Tap ("btnUse");
		Options (game, Grid (6));
		game.Tap ("btnUse");
		game.Tap ("Slot0");
		// The first Back only ends the slot choice, with no save and no loading overlay; the
		// second Back leaves through the loading scene.
		game.Tap ("btnBack");
		Assert.False (game.Shown ("SelectedGrid"));
		Assert.False (Modals.Instance.IsLoading);
		game.Tap ("btnBack");
		game.Wait (0.2f);
		Assert.Equal (SceneLoader.sceneLoading, SceneManager.GetActiveScene ().name);
		game.Wait (5);
		Assert.Equal (SceneLoader.sceneMainScreen, SceneManager.GetActiveScene ().name);
		// The saved deck and the selected deck index 1 are read from the account once MainScreen
		// is reached.
		Assert.Equal (new[] { 6, 1, 2, 2, 3, 3, 4, 4, 5, 6 }, Deck (1) ["cardData"].AsArray ().Select (id => (int) id));
		Assert.Equal (1, (int) Play.Account () ["data"] ["deck"] ["selectedDeck"]);

		// A second start on the same data directory opens on the saved deck, Deck 2, with card 6
		// at both ends.
		using var later = DeckScreen (dataDir: game.DataDir);
		Assert.Contains ("label deckName: Deck 2", later.Screen ());
		Assert.True (later.Shown (Slot (0, 6)));
		Assert.True (later.Shown (Slot (9, 6)));
	}

	[Fact]
	public void ASaveThatFailsOnTheWayOutWarnsAndTheNextBackSavesTheDeck ()
	{
		using var game = DeckScreen (account => SetDeck (account, 0, 1, 1, 2, 2, 3, 3, 4, 4, 5, -1));
		Options (game, Grid (6));
		game.Tap ("btnUse");
		// With the network off, the save on Back fails and a warning shows; the network is back on
		// before the warning is dismissed.
		Commands.Network (false);
		game.Tap ("btnBack");
		game.Wait (0.2f);
		game.Warned ();
		Commands.Network (true);
		game.Tap ("posBtn");

		// The next Back saves the deck with card 6 in slot 9 and leaves through the loading scene.
		game.Tap ("btnBack");
		game.Wait (0.2f);
		Assert.Equal (SceneLoader.sceneLoading, SceneManager.GetActiveScene ().name);
		Assert.Equal (new[] { 1, 1, 2, 2, 3, 3, 4, 4, 5, 6 }, Deck (0) ["cardData"].AsArray ().Select (id => (int) id));
	}
}
