// The battle's content in Resources: the Photon prefabs "GuildPlayer" and "HeroView", the AI opponents
// "IA_Player_*" (a plain team and deck of ids each), the conditions and equipment the cards and the AI name, the
// actions each card carries as its data and description say, and each hero's attack.
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
	// The AI's teams: a faction, six hero ids and a deck of card ids.
	static readonly (Faction faction, int[] heroes, int[] deck)[] aiTeams = {
		(Faction.RED, new[] { 2, 8, 14, 4, 10, 6 }, new[] { 1, 3, 4, 8, 12, 6, 2, 11 }),
		(Faction.BLUE, new[] { 5, 11, 16, 3, 9, 15 }, new[] { 4, 5, 7, 3, 12, 2, 13, 9 }),
	};
	static readonly string[] aiNames = { "Orc Chief", "Goblin King", "Dark Knight" };

	static void BattleContent ()
	{
		Resources.Register ("GuildPlayer", () => new GameObject ("GuildPlayer", typeof (PhotonView), typeof (GuildPlayer)));
		Resources.Register ("HeroView", HeroViewPrefab);
		AIOpponent ("IA_Player_VeryEasy", IADifficulty.EASY, 3, 5, false);
		AIOpponent ("IA_Player_Easy", IADifficulty.EASY, 2, 4, false);
		AIOpponent ("IA_Player_Medium", IADifficulty.MEDIUM, 1.5f, 3, true);
		AIOpponent ("IA_Player_Hard", IADifficulty.HARD, 1, 2, true);
		AIOpponent ("IA_Player_Tutorial", IADifficulty.EASY, 3, 5, false);

		// Each second a burn or poison hurts for its damage, and a stun stops the attacks, for `duration` seconds.
		foreach (var (name, type, duration, damage) in new[] { ("Burn", eCondition.BURN, 3, 5), ("Poison", eCondition.POISON, 5, 3), ("Stun", eCondition.STUN, 3, 0) }) {
			Resources.Register ("Conditions/" + name, () => {
				var condition = (Condition) new GameObject (name).AddComponent (typeof (Condition).Assembly.GetType (name));
				condition.conditionTypeID = (int) type;
				Set (condition, "duration", duration);
				return damage > 0 ? Set (condition, "damage", damage).gameObject : condition.gameObject;
			});
		}
		// The shield: three points of armour at once, broken by the first hit that gets through.
		Resources.Register ("Equipments/Shield", () => {
			var shield = new GameObject ("Shield").AddComponent<Equipment> ();
			shield.equipmentID = 1;
			shield.itemDurability = 1;
			shield.breakCondition = EquipmentBreakType.DAMAGE_TAKEN;
			shield.statsChanges = new[] { new Equipment.StatsChanges { stat = AdaptableStats.ARMOR, valueModifier = 3 } };
			return shield.gameObject;
		});
	}

	static GameObject HeroViewPrefab ()
	{
		var go = new GameObject ("HeroView", typeof (PhotonView), typeof (HeroModel), typeof (HeroController), typeof (HeroView));
		var model = go.GetComponent<HeroModel> ();
		var view = go.GetComponent<HeroView> ();
		go.GetComponent<HeroController> ().heroModel = view.heroModel = model;
		go.GetComponent<HeroController> ().heroView = view;
		view.swapSFX = new AudioClip[1];
		// The hero's equipment sprite is state the prefab leaves empty; a destroyed sprite is Unity's null.
		model.equipmentSprite = new Sprite ();
		Object.Destroy (model.equipmentSprite);
		return go;
	}

	static void AIOpponent (string name, IADifficulty difficulty, float minDelay, float maxDelay, bool shielded, (Faction faction, int[] heroes, int[] deck)[] teams = null)
	{
		teams = teams ?? aiTeams;
		Resources.Register (name, () => {
			var ai = new GameObject (name, typeof (IAController), typeof (IAModel));
			var controller = ai.GetComponent<IAController> ();
			controller.difficulty = difficulty;
			controller.minDelay = minDelay;
			controller.maxDelay = maxDelay;
			controller.equipmentModifier = shielded ? new[] { Resources.Load<Equipment> ("Equipments/Shield") } : new Equipment[0];
			var model = ai.GetComponent<IAModel> ();
			model.playerName = aiNames;
			model.configuration = teams.Select (team => new IAModel.IATeam {
				faction = team.faction, heroListID = team.heroes, deck = team.deck.Select (id => Resources.Load<GameObject> ("Cards/Card" + id)).ToArray ()
			}).ToArray ();
			// The AI's cards are laid under the parent of these slots, which gives them their size.
			var cards = Child (ai, "Cards", typeof (UIWidget));
			model.cardSlots = Enumerable.Range (0, teams.Max (team => team.deck.Length)).Select (i => Child (cards, "cardSlot" + i).transform).ToArray ();
			return ai;
		});
	}

	/// <summary>
	/// A card prefab's play: it is dragged (CardViewController) and runs its actions (ActionHandler), as its data
	/// (cardType, teamTarget, targetType) and its description say.
	/// </summary>
	static void CardActions (GameObject card, int cardID)
	{
		card.AddComponent<UIWidget> ();
		card.AddComponent<BoxCollider> ();
		card.AddComponent<CardViewController> ();
		card.AddComponent<ActionHandler> ();
		var visual = CardVisual (new GameObject ("ActionCardVisual"));
		visual.gameObject.AddComponent<UISprite> ();
		Set (card.GetComponent<CardModel> (), "cardVisual", visual);
		switch (cardID) {
		case 1: // Fireball: burns one enemy
			Damage (card, 10, AttackType.PHYSICAL, TeamType.ENEMY, TargetType.FRONT);
			Give<ActionCondition> (card, "Conditions/Burn", TeamType.ENEMY, TargetType.FRONT);
			break;
		case 2: // Healing: heals every ally
			Damage (card, 15, AttackType.HEAL, TeamType.ALLY, TargetType.ALL_TEAM);
			break;
		case 3: // Arrow Rain: hits every enemy
			Damage (card, 8, AttackType.PHYSICAL, TeamType.ENEMY, TargetType.ALL_TEAM);
			break;
		case 4: // Strike: hits one enemy
			Damage (card, 15, AttackType.PHYSICAL, TeamType.ENEMY, TargetType.FRONT);
			break;
		case 5: // Stun: stuns one enemy
			Give<ActionCondition> (card, "Conditions/Stun", TeamType.ENEMY, TargetType.FRONT);
			break;
		case 6: // Poison: poisons one enemy
			Give<ActionCondition> (card, "Conditions/Poison", TeamType.ENEMY, TargetType.FRONT);
			break;
		case 7: // Shield: gives armour to one ally
			Give<ActionEquipment> (card, "Equipments/Shield", TeamType.ALLY, TargetType.FRONT);
			break;
		case 8: // Thunderbolt: hits a random enemy
			Damage (card, 20, AttackType.PHYSICAL, TeamType.ENEMY, TargetType.RANDOM, Modifier.SPELL);
			break;
		case 9: // Blessing: heals and protects allies (clears their conditions)
			Damage (card, 10, AttackType.HEAL, TeamType.ALLY, TargetType.ALL_TEAM);
			var cleanse = card.AddComponent<ActionRemoveCondition> ();
			cleanse.conditionsTypeIDs = new[] { (int) eCondition.POISON, (int) eCondition.FREEZE, (int) eCondition.BURN, (int) eCondition.STUN };
			cleanse.teamTarget = TeamType.ALLY;
			cleanse.targetType = TargetType.ALL_TEAM;
			break;
		case 10: // Meteor: burns every enemy
			Damage (card, 12, AttackType.PHYSICAL, TeamType.ENEMY, TargetType.ALL_TEAM);
			Give<ActionCondition> (card, "Conditions/Burn", TeamType.ENEMY, TargetType.ALL_TEAM);
			break;
		case 11: // Backstab: hits one enemy in the back row
			Damage (card, 20, AttackType.PHYSICAL, TeamType.ENEMY, TargetType.BACK, Modifier.PIERCING);
			break;
		case 12: // Wolf: a wolf bites one enemy
			Damage (card, 18, AttackType.PHYSICAL, TeamType.ENEMY, TargetType.FRONT);
			break;
		default: // Excalibur: the king's sword strikes one enemy
			Damage (card, 30, AttackType.PHYSICAL, TeamType.ENEMY, TargetType.FRONT, Modifier.SPECTRAL);
			break;
		}
		foreach (var action in card.GetComponents<BaseAction> ()) {
			action.isCardLevel = true;
		}
	}

	static void Damage (GameObject card, int value, AttackType type, TeamType team, TargetType target, Modifier modifier = Modifier.NONE)
	{
		card.AddComponent<ActionDamage> ().attackOrder = new[] {
			new ActionDamage.AttackOrder { value = value, type = type, teamType = team, targetType = target, modifier = modifier }
		};
	}

	// A condition (ActionCondition) or an equipment (ActionEquipment) given to the targets.
	static void Give<T> (GameObject card, string prefab, TeamType team, TargetType target) where T : BaseAction
	{
		var action = card.AddComponent<T> ();
		Set (action, action is ActionCondition ? "conditions" : "equipment", new[] { Resources.Load<GameObject> (prefab) });
		Set (action, "teamTarget", team);
		Set (action, "targetType", target);
	}

	/// <summary>
	/// A hero prefab's attack: one hit on the enemy in front, with a visual that goes away after a second, and the
	/// model its animations play on.
	/// </summary>
	static void HeroAttackOf (GameObject hero)
	{
		var attack = hero.AddComponent<HeroAttack> ();
		attack.attackOrder = new[] {
			new HeroAttack.AttackOrder { type = AttackType.DAMAGE, teamType = TeamType.ENEMY, targetType = TargetType.FRONT }
		};
		var visual = new GameObject ("attackVisual").AddComponent<DestroyOnTime> ();
		visual.TimeToDestroy = 1;
		visual.onlyDisable = false;
		attack.attackVisual = visual.gameObject;
		Child (hero, "model", typeof (Animator));
	}
}
