// The battle's objects, shared by the scenes that hold a match (the arena, the event battle): the match clock, the
// table and its twelve slots, swaps, action points, the hand of cards, battle texts and effects, the result, the
// pre-match panel, the faction skill, the emoji box, and the matchmaker with its popup.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	// The card each faction's skill plays on the first ally as the match starts (YELLOW to BLUE): the king's sword,
	// a shield, a heal, a poison, a shield.
	static readonly int[] factionSkillCards = { 13, 7, 2, 6, 7 };
	static readonly Color[] factionColors = { Color.yellow, Color.red, Color.green, Color.magenta, Color.blue, Color.gray };

	/// <summary>
	/// Builds the battle under root and returns its matchmaker.
	/// </summary>
	static SimpleMatchMaker Battle (GameObject root)
	{
		// Prefabs that the scene's components copy; the holder is inactive, so they never run themselves.
		var prefabs = InactiveChild (root, "Prefabs");
		// The board (the hand, the faction skill, the emoji, the opponent) shows once a match is found.
		var board = InactiveChild (root, "Board");
		var fsm = Child (root, "Match", typeof (PhotonView), typeof (MatchFSM)).GetComponent<MatchFSM> ();

		var targets = Child (root, "Targets", typeof (TargetManager)).GetComponent<TargetManager> ();
		targets.t1 = Team (targets.gameObject, 1);
		targets.t2 = Team (targets.gameObject, 2);
		for (int i = 0; i < 6; i++) {
			targets.t1 [i].frontSlot = targets.t2 [i % 3];
			targets.t2 [i].frontSlot = targets.t1 [i % 3];
			if (i < 3) {
				targets.t1 [i].backSlot = targets.t1 [i + 3];
				targets.t2 [i].backSlot = targets.t2 [i + 3];
			}
		}
		var swap = Child (root, "Swap", typeof (PhotonView), typeof (SwapManager)).GetComponent<SwapManager> ();
		swap.t1 = targets.t1;
		swap.t2 = targets.t2;

		// Action points: 1 every 2.5 s, twice as fast in overtime.
		var ap = Child (root, "AP", typeof (ActionPointsHandler)).GetComponent<ActionPointsHandler> ();
		var bar = Child (ap.gameObject, "actionProgressBar", typeof (UIProgressBar)).GetComponent<UIProgressBar> ();
		bar.foregroundWidget = Child (bar.gameObject, "foreground", typeof (UIWidget)).GetComponent<UIWidget> ();
		Set (ap, "actionProgressBar", bar);
		Set (ap, "actionPointsFreq", 0.004f);
		Set (ap, "fastModeFreq", 0.008f);
		var noEnergy = InactiveChild (ap.gameObject, "noEnergyLabel", typeof (UILabel)).GetComponent<UILabel> ();
		noEnergy.text = "Not enough AP";
		Set (ap, "noEnergyLabel", noEnergy);
		ap.UseFlashColor = Color.white;
		ap.NotEnoughtFlashColor = Color.red;

		var deck = Hand (root, board, prefabs, ap);
		var showdown = Result (root);
		var table = Child (root, "Table", typeof (TableController)).GetComponent<TableController> ();
		table.victoryShowdown = showdown;
		Set (table, "_deckManager", deck);
		table.scenarios = new[] { InactiveChild (table.gameObject, "scenario0"), InactiveChild (table.gameObject, "scenario1") };

		var text = Child (root, "BattleText", typeof (BattleTextHandler)).GetComponent<BattleTextHandler> ();
		Set (text, "damageTextPrefab", Child (prefabs, "DamageText", typeof (DamageTextFeedback)));
		Set (text, "damagePoolAmount", 20);
		// By EffectType (normal, block, critical, critical and block, fire, heal, poison, spectral), then armour,
		// block and custom texts.
		text.textColors = new[] { Color.white, Color.gray, Color.yellow, Color.yellow, Color.red, Color.green, Color.magenta, Color.cyan, Color.blue, Color.gray, Color.white };
		Child (root, "Effects", typeof (PhotonView), typeof (BattleEffectsHandler));
		Child (root, "Shake", typeof (PerlinShake));

		var matchmaker = Child (root, "Matchmaking", typeof (SimpleMatchMaker), typeof (RankedMatchMaking)).GetComponent<SimpleMatchMaker> ();
		var ranked = matchmaker.GetComponent<RankedMatchMaking> ();
		Set (ranked, "simpleMatchMaker", matchmaker);
		Set (matchmaker, "tableController", table);
		Set (matchmaker, "matchFSM", fsm);
		Set (matchmaker, "photonRankedMatchmaking", ranked);
		Set (matchmaker, "victoryShowdown", showdown);
		Set (matchmaker, "popup", InactiveChild (root, "matchmakingPopup", typeof (PopupModal)).GetComponent<PopupModal> ());
		Set (matchmaker, "factionColors", factionColors);
		Set (matchmaker, "board", board);
		// The opponent's name and rank badge: one per five ranks, with its rank.
		var opponent = Child (board, "Opponent");
		Set (matchmaker, "playerName", Label (opponent, "opponentName"));
		Set (matchmaker, "rankings", Enumerable.Range (0, 11).Select (i => {
			var badge = InactiveChild (opponent, "opponentRank" + i);
			Label (badge, "opponentRankLabel");
			return badge;
		}).ToArray ());
		showdown.matchmaking = matchmaker;

		PreMatch (root, table, fsm);
		var skill = Child (root, "FactionSkill", typeof (FactionSkillController)).GetComponent<FactionSkillController> ();
		skill.factionSkillCard = factionSkillCards.Select (id => Resources.Load<GameObject> ("Cards/Card" + id)).ToArray ();
		skill.cardSlot = Child (board, "factionSkillSlot", typeof (UIWidget)).transform;
		Emoji (board);
		return matchmaker;
	}

	/// <summary>
	/// A team's six slots, 0 to 2 in front and 3 to 5 behind, each with its bars, highlights and equipment icon, and
	/// NGUI's press, drag and release on it wired as the scene wires them.
	/// </summary>
	static Slot[] Team (GameObject parent, int team)
	{
		var side = Child (parent, "T" + team);
		var slots = new Slot[6];
		for (int i = 0; i < 6; i++) {
			var slot = slots [i] = Child (side, "Slot" + i, typeof (BoxCollider), typeof (Slot), typeof (UIEventTrigger)).GetComponent<Slot> ();
			slot.teamID = team;
			slot.isMine = team == 1;
			// The slots a hero here may swap with: beside it in its row and across the rows.
			slot.possibleSwipeID = Enumerable.Range (0, 6).Where (j => j != i && (j / 3 == i / 3 && System.Math.Abs (j - i) == 1 || System.Math.Abs (j - i) == 3)).ToArray ();
			// The life bars, and the attack bars on the canvas that hides them.
			var canvas = Child (slot.gameObject, "attackCanvas", typeof (Canvas));
			Set (slot, "attackCanvas", canvas.GetComponent<Canvas> ());
			foreach (var bar in new[] { "lifeUI", "lifeUICircle", "attackUI", "attackUICircle" }) {
				Set (slot, bar, new[] { Child (bar.StartsWith ("life") ? slot.gameObject : canvas, bar, typeof (Image)).GetComponent<Image> () });
			}
			foreach (var feedback in new[] { "mouseOverEffect", "swapFeedback", "cardFeedback", "negativeCardFeedback" }) {
				Set (slot, feedback, InactiveChild (slot.gameObject, feedback));
			}
			slot.equipment = InactiveChild (slot.gameObject, "equipment", typeof (Image), typeof (Animator)).GetComponent<Image> ();
			slot.equipmentAnimator = slot.equipment.GetComponent<Animator> ();
			var trigger = slot.GetComponent<UIEventTrigger> ();
			EventDelegate.Set (trigger.onPress, slot.Press);
			EventDelegate.Set (trigger.onRelease, slot.Release);
			EventDelegate.Set (trigger.onDragOver, slot.MouseOver);
			EventDelegate.Set (trigger.onDragOut, () => slot.OnMouseOut (null));
		}
		return slots;
	}

	// The hand: five card slots (a tap on an empty one draws), the card shown to the opponent and its history, and
	// the description of the card picked.
	static DeckManager Hand (GameObject root, GameObject board, GameObject prefabs, ActionPointsHandler ap)
	{
		var deck = Child (root, "Deck", typeof (PhotonView), typeof (DeckManager)).GetComponent<DeckManager> ();
		deck.apHandler = ap;
		var hand = Child (board, "CardSlots");
		Set (deck, "cardsSlots", Enumerable.Range (0, 5).Select (i => Child (hand, "cardSlot" + i, typeof (UIWidget), typeof (UIButton))).ToArray ());
		var visual = CardVisual (Child (prefabs, "CardVisual"));
		visual.gameObject.AddComponent<UISprite> ();
		Set (deck, "cardVisual", visual.gameObject);
		Set (deck, "cardHistory", Child (prefabs, "CardHistory", typeof (UISprite)));
		Set (deck, "historyGrid", Child (Child (deck.gameObject, "History"), "historyGrid", typeof (UIGrid)).GetComponent<UIGrid> ());
		var description = InactiveChild (deck.gameObject, "descriptionBox");
		Set (deck, "descriptionBox", description);
		Set (deck, "cardTitle", Label (description, "cardTitle"));
		var effects = Enumerable.Range (0, 4).Select (i => Child (description, "effect" + i)).ToArray ();
		Set (deck, "effectObjs", effects);
		Set (deck, "effectValues", effects.Select (effect => Label (effect, effect.name + "Value")).ToArray ());
		Set (deck, "effectIcons", effects.Select (effect => Child (effect, effect.name + "Icon", typeof (UISprite)).GetComponent<UISprite> ()).ToArray ());
		return deck;
	}

	// The result: the victory and defeat panels with their coins, the coin counter, the ad that doubles the reward and
	// the close button; the event battle's score panel with its ad too; the duel and timeout titles.
	static VictoryShowdown Result (GameObject root)
	{
		var showdown = Child (root, "Result", typeof (VictoryShowdown)).GetComponent<VictoryShowdown> ();
		var go = showdown.gameObject;
		foreach (var panel in new[] { "draw", "opponentLeftWarning" }) {
			Set (showdown, panel, InactiveChild (go, panel));
		}
		// The event battle's score, shown in place of the coins.
		var score = InactiveChild (go, "scorePanel");
		Set (showdown, "scorePanel", score);
		Set (showdown, "scoreLabel", Label (score, "scoreLabel"));
		PopupButton (score, "btnClose", showdown, "CloseMatch");
		showdown.duelLabel = InactiveChild (go, "duelLabel", typeof (UILabel));
		showdown.timeoutLabel = InactiveChild (go, "timeoutLabel", typeof (UILabel));
		var panels = new[] { showdown.victory = InactiveChild (go, "victory"), showdown.defeat = InactiveChild (go, "defeat") };
		Set (showdown, "winCoins", Coins (panels [0]));
		Set (showdown, "defeatCoins", Coins (panels [1]));
		Set (showdown, "coinsTarget", panels.Select (panel => Child (panel, "coinsTarget").transform).ToArray ());
		Set (showdown, "labelsCoin", panels.Select (panel => Label (panel, "coinsLabel")).ToArray ());
		Set (showdown, "adButtons", panels.Append (score).Select (panel => {
			var ad = PopupButton (panel, "btnWatchAd", showdown, "WatchAd");
			ad.AddComponent<UIWidget> ();
			return ad;
		}).ToArray ());
		foreach (var panel in panels) {
			PopupButton (panel, "btnClose", showdown, "CloseMatch");
		}
		return showdown;
	}

	static Transform[] Coins (GameObject panel)
	{
		return Enumerable.Range (0, 10).Select (i => InactiveChild (panel, "coin" + i).transform).ToArray ();
	}

	// The pre-match banners: each side's name and faction, or the event's banner on top.
	static void PreMatch (GameObject root, TableController table, MatchFSM fsm)
	{
		var preMatch = Child (root, "PreMatch", typeof (PreMatchPanel)).GetComponent<PreMatchPanel> ();
		Set (preMatch, "tableController", table);
		Set (preMatch, "matchFSM", fsm);
		var panel = Child (preMatch.gameObject, "prematchPanel", typeof (UIPanel));
		Set (preMatch, "prematchPanel", panel);
		var container = InactiveChild (panel, "container");
		Set (preMatch, "container", container);
		// The event battle's banner takes the top player's place.
		Set (preMatch, "eventWidget", InactiveChild (container, "eventWidget", typeof (UIWidget)).GetComponent<UIWidget> ());
		foreach (var side in new[] { "top", "bottom" }) {
			var banner = Child (container, side + "PlayerWidget", typeof (UIWidget));
			Set (preMatch, side + "PlayerWidget", banner.GetComponent<UIWidget> ());
			Set (preMatch, side + "PlayerName", Label (banner, side + "PlayerName"));
			Set (preMatch, side + "PlayerIcon", Child (banner, side + "PlayerIcon", typeof (UISprite)).GetComponent<UISprite> ());
		}
		Set (preMatch, "factionColors", factionColors);
	}

	// The emoji button opens the box of emojis; a chosen one shows in the player's bubble.
	static void Emoji (GameObject parent)
	{
		var emoji = Child (parent, "Emoji", typeof (PhotonView), typeof (EmojiHandler)).GetComponent<EmojiHandler> ();
		PopupButton (emoji.gameObject, "btnEmoji", emoji, "ShowEmojiBox");
		var box = InactiveChild (emoji.gameObject, "emojiBox", typeof (UIWidget));
		Set (emoji, "emojiBox", box);
		var names = new[] { "emoji_happy", "emoji_angry", "emoji_sad", "emoji_gg" };
		Set (emoji, "btnEmojis", names.Select (name => Child (box, name, typeof (UIButton)).GetComponent<UIButton> ()).ToArray ());
		Set (emoji, "emojiSpriteNames", names);
		foreach (var side in new[] { "player", "opponent" }) {
			var bubble = InactiveChild (emoji.gameObject, side + "Emoji");
			Set (emoji, side + "Emoji", bubble);
			Set (emoji, "sprite" + char.ToUpper (side [0]) + side.Substring (1) + "Emoji", Child (bubble, "sprite", typeof (UISprite)).GetComponent<UISprite> ());
		}
	}
}
