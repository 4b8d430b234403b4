/*
 * Applies a list of condition prefabs, by name and at the action's level, to every slot picked by
 * team and target type, one prefab per step, then raises onActionEnd.
 */
using System.Collections;
using UnityEngine;

public class ActionCondition : BaseAction
{
    public override void Awake()
    {
        onActionStart += DoAction;
        base.Awake();
    }

    public GameObject[] conditions;

    public TargetType targetType;
    public TeamType teamTarget;

    public float delayBetweenConditions;
    
    public void DoAction(Slot slot)
    {
        targetSlot = slot;
        StartCoroutine(DoCondition(slot));
    }

    public IEnumerator DoCondition(Slot targetSlot)
    {
        this.targetSlot = targetSlot;

        for (int i = 0; i < conditions.Length; i++)
        {
            // The delay comes before every condition, the first included, and targets are fetched
            // again on each step, so the slots hit can differ between steps.
            yield return new WaitForSeconds(delayBetweenConditions);
            foreach (Slot slot in GetTargets(teamTarget, targetType))
            {
                slot.heroController.InsertCondition(conditions[i].name, level);
            }
        }
        if (onActionEnd != null)
            onActionEnd();

        yield return 0;
    }
}
