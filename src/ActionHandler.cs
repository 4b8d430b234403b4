/*
 * Runs a list of slot actions one after another on a fixed timer. StartAction fires the first
 * action at once, and each later one fires delayBetweenActions after the previous one, without
 * waiting for that one to finish. OnActionOver is raised right after the last action fires.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ActionHandler : MonoBehaviour
{
    public bool storeHeroModel;
    [HideInInspector]
    public bool isHuman = true;

    public List<Action<Slot>> actions;
    public List<Action> actionsEnded;
    public Action OnActionOver;

    private int step;
    public float delayBetweenActions;
    
    private HeroModel storedHeroModel;

    public void InsertAction(Action<Slot> action, Action endCallBack, int index = 0)
    {
        if (actions == null)
        {
            actions = new List<Action<Slot>>();
        }       
        if (actionsEnded == null)
        {
            actionsEnded = new List<Action>();
        }

        // Both lists take the same index, so each action stays paired with its end callback. The
        // default index 0 puts later insertions ahead of earlier ones.
        actions.Insert(index, action);
        actionsEnded.Insert(index, endCallBack);
    }

    public void StartAction(bool isHuman, Slot slot)
    {
        if (storeHeroModel)
        {
            storedHeroModel = slot.heroController.heroModel;
        }
        step = 0;
        actions[this.step].Invoke(slot);
        StepAction(slot);
        
    }

    public void StepAction(Slot slot)
    {
        Slot nextSlot = slot;                    
        if (storeHeroModel)
        {
            // With storeHeroModel set, later actions follow the hero's current slot rather than
            // the slot the chain started on.
            nextSlot = storedHeroModel.slot;
            Debug.Log("Stored Model = " + storedHeroModel.name + "Slot ID" + storedHeroModel.slot.SlotID);
        }        

        step ++;
        if (step >= actions.Count)
        {                 
            if (OnActionOver != null)
                OnActionOver();
            return;
        }

        StartCoroutine(StartNextAction(nextSlot));
    }

    private IEnumerator StartNextAction(Slot slot)
    {
        yield return new WaitForSeconds(delayBetweenActions);
        if (this.step < actions.Count)
            actions[this.step].Invoke(slot);

        StepAction(slot); 
    }

}
