/*
 * Passes a scaled damage value to hero.SetHp once a second for duration ticks, then removes
 * itself.
 */
using System.Collections;
using UnityEngine;

public class Poison : Condition
{
	public int duration;
	private int m_duration;
	public int damage;
	public int maxStackSize = 3;

	public override void Start ()
	{
		m_duration = duration;
		doEffect += StartPoison;
		base.Start ();
	}

	private void StartPoison ()
	{
		StartCoroutine (DoPoison ());
	}

	private IEnumerator DoPoison ()
	{
		while (m_duration > 0) {
			int damageValue = damage;
			// Floored once: damage 10 with poison resistance 0.5 at level 2 (modifier 1.2) gives
			// 6.
			damageValue = Mathf.FloorToInt (damageValue * hero.GetTotalResistence (Modifier.POISON) * levelModifier);
			m_duration--;
			// Only the owning client, or the side running an AI hero, applies it.
			if (hero.isMine || !hero.isHuman) {
				hero.SetHp (damageValue, EffectType.POISON);
			}
			yield return new WaitForSeconds (1f);
		}
		if (hero.hp <= 0) {
			DestroyCondition ();
		}
		DestroyCondition ();
	}
}
