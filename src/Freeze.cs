/*
 * Marks the hero frozen until its ticks run out, the hero takes damage or the hero dies, then
 * clears the flag and removes itself.
 */
using System.Collections;
using UnityEngine;

public class Freeze : Condition
{
	public int duration;
	private int m_duration;

	public override void Start ()
	{
		m_duration = duration;
		doEffect += StartFreeze;
		base.Start ();
	}

	private void StartFreeze ()
	{
		StartCoroutine (DoFreeze (null));
	}

	private IEnumerator DoFreeze (HeroModel heroModel = null)
	{
		transform.parent = hero.heroApperance.transform;
		transform.localPosition = Vector3.zero;
		hero.isFrozen = true;
		hero.onDeath += DestroyFreeze;
		// Any damage the hero takes ends the freeze early.
		hero.onHeroDamaged += DestroyFreeze;
		if (hero.freezeTickTime != 0) {
			// Integer division: duration 6 with freezeTickTime 2 gives 3 one-second ticks, and any
			// result below 1 is raised to 1.
			m_duration = duration / hero.freezeTickTime;
		}
		if (m_duration <= 1) {
			m_duration = 1;
		}
		while (m_duration > 0) {
			m_duration--;
			if (hero.hp <= 0) {
				DestroyFreeze (null);
			}
			yield return new WaitForSeconds (1f);
		}
		DestroyFreeze (null);
		DestroyCondition ();
	}

	private void DestroyFreeze (HeroModel heroModel = null)
	{
		doEffect -= StartFreeze;
		hero.isFrozen = false;
		doEffect -= StartFreeze;
		hero.onDeath -= DestroyFreeze;
		hero.onHeroDamaged -= DestroyFreeze;
		DestroyCondition ();
	}
}
