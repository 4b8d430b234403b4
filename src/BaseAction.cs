using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
/// Base for card, hero and equipment actions; registers its start and end callbacks with the
/// ActionHandler on the same object.
/// </summary>
public class BaseAction : MonoBehaviour {

    public bool isCardLevel;
    public bool isHeroLevel;
	public bool isEquipmentLevel;
    [HideInInspector]
    public Slot targetSlot;

    public int level;
    
    //order of action being called (for cards, it should always be set to 0, which is the default value)
    public int order;

	public Action<Slot> onActionStart;
	public Action onActionEnd;

    [HideInInspector]
    public ActionHandler actionHandler;
    /// <summary>
    /// Scales effects by level: modifier is 1 + level / 10, so level 3 gives 1.3 and level 0 leaves
    /// it at 1.
    /// </summary>
    public float levelModifier = 1f;

    public GameObject[] visualEffects;
	[HideInInspector]
	public bool hasVisualEffect;

	//this method is overriden since Unity does not support editor inheritance, and our "logic components",
	//inherits from basehandler we need this to be overriden, if we want to modify certain stuffs
	public virtual void Awake()
	{
		// A handler assigned in the inspector is kept; otherwise one is looked up on this
		// GameObject.
		if(actionHandler == null)
			FindActionHandler();
		//call Set action to insert this method to the list of Actions 
		SetAction();

		//preload visual effect if it exists
		if(visualEffects.Length > 0)
		{
			// Each effect is preloaded once here so the first SendEffect does not load from
			// Resources mid-battle.
			hasVisualEffect = true;
			foreach(GameObject vEffectObject in visualEffects)
			{
				BattleEffectsHandler.PreloadEffect(vEffectObject.name);
			}
		}
	}

    void Start()
    {
        if(isHeroLevel)
        {
            if(GetComponentInParent<HeroModel>() == null)
            {
                Debug.LogError("IS HERO LEVEL REQUIRES A HERO MODEL COMPONENT");
            }
            // Subscribing before the first setup call keeps the level current when data arrives
            // later from the backend.
            GetComponentInParent<HeroModel>().onDataLoaded += SetupHeroData;

            SetupHeroData();
        }

        if(isCardLevel)
        {
            if(GetComponent<CardModel>() == null)
            {
                Debug.LogError("IS CARD LEVEL REQUIRES A CARD MODEL COMPONENT");
            }
            GetComponent<CardModel>().onDataLoaded += SetupCardLevel;

            SetupCardLevel();
        }

		if(isEquipmentLevel)
		{
			if(GetComponent<Equipment>() == null)
			{
				Debug.LogError("IS CARD LEVEL REQUIRES A CARD MODEL COMPONENT");
			}
			GetComponent<Equipment>().onLevelSet += SetupEquipmentLevel;

			SetupEquipmentLevel();
		}
    }

    void SetupHeroData()
    {
        // The float divisor keeps the fraction, so level 5 gives 1.5 rather than 1.
        levelModifier = 1f + (GetComponentInParent<HeroModel>().Level / 10f);
        level = GetComponentInParent<HeroModel>().Level;
    }

    public void SetupCardLevel()
    {
        levelModifier = 1f + (GetComponent<CardModel>().level / 10f);
        level = GetComponent<CardModel>().level;
    }

	public void SetupEquipmentLevel()
	{
		levelModifier = 1f + (GetComponent<Equipment>().level / 10f);
		level = GetComponent<Equipment>().level;
	}

	private void FindActionHandler()
	{
		//we attempt to find ActionHandler here
		if(gameObject.GetComponent<ActionHandler> () != null)
		{
			actionHandler = gameObject.GetComponent<ActionHandler> ();
		}
		else
		{
			Debug.LogError ("There is no ACTION HANDLER attached to this object");
		}
	}

	private void SetAction()
	{
		// Registration happens in Awake, so callbacks must be assigned before this or in an
		// overriding Awake that runs first.
		actionHandler.InsertAction (onActionStart, onActionEnd, order);
	}

    public List<Slot> GetTargets(TeamType teamTarget = TeamType.ENEMY, TargetType targetType = TargetType.FRONT)
    {
        // Targets are picked relative to the acting side; an ENEMY target from a non-human actor
        // flips back to the non-inverse side.
        bool isInverse = false;
        if(teamTarget == TeamType.ENEMY)
        {
            isInverse = true;
        }
        if(!actionHandler.isHuman)
            isInverse = !isInverse;
        
		// With a chosen slot the lookup is centred on that slot's ID; otherwise TargetManager uses
		// its default.
		if(targetSlot != null)
            return TargetManager.GetTargets(targetType, isInverse, targetSlot.SlotID);
        else
            return TargetManager.GetTargets(targetType, isInverse);
    }

	public void ShowVisualEffect(Slot slot, float delay = 0.1f)
	{
        StartCoroutine(StartVisualEffect(slot.SlotID, slot.teamID, delay));
	}

    /// <summary>
    /// Waits the delay before each effect, so three effects at 0.1 s start at 0.1, 0.2 and 0.3 s.
    /// </summary>
    IEnumerator StartVisualEffect(int slotID, int teamID, float delay)
    {
        foreach (var effect in visualEffects)
        {
            yield return new WaitForSeconds(delay);
            BattleEffectsHandler.SendEffect(effect.name, teamID, slotID);
        }
    }
}
