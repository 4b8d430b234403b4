/*
 * Deals damage or healing to target slots. DoAction either hands off to the target hero's own
 * attack when useHeroAttack is set, or runs DoAttack. DoAttack walks attackOrder in order, picks
 * targets again for each entry, applies every hit of that entry at once, then waits
 * delayBetweenAttacks before the next entry. At the end it raises onActionEnd and, when
 * destroyWhenDone is set and the handler is human-driven, destroys its own GameObject.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ActionDamage : BaseAction
{
    [System.Serializable]
    public class AttackOrder
    {
        public int value;
        public AttackType type;
        public TeamType teamType;
        public Modifier modifier;
        public TargetType targetType;
        public string[] specialModifiers;
    }

    public bool useHeroAttack;
    public AttackOrder[] attackOrder;
    public float delayBetweenAttacks;
    private List<Slot> targets;

    public bool destroyWhenDone;

    public override void Awake()
    {
        onActionStart += DoAction;
        base.Awake();

        targets = new List<Slot>();
    }

    public void DoAction(Slot slot)
    {
        targetSlot = slot;

        if (!useHeroAttack)
        {
            StartCoroutine(DoAttack());
        }
        else
        {
            // On this path onActionEnd is not raised here; the action ends with AttackNow and the
            // optional self-destroy.
            HeroAttack();
        }
    }

    private void HeroAttack()
    {
        targetSlot.heroController.AttackNow();

        if (destroyWhenDone)
        {
            if (actionHandler.isHuman)
            {
                Destroy(gameObject);
            }
        }
    }

    public IEnumerator DoAttack()
    {
        foreach(AttackOrder ao in attackOrder)
        {
            targets.Clear();
            targets = GetTargets(ao.teamType, ao.targetType);

            foreach (Slot target in targets)
            {
                EffectType effect = EffectType.NORMAL;

                if (hasVisualEffect)
                {
                    ShowVisualEffect(target, delayBetweenAttacks);
                }

                int damage;

                if (ao.modifier != Modifier.SPECTRAL)
                {
                    // Example: value 10, a total resistance of 1.5 for the modifier and
                    // levelModifier 1.2 give floor(18.0) = 18. SPECTRAL skips resistance, so the
                    // same hit gives floor(12.0) = 12 and is tagged as a spectral effect.
                    damage = Mathf.FloorToInt(ao.value * target.heroController.heroModel.GetTotalResistence(ao.modifier) * levelModifier);
                }
                else
                {
                    effect = EffectType.SPECTRAL;
                    damage = Mathf.FloorToInt((ao.value * levelModifier));
                }

                if (ao.type == AttackType.PHYSICAL)
                {
                    target.heroController.DamageHp(damage, false, false, effect);
                }
                else
                {
                    target.heroController.HealHp(Mathf.FloorToInt(ao.value * levelModifier));
                }
            }
            // The wait follows every entry, the last included, so onActionEnd fires one delay
            // after the final hits.
            yield return new WaitForSeconds(delayBetweenAttacks);
        }
        if (onActionEnd != null)
            onActionEnd();

        if (destroyWhenDone)
        {
            if (actionHandler.isHuman)
            {
                Destroy(gameObject);
            }
        }
    }

    /// <summary>
    /// Scales by levelModifier once, as DoAttack does for physical attacks.
    /// </summary>
    public int GetDamageValue(AttackOrder attack, HeroModel hero, Modifier modifier)
    {
        int damage;

        damage = attack.value;         
        damage = Mathf.FloorToInt(damage * hero.GetTotalResistence(modifier) * levelModifier);  

        return damage;
    }
}
