/*
 * An item attached to a hero that applies one effect when a chosen hero event fires and loses
 * durability on another chosen event. SetHero parents the item, and only on the owning client or
 * for an AI hero does SetupEvents subscribe the trigger and break handlers; an INSTANT trigger
 * fires at once. The break handlers count durability down, and OnItemBroken asks the controller to
 * remove the item. EndEffect reverts immunity and attack changes, unsubscribes, and destroys the
 * object. SetLevel has to run before SetHero if an INSTANT effect is to use the new level and
 * durability.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Equipment : MonoBehaviour
{
	public EquipmentEffectTrigger equipmentTrigger;
	public EquipmentEffectType equipmentEffect;
	public bool ResetAttackCycle;
	public EquipmentBreakType breakCondition;
	public TeamType teamTarget;
	public TargetType targetType;
	public float itemDurability;
	public HeroModel heroModel;
	public HeroController heroController;
	[Tooltip ("Only works with type: APPLY_CONDITION")]
	public GameObject[] condition;
	[Tooltip ("Only works with type: CHANGE_ATTACK_MODIFIER")]
	public Modifier attackModifier;
	public int equipmentID;
	private bool isBroken;
	public bool unbreakable;
	public int level;
	public float durabilityPerLevel;
	public Action onLevelSet;
	public StatsChanges[] statsChanges;
	public bool keepEquippedItens;
	public Sprite sprite;
	[Tooltip ("Only works with type: TRIGGER_BOOST_STAT")]
	public int maxStack = 1;
	[HideInInspector]
	public int stack = 1;
	public float levelModifier = 1f;

	public void SetHero (HeroController controller)
	{
		heroController = controller;
		heroModel = heroController.heroModel;
		transform.parent = heroController.transform;
		if (stack <= 0) {
			stack = 1;
		}
		// On other clients the item is parented but left without event handlers.
		if (controller.isMine || !controller.heroModel.isHuman) {
			SetupEvents ();
		}
	}

	public void SetLevel (int newLevel)
	{
		level = newLevel;
		// The modifier here is level / 10, so level 5 gives 0.5, unlike the 1 + level / 10 used by
		// Condition.
		levelModifier = newLevel / 10f;
		// Each call adds to the current durability, so repeated calls stack: 10 durability with 2
		// per level at level 3 gives 16, and a second call gives 22.
		itemDurability = itemDurability + durabilityPerLevel * level;
		if (onLevelSet != null) {
			onLevelSet.Invoke ();
		}
	}

	private void SetupEvents ()
	{
		switch (equipmentTrigger) {
		case EquipmentEffectTrigger.BLOCK:
			heroModel.OnAttackBlock += StartEquipmentEffect;
			break;
		case EquipmentEffectTrigger.DAMAGE_TAKEN:
			heroModel.onHeroDamaged += StartEquipmentEffect;
			break;
		case EquipmentEffectTrigger.HERO_ATTACKED:
			heroModel.onHeroAttacked += EquipEffectTargeted;
			break;
		case EquipmentEffectTrigger.INSTANT:
			// Null is passed because the effect works on this item's own hero.
			StartEquipmentEffect (null);
			break;
		case EquipmentEffectTrigger.NEXT_ATTACK_START:
			heroModel.onAttackStart += StartEquipmentEffect;
			break;
		case EquipmentEffectTrigger.NEXT_ATTACK_END:
			heroModel.onAttackEnd += StartEquipmentEffect;
			break;
		case EquipmentEffectTrigger.ON_CRITICAL:
			heroModel.onCriticalDamage += StartEquipmentEffect;
			break;
		}
		switch (breakCondition) {
		case EquipmentBreakType.ATTACK:
			heroModel.onAttackEnd += OnAttack;
			break;
		case EquipmentBreakType.DAMAGE_TAKEN:
			heroModel.onHeroDamaged += OnDamageTaken;
			break;
		case EquipmentBreakType.BLOCK:
			heroModel.OnAttackBlock += OnDefense;
			break;
		case EquipmentBreakType.TIMED:
			// For TIMED items, durability is counted down in seconds.
			StartCoroutine (StartTimer ());
			break;
		case EquipmentBreakType.HERO_ATTACKED:
			heroModel.onHeroAttacked += OnHeroAttacked;
			break;
		}
	}

	private void StartEquipmentEffect (HeroModel newHeroModel = null)
	{
		if (isBroken) {
			return;
		}
		// The attack cycle resets before the durability check, so it still happens once durability
		// is spent.
		if (ResetAttackCycle) {
			heroController.ResetAttackCycle ();
		}
		if (itemDurability <= 0f) {
			return;
		}
		foreach (StatsChanges change in statsChanges) {
			// Only ARMOR changes are applied, and each trigger adds valueModifier plus the floored
			// level modifier again (level 15 adds 1), so armor grows with every trigger.
			if (change.stat == AdaptableStats.ARMOR) {
				heroModel.armor += change.valueModifier + Mathf.FloorToInt (levelModifier);
			}
		}
		switch (equipmentEffect) {
		case EquipmentEffectType.IMMUNITY:
			heroModel.isImmune = true;
			break;
		case EquipmentEffectType.APPLY_CONDITION_SELF:
			foreach (GameObject conditionPrefab in condition) {
				heroController.InsertCondition (conditionPrefab.name, level);
			}
			break;
		case EquipmentEffectType.APPLY_CONDITION_TARGET:
			foreach (GameObject conditionPrefab in condition) {
				// Every listed condition goes to every target that GetTargets returns.
				foreach (Slot target in GetTargets (teamTarget, targetType)) {
					Debug.Log ("Adding Condition" + target.heroModel.name + " " + conditionPrefab.name);
					target.heroController.InsertCondition (conditionPrefab.name, level);
				}
			}
			break;
		case EquipmentEffectType.CHANGE_ATTACK_MODIFIER:
			heroModel.heroAttack.ChangeAttackType (attackModifier);
			break;
		case EquipmentEffectType.DO_ACTION:
			// Needs an ActionHandler on the same object; an ALLY team target passes true and
			// anything else passes false, with this hero's slot.
			GetComponent<ActionHandler> ().isHuman = heroModel.isHuman;
			if (teamTarget == TeamType.ALLY) {
				GetComponent<ActionHandler> ().StartAction (true, heroModel.slot);
			} else {
				GetComponent<ActionHandler> ().StartAction (false, heroModel.slot);
			}
			break;
		case EquipmentEffectType.TRIGGER_BOOST_STAT:
			// Capped at maxStack, so with maxStack 3 the stack goes 1, 2, 3 and then stays at 3.
			if (stack < maxStack) {
				stack++;
			}
			break;
		}
	}

	/// <summary>
	/// Variant for HERO_ATTACKED, where DO_ACTION aims at the hero passed in by the event.
	/// </summary>
	private void EquipEffectTargeted (HeroModel targetedModel)
	{
		if (isBroken) {
			return;
		}
		if (ResetAttackCycle) {
			heroController.ResetAttackCycle ();
		}
		if (itemDurability <= 0f) {
			return;
		}
		// Stat changes are not applied on this path, unlike in StartEquipmentEffect.
		switch (equipmentEffect) {
		case EquipmentEffectType.IMMUNITY:
			heroModel.isImmune = true;
			break;
		case EquipmentEffectType.APPLY_CONDITION_SELF:
			foreach (GameObject conditionPrefab in condition) {
				heroController.InsertCondition (conditionPrefab.name, level);
			}
			break;
		case EquipmentEffectType.APPLY_CONDITION_TARGET:
			foreach (GameObject conditionPrefab in condition) {
				foreach (Slot target in GetTargets (teamTarget, targetType)) {
					Debug.Log ("Adding Condition" + target.heroModel.name + " " + conditionPrefab.name);
					target.heroController.InsertCondition (conditionPrefab.name, level);
				}
			}
			break;
		case EquipmentEffectType.CHANGE_ATTACK_MODIFIER:
			heroModel.heroAttack.ChangeAttackType (attackModifier);
			break;
		case EquipmentEffectType.DO_ACTION:
			GetComponent<ActionHandler> ().isHuman = heroModel.isHuman;
			if (teamTarget == TeamType.ALLY) {
				GetComponent<ActionHandler> ().StartAction (true, targetedModel.slot);
			} else {
				GetComponent<ActionHandler> ().StartAction (false, targetedModel.slot);
			}
			break;
		case EquipmentEffectType.TRIGGER_BOOST_STAT:
			if (stack < maxStack) {
				stack++;
			}
			break;
		}
	}

	public void EndEffect ()
	{
		// Uses the same guard as SetHero, so it only unsubscribes what was subscribed; an INSTANT
		// trigger has nothing to unsubscribe.
		if (heroModel.isMine || !heroModel.isHuman) {
			switch (equipmentEffect) {
			case EquipmentEffectType.IMMUNITY:
				heroModel.isImmune = false;
				break;
			case EquipmentEffectType.CHANGE_ATTACK_MODIFIER:
				heroModel.heroAttack.ResetAttack ();
				break;
			}
			switch (equipmentTrigger) {
			case EquipmentEffectTrigger.BLOCK:
				heroModel.OnAttackBlock -= StartEquipmentEffect;
				break;
			case EquipmentEffectTrigger.DAMAGE_TAKEN:
				heroModel.onHeroDamaged -= StartEquipmentEffect;
				break;
			case EquipmentEffectTrigger.NEXT_ATTACK_START:
				heroModel.onAttackStart -= StartEquipmentEffect;
				break;
			case EquipmentEffectTrigger.NEXT_ATTACK_END:
				heroModel.onAttackEnd -= StartEquipmentEffect;
				break;
			case EquipmentEffectTrigger.ON_CRITICAL:
				heroModel.onCriticalDamage -= StartEquipmentEffect;
				break;
			}
			switch (breakCondition) {
			case EquipmentBreakType.ATTACK:
				heroModel.onAttackEnd -= OnAttack;
				break;
			case EquipmentBreakType.DAMAGE_TAKEN:
				heroModel.onHeroDamaged -= OnDamageTaken;
				break;
			case EquipmentBreakType.HERO_ATTACKED:
				heroModel.onHeroAttacked -= OnHeroAttacked;
				break;
			case EquipmentBreakType.BLOCK:
				heroModel.OnAttackBlock -= OnDefense;
				break;
			case EquipmentBreakType.TIMED:
				StopCoroutine (StartTimer ());
				break;
			}
		}
		// This sits outside the guard; removing a delegate that was never added leaves a C# event
		// unchanged.
		if (equipmentTrigger == EquipmentEffectTrigger.HERO_ATTACKED) {
			heroModel.onHeroAttacked -= EquipEffectTargeted;
		}
		Destroy (gameObject);
	}

	private void OnAttack (HeroModel targetHeroModel)
	{
		// Costs one durability per finished attack, so with durability 3 the third attack breaks
		// the item.
		itemDurability--;
		if (itemDurability <= 0f) {
			OnItemBroken ();
		}
	}

	private void OnDefense (HeroModel targetHeroModel)
	{
		itemDurability--;
		if (itemDurability <= 0f) {
			OnItemBroken ();
		}
	}

	private void OnDamageTaken (HeroModel targetHeroModel)
	{
		itemDurability--;
		if (itemDurability <= 0f) {
			OnItemBroken ();
		}
	}

	private void OnHeroAttacked (HeroModel model)
	{
		itemDurability--;
		if (itemDurability <= 0f) {
			OnItemBroken ();
		}
	}

	public void OnItemBroken ()
	{
		// An unbreakable item stays equipped at zero durability, but StartEquipmentEffect then
		// skips its effect.
		if (unbreakable) {
			return;
		}
		heroController.RemoveEquipment (equipmentID);
	}

	private IEnumerator StartTimer ()
	{
		// Durability is read as seconds, so 2.0 takes about 20 steps of 0.1 s.
		while (itemDurability > 0f) {
			yield return new WaitForSeconds (0.1f);
			itemDurability -= 0.1f;
			if (itemDurability <= 0f) {
				OnItemBroken ();
			}
		}
	}

	public List<Slot> GetTargets (TeamType teamTarget = TeamType.ENEMY, TargetType targetType = TargetType.FRONT)
	{
		bool isAlly = false;
		if (teamTarget == TeamType.ALLY) {
			isAlly = true;
		}
		// NONE reuses the targets the hero's attack already holds; every other type asks
		// TargetManager, starting from this hero's slot. The parameters hide the fields of the
		// same name, so a call with no arguments gets ENEMY and FRONT rather than the item's own
		// settings.
		if (targetType == TargetType.NONE) {
			return heroModel.heroAttack.targets;
		}
		return TargetManager.GetTargets (targetType, isAlly, heroController.heroModel.SlotID, true, heroModel.isHuman);
	}

	[Serializable]
	public class StatsChanges
	{
		public int valueModifier;
		public AdaptableStats stat;
		public float valuePerLevel;
		public float multiplierPerLevel;
		public float valueMultiplier = 1f;

		public Resistence GetAsResistence ()
		{
			// Subtracts multiplierPerLevel from valueMultiplier and stores the result back, so
			// each call lowers it further: starting at 1 with a step of 0.1 gives 0.9, then 0.8.
			// valueModifier is cast to a Modifier.
			return new Resistence {
				reduction = (valueMultiplier -= multiplierPerLevel),
				attackModifier = (Modifier)valueModifier
			};
		}
	}
}
