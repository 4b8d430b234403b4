/*
 * Runs a hero's attack as a coroutine. For each configured attack order it computes a base value,
 * asks TargetManager for target slots, plays visuals and sound, then applies damage, armor loss or
 * healing through each target's HeroController. GetDamageValue turns the base value into a final
 * number through block, critical and resistance steps. It reports block and critical back through
 * the isCritical and isBlock fields, which DoAttack reads right after the call. Start snapshots
 * each order's modifier so that ResetAttack can undo ChangeAttackType.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using com.zaltelio.standards;

public class HeroAttack : MonoBehaviour {
    /// <summary>
    /// GetDamageValue sets these two flags and DoAttack reads them. DoAttack clears both before
    /// every roll so that one target's result never carries over to the next.
    /// </summary>
    bool isCritical = false;
    bool isBlock = false;

    /// <summary>
    /// One step of an attack. For DAMAGE, the base value is ceil((valueModifier + attacker
    /// attackValue) * valueMultiplier). HEAL adds valueModifier and attackValue with no multiplier.
    /// A teamType of ALLY flips which side TargetManager picks.
    /// </summary>
    [System.Serializable]
	public class AttackOrder {
    	public int valueModifier;
        public float valueMultiplier = 1;
        public AttackType type;
        public Modifier modifier;
        public TargetType targetType;
        public TeamType teamType;
        public string[] specialModifiers;
	}

	public List<Slot> targets;
    public bool requireFrontTarget = true;

	public AttackOrder[] attackOrder;

	public bool holdAttack = true;
	public float delayBetweenAttacks;
	public bool animationForEveryAttack;

	public GameObject attackVisual, localAttackVisual;

    /// <summary>
    /// Start fills this in the same order as attackOrder, so ResetAttack can index both lists with
    /// the same i.
    /// </summary>
    List<Modifier> storedModifiers;

    public bool hasAction = false;
    public bool actionBeforeAttack = false;
    ActionHandler actionHandler;

    public AudioClip[] attackSFX;

    void Start () {
        storedModifiers = new List<Modifier>();

        if(hasAction)
            actionHandler = GetComponent<ActionHandler>();

		foreach(AttackOrder att in attackOrder) {
			storedModifiers.Add(att.modifier);
		}
	}

	/// <summary>
	/// isMine is replaced by attacker.heroModel.isMine. It decides which team array the targets
	/// come from and, together with attackerIsHuman, whether effects are applied here.
	/// </summary>
	public IEnumerator DoAttack(HeroController attacker, bool isMine) {
		var heroModel = attacker.heroModel;

		bool attackerIsHuman = attacker.heroModel.isHuman;
        isMine = attacker.heroModel.isMine;

        if(hasAction)
        actionHandler.isHuman = attackerIsHuman;

        heroModel.isAttacking = true;

        isCritical = false;
        isBlock = false;
        float pointBlankShotModifier = 1f;

        if (heroModel.onAttackStart != null) {
            heroModel.onAttackStart(heroModel);
        }

        for (int i=0; i<attackOrder.Length; i++)
        {
            // A hero in a back slot (SlotID 3 and up) only acts if it is ranged. Otherwise every
            // order is skipped along with its delay, and the coroutine goes straight to the final
            // wait and onAttackEnd.
            if (heroModel.SlotID >= 3 && heroModel.attackType != HeroAttackType.RANGED)
            {
                continue;
            }

            // This is checked before each order. A dead hero ends the coroutine here, so
            // onAttackEnd is not raised.
            if (heroModel.isDead)
            {
                yield break;
            }

            if (actionBeforeAttack && hasAction)
            {
                actionHandler.StartAction(true, attacker.heroModel.slot);
                yield return new WaitForSeconds(0.2f);
            }

            // Example: valueModifier 2, attackValue 5 and valueMultiplier 1.5 give 7 * 1.5 = 10.5,
            // which rounds up to 11.
            int baseDamage = Mathf.CeilToInt(((attackOrder[i].valueModifier + heroModel.attackValue) * attackOrder[i].valueMultiplier));

            yield return new WaitForSeconds(delayBetweenAttacks);

            bool isEnemyTarget = true;

            if (attackOrder[i].teamType == TeamType.ALLY)
            {
                isEnemyTarget = false;
            }

            // Both branches ask for the same logical side from opposite seats. For a mine
            // attacker, isEnemyTarget true selects the enemy array. Otherwise the flag is
            // inverted, so an enemy attacker aiming at enemies gets the ally array. A ranged hero
            // whose target type yields nothing falls back to the front slot of its column.
            if (isMine)
            {
                targets = TargetManager.GetTargets(attackOrder[i].targetType, isEnemyTarget, heroModel.SlotID, true);

                if (targets.Count <= 0 && heroModel.attackType == HeroAttackType.RANGED)
                {
                    targets = TargetManager.GetTargets(TargetType.FRONT, isEnemyTarget, heroModel.SlotID, true);

                    // That fallback halves damage for a ranged hero standing in a front slot. The
                    // value is not reset inside the loop, so it also applies to the remaining
                    // orders of this call.
                    if (attacker.heroModel.SlotID <= 2)
                    {
                        pointBlankShotModifier = 0.5f;
                    }
                }
            }
            else
            {
                targets = TargetManager.GetTargets(attackOrder[i].targetType, !isEnemyTarget, heroModel.SlotID, true);

                if (targets.Count <= 0 && heroModel.attackType == HeroAttackType.RANGED)
                {
                    targets = TargetManager.GetTargets(TargetType.FRONT, !isEnemyTarget, heroModel.SlotID, true);

                    if (attacker.heroModel.SlotID <= 2)
                    {
                        pointBlankShotModifier = 0.5f;
                    }
                }
            }

            attacker.AttackAnimation(attackOrder.Length, delayBetweenAttacks);

            if(attackSFX.Length > 0)
                 Singleton<SoundManager>.Instance.PlaySound(attackSFX[UnityEngine.Random.Range(0, attackSFX.Length)], 1);

			foreach (Slot t in targets) {

				if (attackVisual != null) {
                     Instantiate(attackVisual, t.heroModel.heroApperance.transform.position, Quaternion.identity);
                }
                if (localAttackVisual != null) {
                    localAttackVisual.SetActive(true);
                }
                 if (t.heroModel.onHeroAttacked != null) {
                    t.heroModel.onHeroAttacked(attacker.heroModel);
                }

                // Visuals and onHeroAttacked run for every target. However, a human attacker that
                // is not mine changes no hit points here.
                if (!isMine && attackerIsHuman)
                {
                    continue;
                }

                if (t.heroController == null) {
                    continue;
                }

				if (attackOrder[i].type == AttackType.DAMAGE)
                {
                    isBlock = false;
                    isCritical = false;

                    int dmgValue = GetDamageValue(baseDamage, t.heroController.heroModel, attackOrder[i].modifier, attacker.heroModel);

                    if (isCritical && attacker.heroModel.onCriticalDamage != null)
                    {
                        attacker.heroModel.onCriticalDamage(attacker.heroModel);
                    }

                    // Example: 16 damage under the front-row fallback becomes floor(16 * 0.5) = 8.
                    dmgValue = Mathf.FloorToInt(dmgValue * pointBlankShotModifier);

                    // Unless the modifier is SPECTRAL, any armor above zero sends the hit to
                    // DamageArmor. DamageArmor takes no damage value, so even a blocked hit for 0
                    // reaches the armor.
                    if (dmgValue >= 0) {
                        if (attackOrder[i].modifier == Modifier.SPECTRAL)
                        {
                            t.heroController.DamageHp(dmgValue, isCritical, isBlock, EffectType.SPECTRAL);
                        }
                        else if (t.heroController.heroModel.armor > 0)
                        {
                            t.heroController.DamageArmor();
                        }
                        else
                        {
                            t.heroController.DamageHp(dmgValue, isCritical, isBlock, EffectType.NORMAL);
                        }
                    }
                }
                else if (attackOrder[i].type == AttackType.HEAL) {
                    t.heroController.HealHp(attackOrder[i].valueModifier + heroModel.attackValue);
                }

			
                if (hasAction && !actionBeforeAttack)
                {
                    actionHandler.StartAction(true, attacker.heroModel.slot);
                }
            }
        }

        yield return new WaitForSeconds(delayBetweenAttacks);

        if (attacker.heroModel.isDead)
            yield break;

        if (heroModel.onAttackEnd != null) {
            heroModel.onAttackEnd(heroModel);
        }
    }

	/// <summary>
	/// Applies block, then critical, then resistance. A block returns 0 at once and skips the rest.
	/// Example: base 11 with a critical multiplier of 1.5 gives floor(16.5) = 16, and a total
	/// resistance of 0.8 then gives floor(12.8) = 12.
	/// </summary>
	public int GetDamageValue(int baseDamage, HeroModel targetModel, Modifier modifier, HeroModel attackerModel) {
        int value = baseDamage;

        // Do a Block check
        if(modifier != Modifier.PIERCING && targetModel.blockChance > 0)
        {
            // The integer Random.Range excludes its upper bound, so the roll runs from 0 to 99. It
            // blocks when the roll is at most blockChance, so a blockChance of 10 blocks on 11 of
            // the 100 values. PIERCING skips this check.
            int blockRoll = UnityEngine.Random.Range(0, 100);

            if(blockRoll <= targetModel.blockChance)
            {
                isBlock = true;
                return 0;
            }
        }

        // Do a Critical check
        if (modifier != Modifier.SPELL && attackerModel.criticalChance > 0)
        {
            // This uses the same roll rule as the block check. SPELL attacks skip it.
            int criticalRoll = UnityEngine.Random.Range(0, 100);

            if(criticalRoll <= attackerModel.criticalChance)
            {
                isCritical = true;
                value = Mathf.FloorToInt(value * attackerModel.criticalMultiplier);
            }
        }

        // SPECTRAL bypasses resistance. Flooring a whole number leaves it unchanged.
        if (modifier != Modifier.SPECTRAL)
        {
            value = Mathf.FloorToInt(value * targetModel.GetTotalResistence(modifier));
        }
        else
        {
            value = Mathf.FloorToInt(value);
        }

        return value;
	}

	/// <summary>
	/// Mirrors the skip rule at the top of DoAttack's loop: a hero in the back row can attack only
	/// if it is ranged.
	/// </summary>
	public bool CanAttack(HeroController attacker) {

        if (attacker.heroModel.SlotID >= 3 && attacker.heroModel.attackType != HeroAttackType.RANGED)
        {
            return false;
        }

		return true;
	}

	public void ChangeAttackType(Modifier modifier) {
	    foreach (AttackOrder att in attackOrder) {
	        att.modifier = modifier;
	    }
	}

	/// <summary>
	/// Assumes attackOrder still has the length it had in Start.
	/// </summary>
	public void ResetAttack() {
		for (int i = 0; i < attackOrder.Length; i++) {
	        attackOrder[i].modifier = storedModifiers[i];
	    }
	}
}
