/*
 * Marks the hero stunned for a number of one-second ticks after first removing one other stun on
 * the hero, and ends by clearing the flag and destroying itself.
 */
using System.Collections;
using UnityEngine;

public class Stun : Condition
{
	public int duration;
	private int m_duration;

	public override void Start ()
	{
		m_duration = duration;
		doEffect += StartStun;
		base.Start ();
	}

	private void StartStun ()
	{
		StartCoroutine (DoStun ());
	}

	private IEnumerator DoStun ()
	{
		// The STUN type is matched against other conditions; only the first match is removed, leaving
		// this one in place.
		foreach (Condition other in hero.conditions) {
			if (other.conditionTypeID == (int)eCondition.STUN && other.conditionID != conditionID) {
				controller.RemoveCondition (other.conditionID);
				break;
			}
		}
		transform.parent = hero.heroApperance.transform;
		transform.localPosition = Vector3.zero;
		hero.isStunned = true;
		if (hero.stunTickTime != 0) {
			// Integer division: duration 5 with stunTickTime 2 gives 2 ticks, and a result of 0 or
			// 1 becomes 1.
			m_duration = duration / hero.stunTickTime;
		}
		if (m_duration <= 1) {
			m_duration = 1;
		}
		while (m_duration > 0) {
			m_duration--;
			if (hero.hp <= 0) {
				StopStun ();
			}
			yield return new WaitForSeconds (1f);
		}
		StopStun ();
	}

	/// <summary>
	/// Public, so other code can end a stun early; it clears only the stun flag.
	/// </summary>
	public void StopStun ()
	{
		hero.isStunned = false;
		DestroyCondition ();
	}
}
