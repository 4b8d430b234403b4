/*
 * Moves the target slot's hero to another slot through SwapManager, then raises onActionEnd in the
 * same frame the coroutine starts.
 */
using System.Collections.Generic;
using System.Collections;

public class ActionSlot : BaseAction
{
    public override void Awake()
    {
        onActionStart += DoAction;
        base.Awake();
    }

    public ActionSlotType type;
    public SwipeDirection direction;

    public TargetType targetType;
    public TeamType teamTarget;

    public void DoAction(Slot slot)
    {
        targetSlot = slot;
        StartCoroutine(DoSlotAction(slot));
    }

    public IEnumerator DoSlotAction(Slot targetSlot)
    {
        this.targetSlot = targetSlot;

        switch (type)
        {
            case ActionSlotType.SWITCH:
                HeroModel hero = targetSlot.heroModel;
                // For SWITCH, the target's card feedback markers are hidden whatever the
                // direction, even when no swap follows.
                targetSlot.cardFeedback.SetActive(false);
                targetSlot.negativeCardFeedback.SetActive(false);
                switch (direction)
                {
                    case SwipeDirection.DOWN:
                        // Only DOWN swaps, to the slot ID three lower, so a hero in slot 5 goes to
                        // slot 2. Every other type or direction just ends.
                        SwapManager.instance.SwapHeroByID(hero, hero.SlotID - 3);
                        break;
                    default:
                        break;
                }
                break;
            default:
                break;
        }

        if (onActionEnd != null)
            onActionEnd();
        
        yield return 0;
    }
}
