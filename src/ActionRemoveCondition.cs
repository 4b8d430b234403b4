/*
 * Strips conditions from every slot picked by team and target type, one condition type per step
 * after a fixed delay, then raises onActionEnd. Each step removes all of a hero's conditions whose
 * type ID matches, so several instances of one type are removed together.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ActionRemoveCondition : BaseAction
{
    public override void Awake()
    {
        onActionStart += DoAction;
        base.Awake();
    }

    public int[] conditionsTypeIDs;

    public TargetType targetType;
    public TeamType teamTarget;

    public float delayBetweenConditions;

    public void DoAction(Slot slot)
    {
        targetSlot = slot;
        StartCoroutine(DoRemoveCondition(slot));
    }

    public IEnumerator DoRemoveCondition(Slot targetSlot)
    {
        this.targetSlot = targetSlot;

        Debug.Log("Doing remove condition");

        for (int i = 0; i < conditionsTypeIDs.Length; i++)
        {
            // The delay also comes before the first type.
            yield return new WaitForSeconds(delayBetweenConditions);
            foreach (Slot slot in GetTargets(teamTarget, targetType))
            {
                List<Condition> heroConditions = slot.heroController.heroModel.conditions;
                // IDs are gathered in a first pass and removed in a second, so
                // heroModel.conditions is not being enumerated while RemoveCondition runs.
                List<int> conditionIDs = new List<int>();

                //Get Condition ids
                foreach (var condition in heroConditions)
                {
                    if (condition.conditionTypeID == conditionsTypeIDs[i])
                    {
                        conditionIDs.Add(condition.conditionID);
                    }
                }

                //Use Condition ids to remove
                for (int ii = 0; ii < conditionIDs.Count; ii++)
                {                   
                    slot.heroController.RemoveCondition(conditionIDs[ii]);
                }
            }
        }
        if (onActionEnd != null)
            onActionEnd();

        yield return 0;
    }
}
