using System;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// A battle against the AI in the arena: the AI plays by its own code; the tests play the player's side.
public class BattleTests
{
	// Arthur (with `change` made to his account) fights in the arena, up to the frame on which the AI is seated and the
	// pre-match begins.
	static Play Match (Action<JsonNode> change = null)
	{
		var game = ArenaTests.Arena (change);
		game.Wait (0.5f);
		game.Tap ("btnFight");
		Until (() => Table.T2Player != null, 20);
		return game;
	}

	// Runs frames until `done`, at most `seconds` of game time.
	internal static void Until (Func<bool> done, float seconds)
	{
		for (int frame = 0; frame < seconds / Host.FrameTime && !done (); frame++) {
			Host.Frame ();
		}
		Assert.True (done ());
	}

	static void Started () => Until (() => Fsm.state == FSMState.StartMatch, 8);

	static TableController Table => Object.FindObjectOfType<TableController> ();

	static MatchFSM Fsm => Object.FindObjectOfType<MatchFSM> ();

	static Slot Slot (int team, int id) => Commands.Find ("T" + team + "/Slot" + id).GetComponent<Slot> ();

	static float AP => ActionPointsHandler.instance.actionPoints;

	// A deck of ten copies of one card, which the player owns.
	static Action<JsonNode> Deck (int cardID) => account => {
		account ["data"] ["deck"] ["allCards"].AsArray ().Add (new JsonObject { ["cardID"] = cardID, ["amount"] = 10 });
		account ["data"] ["deck"] ["decks"] [0] ["cardData"] = new JsonArray (Enumerable.Repeat (cardID, 10).Select (id => (JsonNode) id).ToArray ());
	};

	// The card in a hand slot, by the path a drag names.
	static string Card (int slot) => "cardSlot" + slot + "/" + Commands.Find ("cardSlot" + slot).transform.GetChild (0).name;

	// Until `done` (at most `seconds`), plays the first card in hand on `target` whenever the AP reaches `cost`.
	static void Playing (int cost, Func<string> target, Func<bool> done, float seconds) => Until (() => {
		var hand = Enumerable.Range (0, 5).Where (i => Commands.Find ("cardSlot" + i).transform.childCount > 0);
		if (AP >= cost && Fsm.state != FSMState.EndMatch && hand.Any ()) {
			Commands.Drag (Card (hand.First ()), target ());
		}
		return done ();
	}, seconds);

	// The first living hero's slot on the board: an ally's while one lives.
	static string Living () => Table.t1.Concat (Table.t2).Where (slot => !slot.heroModel.isDead).Select (slot => "T" + slot.teamID + "/" + slot.name).First ();

	// Plays the match to its own end (a side wiped out, or the clock's timeout) and on until the result's coins are
	// counted; the result's panel.
	internal static string Result (Play game)
	{
		Until (() => Fsm.state == FSMState.EndMatch, 150);
		game.Wait (4.5f);
		return game.Shown ("Result/victory") ? "victory" : "defeat";
	}

	[Fact]
	public void TheMatchIsSetUpWithTwelveHeroesInTheirSlotsAndBothPlayersOnThePreMatchPanel ()
	{
		using var game = Match ();
		game.Wait (2);
		var ai = Object.FindObjectOfType<IAModel> ();
		var aiTeam = ai.configuration [ai.randomConfiguration];
		for (int id = 0; id < 6; id++) {
			foreach (var (team, heroID) in new[] { (1, id + 1), (2, aiTeam.heroListID [id]) }) {
				var slot = Slot (team, id);
				Assert.Equal (heroID, slot.heroModel.heroID);
				Assert.Same (slot.transform, slot.heroModel.transform.parent);
				Assert.Equal (slot.heroModel.maxHp, slot.heroModel.hp);
				Assert.Equal (1, Commands.Find ("T" + team + "/Slot" + id + "/lifeUICircle").GetComponent<Image> ().fillAmount);
			}
		}
		Assert.Equal ("Guard", Slot (1, 0).heroModel.myName);
		Assert.Single (Table.scenarios, scenario => scenario.activeSelf);

		Assert.Equal (FSMState.Prematch, Fsm.state);
		Assert.Equal ("Arthur", game.Text ("bottomPlayerName"));
		Assert.Equal (Table.T2Player.playerName, game.Text ("topPlayerName"));
		Assert.Contains (Table.T2Player.playerName, new[] { "Orc Chief", "Goblin King", "Dark Knight" });
		Assert.Equal (BatlURL.factionSpriteNames [(int) Faction.YELLOW], Commands.Find ("bottomPlayerIcon").GetComponent<UISprite> ().spriteName);
		Assert.Equal (BatlURL.factionSpriteNames [(int) aiTeam.faction], Commands.Find ("topPlayerIcon").GetComponent<UISprite> ().spriteName);
		Started ();
		game.Wait (1.5f);
		Assert.False (game.Shown ("topPlayerName"));
	}

	[Fact]
	public void TheClockRunsNormalTimeThenOvertimeAndATimeoutIsDecidedByTheLivingHeroes ()
	{
		// Shields (1 AP) on the first living ally as the AP allows: neither side is wiped out in time.
		using var game = Match (Deck (7));
		Started ();
		Assert.Equal ("01:19", game.Text ("timerLabel"));
		Assert.Equal ("Time", game.Text ("timeTitleLabel"));
		Playing (1, Living, () => Fsm.state == FSMState.Fast, 81);
		Assert.Equal ("00:29", game.Text ("timerLabel"));
		Assert.Equal ("Overtime", game.Text ("timeTitleLabel"));
		Assert.Equal (Color.yellow, Commands.Find ("timeTitleLabel").GetComponent<UILabel> ().color);

		Playing (1, Living, () => Fsm.state == FSMState.EndMatch, 60);
		Assert.True (game.Shown ("timeoutLabel"));
		int allies = Table.t1.Count (slot => !slot.heroModel.isDead), enemies = Table.t2.Count (slot => !slot.heroModel.isDead);
		game.Wait (2.5f);
		Assert.Equal (allies > enemies, game.Shown ("Result/victory"));
		Assert.Equal (allies <= enemies, game.Shown ("Result/defeat"));
		// A draw sends no result.
		Assert.Equal (allies == enemies ? 0 : 1, (int) Play.Account () ["ranking"] ["playerBattles"]);
	}

	[Fact]
	public void WithOneHeroLeftOnEachSideTheClockTurnsToTheDuel ()
	{
		using var game = Match ();
		Started ();
		// A blow knocks a hero out, the next one kills it.
		foreach (var slot in Table.t1.Skip (1).Concat (Table.t2.Skip (1))) {
			slot.heroController.DamageHp (10000, false, false);
			slot.heroController.DamageHp (10000, false, false);
		}
		game.Wait (2);
		Assert.Equal (FSMState.Duel, Fsm.state);
		Assert.Equal ("Duel", game.Text ("timeTitleLabel"));
		Assert.Equal (Color.red, Commands.Find ("timeTitleLabel").GetComponent<UILabel> ().color);
		Assert.StartsWith ("00:2", game.Text ("timerLabel"));
	}

	[Fact]
	public void AtTheStartTheAPBarFillsTheOpponentShowsTheAIsEquipmentIsOnAndTheFactionSkillFiresOnce ()
	{
		// Rank 10 meets the medium AI, which shields its heroes.
		using var game = Match (account => account ["ranking"] ["stars"] = 28);
		Started ();
		// The yellow skill, the king's sword, strikes the enemy in front of the first ally.
		var enemy = Slot (2, 0).heroModel;
		Assert.Equal (enemy.maxHp - 30, enemy.hp);
		Assert.All (Table.t2.Skip (1), slot => Assert.Equal (slot.heroModel.maxHp, slot.heroModel.hp));
		Assert.All (Table.t2, slot => {
			Assert.Equal (3, slot.heroModel.armor);
			Assert.True (Commands.Find ("T2/" + slot.name + "/equipment") != null);
		});
		Assert.Equal (Table.T2Player.playerName, game.Text ("opponentName"));
		Assert.Equal ("10", game.Text ("opponentRank2/opponentRankLabel"));
		Assert.Equal ("0", game.Text ("apLabel"));
		game.Wait (5.2f);
		Assert.Equal ("2", game.Text ("apLabel"));
		Assert.Equal (0, Commands.Find ("factionSkillSlot").transform.childCount);
	}

	[Fact]
	public void TheOpeningHandIsDealtACardComesEveryFiveSecondsAndATapOnAnEmptySlotDrawsForOneAP ()
	{
		// Shields (1 AP) for the first ally.
		using var game = Match (Deck (7));
		game.Wait (0.5f);
		Assert.All (Enumerable.Range (0, 5), i => Assert.EndsWith ("/Card7(Clone)", Card (i)));
		Started ();
		Until (() => AP >= 4, 15);
		// The timed draw found the hand full, so the first card played is replaced at once; the next one waits.
		game.Drag (Card (0), "T1/Slot0");
		Assert.Equal (1, Commands.Find ("cardSlot0").transform.childCount);
		game.Drag (Card (1), "T1/Slot0");
		Assert.Equal (0, Commands.Find ("cardSlot1").transform.childCount);
		float before = AP;
		game.Tap ("cardSlot1");
		Assert.Equal (1, Commands.Find ("cardSlot1").transform.childCount);
		Assert.InRange (AP, before - 1.05f, before - 0.9f);
		game.Drag (Card (2), "T1/Slot0");
		Assert.Equal (0, Commands.Find ("cardSlot2").transform.childCount);
		game.Wait (5);
		Assert.Equal (1, Commands.Find ("cardSlot2").transform.childCount);
	}

	[Fact]
	public void ACardDroppedOnAValidSlotPlaysItAndWithTooLittleAPTheBarFlashesAndTheCardStays ()
	{
		// Strike: 15 damage to one enemy in front, for 1 AP.
		using var game = Match (Deck (4));
		Started ();
		var card = Card (0);
		game.Drag (card, "T2/Slot0");
		Assert.True (game.Shown ("noEnergyLabel"));
		Assert.Equal (card, Card (0));

		Until (() => AP >= 2, 10);
		var enemy = Slot (2, 0).heroModel;
		var hits = new System.Collections.Generic.List<int> ();
		enemy.OnHpChange += (change, effect) => hits.Add (change);
		// Only the front enemy facing the first slot is a target.
		game.Drag (card, "T2/Slot1");
		Assert.Equal (card, Card (0));
		float before = AP;
		game.Drag (card, "T2/Slot0");
		Assert.Contains (15, hits);
		Assert.InRange (AP, before - 1.05f, before - 0.9f);
		Assert.Contains ("label textUI: 15", game.Screen ());
	}

	[Fact]
	public void HeroesAttackOnTheirTimersAndLifeBarsDropWithBlocksAndArmourShown ()
	{
		// The medium AI's heroes wear three points of armour.
		using var game = Match (account => account ["ranking"] ["stars"] = 28);
		Started ();
		game.Wait (2.5f);
		Assert.InRange (Commands.Find ("T1/Slot0/attackCanvas/attackUICircle").GetComponent<Image> ().fillAmount, 0.1f, 0.5f);
		var guard = Slot (1, 0).heroModel;
		Until (() => guard.hp < guard.maxHp, 15);
		Assert.Contains ("bar Targets/T1/Slot0/lifeUICircle: 0.", game.Screen ());
		var texts = new System.Collections.Generic.HashSet<string> ();
		Until (() => {
			foreach (var text in Object.FindObjectsOfType<Text> ()) {
				texts.Add (text.text);
			}
			return texts.Contains ("(Block)") && texts.Contains ("(2)");
		}, 60);
	}

	[Fact]
	public void DraggingAHeroOntoANeighbourSwapsThemForOneAP ()
	{
		using var game = Match ();
		Started ();
		HeroModel guard = Slot (1, 0).heroModel, archer = Slot (1, 1).heroModel, druid = Slot (1, 2).heroModel;
		game.Drag ("T1/Slot0", "T1/Slot1");
		Assert.True (game.Shown ("noEnergyLabel"));
		game.Wait (0.5f);
		Assert.Equal (guard, Slot (1, 0).heroModel);

		Until (() => AP > 2, 10);
		float before = AP;
		game.Drag ("T1/Slot0", "T1/Slot1");
		Until (() => Slot (1, 0).heroModel == archer, 3);
		Assert.InRange (AP, before - 1.05f, before - 0.7f);
		Assert.Equal (guard, Slot (1, 1).heroModel);
		Assert.Same (Slot (1, 1).transform, guard.transform.parent);
		// Slots 2 and 3 are not neighbours: nothing moves and no AP is spent.
		before = AP;
		game.Drag ("T1/Slot2", "T1/Slot3");
		game.Wait (0.5f);
		Assert.Equal (druid, Slot (1, 2).heroModel);
		Assert.True (AP >= before);
	}

	[Fact]
	public void AHeroSwapsOntoADeadHeroInTheBackRow ()
	{
		// Hero 1 stands in the back row (slot 3), and falls; its neighbour takes its place.
		using var game = Match (account => account ["data"] ["heroes"] ["selectedIndexes"] = new JsonArray (3, 4, 5, 0, 1, 2));
		Started ();
		HeroModel fallen = Slot (1, 3).heroModel, neighbour = Slot (1, 4).heroModel;
		Assert.Equal (1, fallen.heroID);
		Slot (1, 3).heroController.DamageHp (10000, false, false);
		Slot (1, 3).heroController.DamageHp (10000, false, false);
		// A hero in the middle of an attack would wait for it, and then not swap with the dead: the drag comes just after one.
		Until (() => AP > 2 && fallen.isDead && !fallen.deathAnimationPlaying, 10);
		Until (() => neighbour.isAttacking, 5);
		Until (() => !neighbour.isAttacking, 5);
		game.Drag ("T1/Slot4", "T1/Slot3");
		Until (() => Slot (1, 3).heroModel == neighbour, 3);
		Assert.Equal (fallen, Slot (1, 4).heroModel);
		// A drag from the dead hero, or from the front row onto it, moves nobody and leaves no drag behind: a tap on a
		// hero that could swap with the slot dragged over then moves nobody either.
		var heroes = Table.t1.Select (slot => slot.heroModel).ToArray ();
		game.Drag ("T1/Slot4", "T1/Slot3");
		game.Tap ("T1/Slot0");
		game.Drag ("T1/Slot1", "T1/Slot4");
		game.Tap ("T1/Slot5");
		game.Wait (2);
		Assert.Equal (heroes, Table.t1.Select (slot => slot.heroModel));
	}

	[Fact]
	public void PoisonHurtsTheHeroEachSecondForItsDuration ()
	{
		using var game = Match (Deck (6));
		Started ();
		Until (() => AP >= 2, 10);
		var enemy = Slot (2, 0).heroModel;
		var ticks = new System.Collections.Generic.List<int> ();
		enemy.OnHpChange += (change, effect) => { if (effect == EffectType.POISON) ticks.Add (change); };
		game.Drag (Card (0), "T2/Slot0");
		game.Wait (0.5f);
		Assert.Single (enemy.conditions, condition => condition is Poison);
		game.Wait (5);
		Assert.Equal (new[] { 3, 3, 3, 3, 3 }, ticks);
		Assert.DoesNotContain (enemy.conditions, condition => condition != null);
	}

	[Fact]
	public void AStunnedHeroStopsAttackingForTheStunsDuration ()
	{
		using var game = Match (Deck (5));
		Started ();
		Until (() => AP >= 2, 10);
		var enemy = Slot (2, 0).heroModel;
		game.Drag (Card (0), "T2/Slot0");
		game.Wait (0.5f);
		Assert.True (enemy.isStunned);
		int attacks = 0;
		enemy.onAttackStart += hero => attacks++;
		game.Wait (2);
		Assert.True (enemy.isStunned);
		Assert.Equal (0, attacks);
		game.Wait (1);
		Assert.False (enemy.isStunned);
		Until (() => attacks > 0, 5);
	}

	[Fact]
	public void AShieldGivesArmourAndBreaksOnTheFirstHitThatGetsThrough ()
	{
		using var game = Match (Deck (7));
		Started ();
		Until (() => AP >= 1, 10);
		var hero = Slot (1, 0).heroModel;
		game.Drag (Card (0), "T1/Slot0");
		game.Wait (0.1f);
		Assert.True (game.Shown ("T1/Slot0/equipment"));
		Assert.Equal ("Equip", Commands.Find ("T1/Slot0/equipment").GetComponent<Animator> ().currentState);
		Assert.Equal (3, hero.armor);
		Assert.Single (hero.equipments);
		int hp = hero.hp;
		Until (() => !game.Shown ("T1/Slot0/equipment"), 30);
		Assert.True (hero.hp < hp);
		Assert.Empty (hero.equipments);
	}

	[Fact]
	public void AMatchPlayedToItsEndIsWonAndTheResultAndRewardsReachTheAccount ()
	{
		// The strongest heroes as the player's team, with a deck of meteors (burns every enemy, 4 AP) played as the AP allows.
		using var game = Match (account => {
			var team = new[] { 18, 9, 16, 17, 13, 7 };
			account ["data"] ["heroes"] ["allHeroes"] = new JsonArray (team.Select (id => (JsonNode) new JsonObject { ["heroID"] = id }).ToArray ());
			account ["data"] ["heroes"] ["levels"] = new JsonArray (team.Select (id => (JsonNode) new JsonObject { ["heroID"] = id, ["level"] = 0 }).ToArray ());
			Deck (10) (account);
		});
		var before = Play.Account ();
		Started ();
		// Each enemy is knocked out once before it dies.
		var knockouts = Table.t2.ToDictionary (slot => slot.heroModel, slot => 0);
		foreach (var hero in knockouts.Keys.ToArray ()) {
			hero.onKnockout += () => knockouts [hero]++;
		}
		Playing (4, Living, () => Fsm.state == FSMState.EndMatch, 110);
		Assert.All (Table.t2, slot => Assert.True (slot.heroModel.isDead));
		Assert.All (knockouts.Values, count => Assert.Equal (1, count));
		game.Wait (2.5f);
		Assert.True (game.Shown ("Result/victory"));
		Assert.False (game.Shown ("Result/defeat"));
		game.Wait (2);
		Assert.Equal ("20", game.Text ("victory/coinsLabel"));

		var account = Play.Account ();
		Assert.Equal (1, (int) account ["ranking"] ["matchesWon"]);
		Assert.Equal (1, (int) account ["ranking"] ["stars"]);
		Assert.Equal (1, (int) account ["ranking"] ["playerBattles"]);
		Assert.Equal (10, (int) account ["ranking"] ["favoriteCardId"]);
		Assert.Equal (1, (int) account ["data"] ["general"] ["rewardsWin"]);
		// The first battle reward (20 gold) and the victory's 20 gold.
		Assert.Equal ((int) before ["balance"] ["gold"] + 40, (int) account ["balance"] ["gold"]);
		Assert.Equal (1, LocalGameData.GeneralData.RewardsWin);
		Assert.Equal (1, LocalGameData.RankingData.Stars);
	}

	[Fact]
	public void TheAdDoublesTheReward ()
	{
		using var game = Match ();
		Started ();
		var panel = Result (game);
		int coins = int.Parse (game.Text (panel + "/coinsLabel")), gold = Play.Balance ("gold");
		game.Tap (panel + "/btnWatchAd");
		game.Wait (3);
		Assert.Equal ((2 * coins).ToString (), game.Text (panel + "/coinsLabel"));
		Assert.False (game.Shown (panel + "/btnWatchAd"));
		Assert.Equal (gold + coins, Play.Balance ("gold"));
	}

	[Fact]
	public void ClosingTheResultReturnsToTheArena ()
	{
		using var game = Match ();
		Started ();
		var panel = Result (game);
		game.Tap (panel + "/btnClose");
		game.Wait (1);
		Assert.Equal (SceneLoader.sceneGameplay, SceneManager.GetActiveScene ().name);
		Assert.True (game.Shown ("Arena"));
		Assert.False (game.Shown ("Result/" + panel));
		Assert.False (PhotonNetwork.inRoom);
		Assert.Null (Object.FindObjectOfType<GuildPlayer> ());
		Assert.True (Commands.Find ("btnFight").GetComponent<UIButton> ().isEnabled);
	}

	[Fact]
	public void TheEmojiBoxShowsAndHidesAndAChosenEmojiShowsInThePlayersBubble ()
	{
		using var game = Match ();
		Started ();
		game.Tap ("btnEmoji");
		Assert.True (game.Shown ("emojiBox"));
		game.Wait (3.5f);
		Assert.Equal (0, Commands.Find ("emojiBox").GetComponent<UIWidget> ().alpha);
		// The box hid itself but counts as open: the next tap closes it, the one after opens it.
		game.Tap ("btnEmoji");
		game.Tap ("btnEmoji");
		game.Wait (0.5f);
		Assert.Equal (1, Commands.Find ("emojiBox").GetComponent<UIWidget> ().alpha);
		game.Tap ("emoji_angry");
		Assert.True (game.Shown ("playerEmoji"));
		Assert.Equal ("emoji_angry", Commands.Find ("playerEmoji/sprite").GetComponent<UISprite> ().spriteName);
		game.Wait (0.5f);
		Assert.Equal (0, Commands.Find ("emojiBox").GetComponent<UIWidget> ().alpha);
		Assert.Equal (Vector3.one, Commands.Find ("playerEmoji").transform.localScale);
		game.Wait (2);
		Assert.Equal (Vector3.zero, Commands.Find ("playerEmoji").transform.localScale);
	}

	[Fact]
	public void ACardsLevelRaisesItsDamageOnce ()
	{
		// Strike at level 10: its 15 damage times 2.
		using var game = Match (account => {
			Deck (4) (account);
			account ["data"] ["deck"] ["levels"] [3] ["level"] = 10;
		});
		Started ();
		Until (() => AP >= 1, 10);
		var enemy = Slot (2, 0).heroModel;
		var hits = new System.Collections.Generic.List<int> ();
		enemy.OnHpChange += (change, effect) => hits.Add (change);
		game.Drag (Card (0), "T2/Slot0");
		Assert.Equal (new[] { 30 }, hits);
	}
}
