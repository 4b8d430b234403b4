/*
 * Deals fire damage once a second for duration ticks, and removes itself when the ticks run out,
 * the hero swaps or the hero's hp reaches zero.
 */
using System.Collections;
using UnityEngine;

public class Burn : Condition
{
	public int duration;
	private int m_duration;
	public int damage;

	public override void Start ()
	{
		m_duration = duration;
		// The handler is attached before base.Start, which invokes doEffect, so the burn begins
		// during Start.
		doEffect += StartBurn;
		hero.onSwap += StopBurn;
		onConditionDestroyed += ConditionDestroyed;
		base.Start ();
	}

	private void StartBurn ()
	{
		StartCoroutine (DoBurn ());
	}

	private IEnumerator DoBurn ()
	{
		transform.parent = hero.heroApperance.transform;
		transform.localPosition = Vector3.zero;
		while (m_duration > 0) {
			m_duration--;
			int damageValue = Mathf.FloorToInt (damage * levelModifier);
			// The damage is floored twice: damage 10 at level 2 (modifier 1.2) gives 12, and fire
			// resistance 0.5 then gives 6.
			damageValue = Mathf.FloorToInt (damageValue * hero.GetTotalResistence (Modifier.FIRE));
			// Only the owning client, or the side running an AI hero, applies the damage.
			if (hero.isMine || !hero.isHuman) {
				controller.DamageHp (damageValue, false, false, EffectType.FIRE);
			}
			if (hero.hp <= 0) {
				hero.onSwap -= StopBurn;
				StopBurn ();
			}
			yield return new WaitForSeconds (1f);
		}
		StopBurn ();
	}

	private void ConditionDestroyed ()
	{
		doEffect -= StartBurn;
		hero.onSwap -= StopBurn;
	}

	private void StopBurn ()
	{
		ConditionDestroyed ();
		DestroyCondition ();
	}
}
