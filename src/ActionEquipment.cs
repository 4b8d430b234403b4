/*
 * Gives a list of equipment prefabs, by name and at the action's level, to every slot picked by
 * team and target type, one prefab per step after a fixed delay. Before anything is applied,
 * CheckSpecialRequirements can veto the action. Otherwise it plays the optional visual effect on
 * the target slot, raises onActionEnd and may destroy itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ActionEquipment : BaseAction
{
    public override void Awake()
    {
        onActionStart += DoAction;
        base.Awake();
    }

    public GameObject[] equipment;

    public TargetType targetType;
    public TeamType teamTarget;

    public float delayBetweenEquipments;
    public bool destroyWhenDone;

    public SpecialEquipmentRequirement[] specialRequirement;

    public void DoAction(Slot slot)
    {
        targetSlot = slot;
        StartCoroutine(DoEquip(slot));
    }

    public IEnumerator DoEquip(Slot targetSlot)
    {
        this.targetSlot = targetSlot;

        if (!CheckSpecialRequirements())
            yield break;

        for (int i = 0; i < equipment.Length; i++)
        {
            yield return new WaitForSeconds(delayBetweenEquipments);
            foreach (Slot slot in GetTargets(teamTarget, targetType))
            {
                slot.heroController.InsertEquipment(equipment[i].name, level);
            }
        }
        if (hasVisualEffect)
        {
            ShowVisualEffect(targetSlot, 0.1f);
        }

        if (onActionEnd != null)
            onActionEnd();

        if (destroyWhenDone)
        {
            Destroy(this.gameObject);
        }
    }

    bool CheckSpecialRequirements()
    {

        foreach (SpecialEquipmentRequirement specialTrigger in specialRequirement)
        {
            // Only EQUAL_TARGET_COMBO is checked, and the first such entry decides the result;
            // other entries pass. It holds when another living slot on the target's side has the
            // target's heroID.
            if (specialTrigger == SpecialEquipmentRequirement.EQUAL_TARGET_COMBO)
            {
                Slot[] allies;
                if (targetSlot.teamID == 1)
                {
                    allies = TargetManager.GetAllies();
                }
                else
                {
                    allies = TargetManager.GetEnemies();
                }

                for (int i = 0; i < allies.Length; i++)
                {
                    if (allies[i] != targetSlot && allies[i].heroModel.heroID == targetSlot.heroModel.heroID && !allies[i].heroModel.isDead)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        return true;
    }
}
