/*
 * Drives a playable card in the hand. It builds the card's visual, greys the card when AP is short
 * and highlights valid target slots while the card is dragged. On release or touch-up it resolves
 * the slot under the pointer and plays the card. Playing raises the model's OnCardUsed, starts the
 * ActionHandler with the master flag and the slot, and sends each visual effect. When a human
 * card's action ends, its AP is spent and the card fades, and it is destroyed unless its effect
 * persists. SetPossibleTargets must run before highlighting and the target check.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CardViewController : UIDragDropItem
{

    [SerializeField]
    public CardModel model;

    Transform myParent;
    UIWidget myWidget;
    UISprite cardVisualSprite;
	bool isClicked;
    ActionPointsHandler apHandler;
    public bool IsClicked
    {
        get
        {
            return isClicked;
        }
        set
        {
            isClicked = value;
        }
    }
    GameObject goVisual;

    [HideInInspector]
	public bool isUserHuman = true;
	private bool canUse = false;

	protected override void Start(){
        if(GetComponent<ActionEquipment>() != null)
        {
            isEquipmentCard = true;
        }

        model = GetComponent<CardModel>();
        // OnApCostChanged gets two listeners: one rechecks affordability and the other recolours
        // the AP label.
        model.OnApCostChanged += OnAPChanged;
        goVisual = NGUITools.AddChild(gameObject, model.CardVisual.gameObject);
        goVisual.GetComponent<ActionCardVisual>().SetVisuals(model);
		cardVisualSprite = goVisual.GetComponent<UISprite>();
        model.OnApCostChanged += APCostChanged;
        actionHandler = GetComponent<ActionHandler> ();
        apHandler = ActionPointsHandler.instance;
        myParent = transform.parent;
        UIWidget parentWidget = myParent.GetComponent<UIWidget>();
        myWidget = GetComponent<UIWidget>();
        myWidget.SetDimensions(parentWidget.width, parentWidget.height);
        
        if (model.isHuman)
        {
            GetComponent<ActionHandler>().OnActionOver += FadeCard;
            // Only human cards listen for the action's end and get an initial affordability check.
            CheckAPCost(apHandler.currentAPValue);
        }

        foreach(var vEffectObject in model.visualEffects)
        {
            BattleEffectsHandler.PreloadEffect(vEffectObject.name);
        }
		base.Start();
	}

	void ReturnToHand()
    {
        HighlightSlots(false);
        lookingForTarget = false;
        TweenPosition.Begin(gameObject, 0.2f, Vector3.zero);
    }

    protected override void Update()
    {
		// On touch input, lifting the first touch while the card is clicked is treated as a drop
		// at that screen point, found by a physics raycast.
		if(isClicked && Input.touchCount > 0)
		{
			if(Input.GetTouch(0).phase == TouchPhase.Ended)
			{
				OnInputUp(Input.GetTouch(0).position);
			}
		}
        base.Update();
    }

    void OnInputUp(Vector3 pos)
    {
        Ray ray = Camera.main.ScreenPointToRay(pos);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit))
        {
            if (hit.collider != null)
            {
                OnCardUsed(hit.transform.gameObject);
            }
        }
    }

    void OnAPChanged()
    {
        CheckAPCost();
    }

    public void CheckAPCost(int apValue=-1)
    {
        // The default of -1 means the handler's points are read and floored; 3.7 points gives 3.
        if(apValue <= -1)
        {
            if (model == null)
            {
                return;
            }
            apValue = Mathf.FloorToInt(apHandler.actionPoints);
        }
          

        if (model == null)
        {
            return;
        }
        // A card is usable when its cost does not exceed the points, so a cost of 3 with 3 points
        // stays white.
        if (model.apCost > apValue)
        {
            cardVisualSprite.color = Color.gray;
            canUse = false;
        }
        else
        {
            cardVisualSprite.color = Color.white;
            canUse = true;
        }
		
	}

	public void APCostChanged(){

		UILabel labelAP = goVisual.GetComponent<ActionCardVisual> ().ManaLabel;
		// Red above the default and blue below it; at the default only the text is set, and the
		// colour stays as it was.
		if (model.apCost == model.defaultApCost) {
			labelAP.text = model.apCost.ToString ();
		} else if (model.apCost > model.defaultApCost) {	
			labelAP.text = model.apCost.ToString ();
			labelAP.color = Color.red;
		} else if (model.apCost < model.defaultApCost) {
			labelAP.text = model.apCost.ToString ();
			labelAP.color = Color.blue;
		}

	}


    bool lookingForTarget;
    bool lastTargetHover;
    ActionHandler actionHandler;
    bool isEquipmentCard;


    void FixedUpdate()
    {
        if (lookingForTarget == true && lastTargetHover != UICamera.hoveredObject && UICamera.hoveredObject.CompareTag("HeroSlot"))
        {
            lastTargetHover = UICamera.hoveredObject;
        }


    }

    void OnInstantCardUsed()
    {
        lookingForTarget = false;
        DoAction(null);
    }


    //For equipment which needs hero slots
    public void OnCardUsed(GameObject surface)
    {
        //if has enough action points
        if (model.apCost > apHandler.actionPoints)
        {
            // Compares against the unfloored points; a cost of 4 with 3.5 points is refused.
            apHandler.FlashNotEnoughAP();
            ReturnToHand();
            return;
        }
        Slot newSlot = surface.GetComponent<Slot>();

        if (newSlot != null)
        {
            //First check if the hero is actually alive, no point of running this card if the hero is dead
            if (newSlot.heroModel.isDead)
            {
                // A dead hero cancels the play and clears the feedback on every ally slot.
                ReturnToHand();
                foreach (Slot itrTarget in TargetManager.GetAllies())
                {
                    itrTarget.ShowCardFeedback(model.negativeHighlight, false);

                }
                return;
            }

            // Instant cards ignore the slot. Other cards must land on a listed possible target
            // unless they target all teams, and only TARGETABLE cards pass the slot on.
            if (model.cardType == CardType.INSTANT)
            {
                DoAction(null);
            }
            else
            {
				//is not null and not found in list
				if(model.teamTarget != TeamType.ALL && model.possibleTargets.Contains(newSlot) == false)
				{
					ReturnToHand ();
					return;
				}
                if (model.cardType == CardType.TARGETABLE)
                {
                    DoAction(newSlot);
                }
                else
                {
                    DoAction(null);

                }
            }
        }
        else
        {
            ReturnToHand();
        }

    }

    void FadeCard()
    {
        StartCoroutine(FadeCardAndDestroy());
    }

    //we have to here to manage some particular card behaviour
    IEnumerator FadeCardAndDestroy()
    {
        // AP is spent here, when the action is over, rather than when the card is played.
        HighlightSlots(false);
        //reduce eneryg
          
        apHandler.AddAP(-model.apCost);

        // The card grows to 1.6 times its scale while fading over 0.4 seconds, and destruction
        // waits the same time.
        float destroyDuration = 0.4f;
        float destroyScale = 1.6f;

        TweenScale.Begin(gameObject, destroyDuration, new Vector3(transform.localScale.x * destroyScale, transform.localScale.y * destroyScale, transform.localScale.z * destroyScale));
        TweenAlpha.Begin(gameObject, destroyDuration, 0f);

        //if its a persistent effect, dont destroy
        if (model.PersistentEffect)
        {
            transform.parent = transform.parent;
            // A persistent card stays in the scene with its collider off, so it no longer receives
            // input.
            GetComponent<Collider>().enabled = false;
           
        }
        else
        {
            yield return new WaitForSeconds(0.4f);
            Destroy(gameObject);
        }

    }

    //entry point for user 
    protected override void OnDragDropStart()
    {
        SetPossibleTargets();

        HighlightSlots(true);
        // OnClicked is invoked without a null check, so a listener must be set before any drag.
        model.OnClicked(model, this);
        base.OnDragDropStart();
    }



    void HighlightSlots(bool toEnable)
    {
		for (int i = 0; i < model.possibleTargets.Count; i++) {
            if(!model.possibleTargets[i].heroModel.isDead)
			model.possibleTargets [i].ShowCardFeedback (model.negativeHighlight, toEnable);
        }
    }

    //get possible targets for animations
    public void SetPossibleTargets()
    {
		model.possibleTargets.Clear ();
		// ENEMY for a human card gives true; ENEMY for a non-human card gives false.
		bool isInverse = model.teamTarget == TeamType.ENEMY;

		if (!model.isHuman)
			isInverse = !isInverse;

		List<Slot> targetList = TargetManager.GetTargets(model.targetType, isInverse, 0, false, isUserHuman);

		foreach (Slot itrSlot in targetList) {
			// if heroSlot is in valid Type

            if (itrSlot.heroModel.isDead)
                continue;

            // Dead heroes are skipped, and equipment cards also skip heroes marked
            // cannotBeEquiped.
            if (isEquipmentCard)
            {
                if (itrSlot.heroModel.cannotBeEquiped)
                {
                    continue;
                }
            }
			
			model.possibleTargets.Add (itrSlot);
		}

    }

    protected override void OnDragDropRelease(GameObject surface)
    {
        base.OnDragDropRelease(surface);
        if (surface != null)
        {
            OnCardUsed(surface);

        }

    }

    public void DoAction(Slot slot)
    {
        if (model.OnCardUsed != null)
        {
            // The card is unparented only when OnCardUsed has a listener, just before that
            // listener runs.
            transform.parent = null;
            model.OnCardUsed(model.CardID, model.SlotIndex);
        }
        actionHandler.isHuman = model.isHuman;
		actionHandler.StartAction (PhotonNetwork.isMasterClient, slot);
        ShowCardVisualEffect(slot);
    }


    //This shows card effect on entire side category
    void ShowCardVisualEffect(Slot slot)
    {
        int teamID = 1;
        int slotID = 0;

        // With no slot, effects go to slot 0 of team 1 for ally-targeting cards and of team 2
        // otherwise; with a slot, its own team and index are used.
        if (slot == null)
        {
            slotID = 0;
            if (model.teamTarget == TeamType.ALLY)
                teamID = 1;
            else
                teamID = 2;
        }
        else
        {
            teamID = slot.teamID;
            slotID = slot.SlotID;
        }

		//foreach the visual effects to show localize effects from only these
		if (model.visualEffects.Length > 0)
		{
			foreach(GameObject vEffectObject in model.visualEffects)
			{
				BattleEffectsHandler.SendEffect(vEffectObject.name, teamID, slotID);
			}
		}
    }

}
