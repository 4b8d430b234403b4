/*
 * Base for timed hero effects: subclasses add handlers to doEffect before calling Start, which
 * runs them, and DestroyCondition notifies listeners and then destroys the object.
 */
using System;
using UnityEngine;

public class Condition : MonoBehaviour
{
	public int conditionTypeID;
	public int conditionID;
	public HeroModel hero;
	public Action doEffect;
	public HeroController controller;
	public Action onConditionDestroyed;
	public float levelModifier = 1f;

	public virtual void Start ()
	{
		if (doEffect != null) {
			doEffect.Invoke ();
		}
	}

	public void SetupLevel (int level)
	{
		// Level 3 gives a modifier of 1.3, and level 0 gives 1.
		levelModifier = 1f + level / 10f;
	}

	public void DestroyCondition ()
	{
		if (onConditionDestroyed != null) {
			onConditionDestroyed.Invoke ();
		}
		Destroy (gameObject);
	}
}
