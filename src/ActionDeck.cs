/*
 * Runs one deck or action-point operation, chosen by type, against the scene's DeckManager or
 * ActionPointsHandler, then raises onActionEnd. The coroutine does all its work before its first
 * yield, so everything happens in the frame it starts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ActionDeck : BaseAction
{
    public enum DeckActionType
    {
        DRAW,
        DISCARD,
        DRAW_CHOOSE,
        REDUCE_AP_COST_ALL,
        REDUCE_AP_CHOOSE,
        CHANGE_AP_VALUE,
        STOP_AP,
        AP_FREQUENCY,
        ADD_CARD_TO_DECK
    }

    private DeckManager deckManager;

    public float value;
    public DeckActionType type;
    public int cardID = -1;

    private ActionPointsHandler apHandler;

    public override void Awake()
    {
        onActionStart += DoAction;
        deckManager = FindObjectOfType<DeckManager>();
        // apHandler is looked up only when type is already AP_FREQUENCY at Awake, so type must be
        // set before then for that case to have a handler.
        if (type == DeckActionType.AP_FREQUENCY)
        {
            apHandler = FindObjectOfType<ActionPointsHandler>();
        }
        base.Awake();
    }

    public void DoAction(Slot slot = null)
    {
        targetSlot = slot;
        StartCoroutine(DoDeckAction());
    }

    public IEnumerator DoDeckAction()
    {
        switch (type)
        {
            case DeckActionType.DISCARD:
                deckManager.DiscardCard(false);
                break;
            case DeckActionType.DRAW:
                deckManager.DrawNextCard(-1);
                break;
            case DeckActionType.DRAW_CHOOSE:
                deckManager.DrawNextCard(cardID);
                break;
            case DeckActionType.REDUCE_AP_CHOOSE:
                // The level bonus is floored before it is added, then the sum is floored again:
                // value 1.5 with levelModifier 2.7 gives floor(1.5 + 2) = 3.
                deckManager.ChangeCardAPCost(Mathf.FloorToInt(value + Mathf.FloorToInt(levelModifier)), cardID);
                break;
            case DeckActionType.REDUCE_AP_COST_ALL:
                deckManager.ChangeAllHandAPCost(Mathf.FloorToInt(value + Mathf.FloorToInt(levelModifier)));
                break;
            case DeckActionType.CHANGE_AP_VALUE:
                deckManager.apHandler.AddAP(Mathf.FloorToInt(value + Mathf.FloorToInt(levelModifier)));
                break;
            // STOP_AP changes nothing here and only ends the action.
            case DeckActionType.STOP_AP:
                break;
            case DeckActionType.AP_FREQUENCY:
                // This sets the gain frequency modifier outright rather than adding to it, and
                // levelModifier is not used.
                apHandler.apGainFrequencyModifier = value;
                break;
            case DeckActionType.ADD_CARD_TO_DECK:
                deckManager.AddCardToDeck(Mathf.FloorToInt(value));
                break;
            default:
                break;
        }

        if (onActionEnd != null)
            onActionEnd();
        yield return 0;
    }

}
