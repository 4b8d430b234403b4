/*
 * Holds a hero's stats and battle state, kept in step across clients through Photon RPCs. Most
 * public setters send a buffered RPC whose handler writes the backing field; the getters read that
 * field. HP changes go through SetHp and RPCChangeHp, where a positive change is damage and a
 * negative change is healing. Once HP is gone, damage moves on to bodyHP, and death follows when
 * that is exhausted. RpcSetHeroModel loads base stats from a hero prefab, scaled by level.
 * RefreshStats rebuilds the changeable stats from those base stats plus every equipped item.
 * Resistence pairs an attack modifier with a damage multiplier.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GameSparks.Api.Requests;
using GameSparks.Api;
using Spine.Unity;
using UnityEngine.SceneManagement;

public class HeroModel : Photon.PunBehaviour
{
    public bool debugEquipmentChange;
    public float swapDelay = 0.2f;

    /// <summary>
    /// Written only by RpcSetSlotID, which then raises onSwap.
    /// </summary>
    protected int m_slotID;
    /// <summary>
    /// Using this value to represent hero class ID
    /// </summary>
    protected int m_heroID;
    /// <summary>
    /// Written by RPCSetLevel; HP and attack are scaled by 1 + level / 10.
    /// </summary>
    int m_level;
    [SerializeField]
    protected int m_maxHP;
    /// <summary>
    /// The amount of health this hero has
    /// </summary>
    [SerializeField]
    protected int m_hp;
    /// <summary>
    /// The amount of armor this hero has
    /// </summary>
    protected int m_maxArmor;
    /// <summary>
    /// The amount of armor this hero has
    /// </summary>
    protected int m_armor;
    /// <summary>
    /// Has internal used to knocked off heroes
    /// </summary>
    protected int m_bodyHP;
    /// <summary>
    /// The amount of damage this hero is meant to deal
    /// </summary>
    protected int m_attackValue;
    /// <summary>
    /// The delay this hero makes between attacks
    /// </summary>
    protected float m_attackDelay;
    /// <summary>
    /// The chance this hero will have to block an attack, rate 0 to 100
    /// </summary>
    protected float m_blockChance;
    /// <summary>
    /// A percentage of how much damage is reduced during a block, rate 0 to 100
    /// </summary>
    protected float m_blockReduction;
    /// <summary>
    /// Chance of critical hit on attacks
    /// </summary>
    protected float m_criticalChance;
    /// <summary>
    /// A percentage multiplier for the amount of damage dealt on critical hit, rate 0 to 100
    /// </summary>
    protected float m_criticalMultiplier;
    /// <summary>
    /// If set to true, cannot recieve equipments
    /// </summary>
    protected bool m_CannotEquipItems;

    /// <summary>
    /// Fixed at 2 and exposed through swipeCost.
    /// </summary>
    [HideInInspector]
    protected const int m_swipeCost = 2;
    /// <summary>
    /// The way this hero will attack
    /// </summary>
    protected HeroAttackType m_attackType;

    public string m_HeroName;
    public HeroAttack heroAttack;
    //The visible hero here
    public Animator animator;
    public GameObject heroApperance;

    public Action<HeroModel> onAttackStart;
    public Action<HeroModel> onAttackEnd;
    public Action<HeroModel> onHeroDamaged;
    public Action<HeroModel> onHeroAttacked;
    public Action onHeroHealed;
    public Action onKnockout;
    /// <summary>
    /// Raised by RPCChangeHp on each client when bodyHP runs out; HeroController turns it into
    /// RpcDeath.
    /// </summary>
    public Action<HeroModel> onDeath;
    public Action onSwap;
    public Action<HeroModel> onCriticalDamage;
    public Action<int, EffectType> OnHpChange;
    public Action OnArmorReduction;
    public Action<HeroModel> OnAttackBlock;


    public bool isWaitingSwap;
    public bool deathAnimationPlaying;
    public bool isSwapping;
    bool m_isStunned;
    bool m_isAttacking;
    bool m_isFrozen;
    /// <summary>
    /// Raised by one on every RpcIsFrozen, whether freezing or unfreezing, so it counts state
    /// changes rather than frozen time.
    /// </summary>
    public int freezeTickTime;
    public int stunTickTime;
    bool m_isImmune;
    /// <summary>
    /// Public, so writing it directly skips the RPC that the isDead setter sends.
    /// </summary>
    public bool m_isDead;
    public bool m_isKnockedOut;
    public List<Condition> conditions;
    public List<Equipment> equipments;
    public Action onEquipmentChange;
    public Action onDataLoaded;
    /// <summary>
    /// Base values that RefreshStats starts from, so RpcSetHeroModel must run before RefreshStats.
    /// </summary>
    HeroStats loadedHeroStats;
    public Resistence[] resistences;
    public ActionPointsHandler actionPointsHandler;
    public Sprite equipmentSprite;
    bool holdAttack = true;
    /// <summary>
    /// Resistences that came from attacks or another external effect, multiplies these values
    /// </summary>
    public List<Resistence> resistenceModifiers = new List<Resistence>();
    public bool isHuman = true;

    /// <summary>
    /// Starts at 1, takes the reduction of the first matching base resistence, then multiplies in
    /// each matching modifier, and never goes below 0. Example: base 0.5 with modifiers 0.8 and 1.5
    /// gives 0.6. With no matches it returns 1.
    /// </summary>
    public float GetTotalResistence(Modifier modifier) 
    {
        var totalResistence = 1f;
        
        if (resistences.Length > 0) 
        {
            Resistence resistence = resistences.FirstOrDefault(x => x.attackModifier == modifier);
            if (resistence != null)
            {
                totalResistence = resistence.reduction;
            }
        }
        
        if (resistenceModifiers.Count > 0) 
        {
            var extraModifiers = resistenceModifiers.Where(x => x.attackModifier == modifier);
            foreach (Resistence extraMod in extraModifiers)
            {
                totalResistence *= extraMod.reduction;
            }
        }

        return Mathf.Max (totalResistence, 0);
    }

    public bool isMine {
        get {
            // Bot heroes are never mine, so they always resolve against the enemy slots.
            if (isHuman) {
                return photonView.isMine;
            } else {
                return false;
            }
        }
    }

	public int Level
	{
		get
		{
			return m_level;
		}

		set
		{
			// The value is not stored here; the getter returns what RPCSetLevel last received.
			photonView.RPC("RPCSetLevel", PhotonTargets.AllBuffered, value);
		}
	}

	public SkeletonAnimation SkeletonAnimation { get; set;}

    public int swipeCost {
        get {
            return m_swipeCost;
        }
    }
    /// <summary>
    /// Attacking chanching
    /// </summary>
    public bool isAttacking {
        get {
            return m_isAttacking;
        }
        set {
            // Like the other RPC setters, this sends the value instead of storing it; the backing
            // field changes when the RPC handler runs.
            photonView.RPC ("RpcIsAttacking", PhotonTargets.AllBuffered, value);
        }
    }

    public bool isStunned {
        get {
            return m_isStunned;
        }
        set {
            photonView.RPC ("RpcIsStunned", PhotonTargets.AllBuffered, value);
        }
    }

    public bool isFrozen {
        get {
            return m_isFrozen;
        }
        set {
            photonView.RPC ("RpcIsFrozen", PhotonTargets.AllBuffered, value);
        }
    }

    public bool cannotBeEquiped {
        get {
            return m_CannotEquipItems;
        }
        set {
            photonView.RPC ("RpcCannotBeEquiped", PhotonTargets.AllBuffered, value);
        }
    }

    public bool CanSwap {
        get {
            // A hero that is attacking or stunned cannot swap; HeroController waits on this in
            // WaitAndSwap.
            if (isAttacking || isStunned)
                return false;
            else 
                return true;
        }
    }

    public bool isDead {
        get {
            return m_isDead;
        }
        set {
            photonView.RPC ("RpcSetIsDead", PhotonTargets.AllBuffered, value);
        }
    }

    public bool isKnockedOut {
        get {
            return m_isKnockedOut;
        }
        set {
            // onKnockout is raised only on the client that sets the property, before the RPC is
            // sent.
            if (value) {
                if (onKnockout != null) {
                    onKnockout ();
                }
            }

            photonView.RPC ("RpcSetIsKnockedOut", PhotonTargets.AllBuffered, value);
        }
    }

    public int SlotID {
        get {
            return m_slotID;
        }
        set {
            photonView.RPC ("RpcSetSlotID", PhotonTargets.AllBuffered, value);
        }
    }

    public Slot slot {
        get {
            // The slot is found by SlotID in the allies list for local heroes and in the enemies
            // list for all others.
            return isMine ? TargetManager.GetAllies () [SlotID] : TargetManager.GetEnemies () [SlotID];
        }
    }

    /// <summary>
    /// Hero class ID.
    /// </summary>
    public int heroID {
        get {
            return m_heroID;
        }
        set {
            photonView.RPC ("RpcSetHeroID", PhotonTargets.AllBuffered, value);
        }
    }

    public int hp {
        get {
            return m_hp;
        }
    }

    public void SetHp (int change, EffectType effectType)
    {
        // Positive values damage and negative values heal; routing through the server gives every
        // client the same order.
        photonView.RPC ("RPCChangeHp", PhotonTargets.AllBufferedViaServer, change, effectType);
    }

    [PunRPC]
    void RPCChangeHp (int change, EffectType effectType)
    {
        // A dead hero ignores all further changes.
        if (isDead) {
            return;
        }

        if (onHeroDamaged != null && change > 0) {
            onHeroDamaged (this);
        }

        if (effectType == EffectType.BLOCK || effectType == EffectType.CRITICAL_N_BLOCK) {
            if (OnAttackBlock != null) {
                OnAttackBlock (this);
            }
        }
        
        if (!isKnockedOut) {
            //LifeStill
            m_hp -= change;
            // Only the upper bound is clamped, so healing stops at maxHP and HP may go below 0.
            if (m_hp > m_maxHP) {
                m_hp = m_maxHP;
            }
            if (OnHpChange != null) {
                OnHpChange (change, effectType);
            }
            // Example: HP 10 hit for 15 drops to -5; with bodyHP 20 the hero is only knocked out,
            // and a later 25-point hit takes bodyHP to -5 and kills.
            if (m_hp <= 0) {
                if (bodyHP <= 0) {
                    if (onDeath != null) {
                        onDeath (this);
                    }
                    // Backing fields are written directly because every client already runs this
                    // handler.
                    m_isDead = true;
                    m_isKnockedOut = true;
                } else {
                    if (onKnockout != null) {
                        onKnockout ();
                    }
                    m_isKnockedOut = true;
                }
            }
        } else {            
            m_bodyHP -= change;
            if (OnHpChange != null) {
                OnHpChange (change, effectType);
            }
            if (bodyHP <= 0) {
                if (onDeath != null) {
                    onDeath (this);
                }
                m_isDead = true;
                m_isKnockedOut = true;
            }
        }
    }

    public int maxHp {
        get {
            return m_maxHP;
        }
        set {
            photonView.RPC ("RpcSetMaxHP", PhotonTargets.AllBuffered, value);
        }
    }

    public int bodyHP {
        get {
            return m_bodyHP;
        }
        set {
            photonView.RPC ("RpcSetBodyHP", PhotonTargets.AllBuffered, value);
        }
    }

    public float attackDelay {
        get {
            return m_attackDelay;
        }
        set {
            // The floor matches HeroController's 0.1 second tick; RpcSetHeroModel writes
            // m_attackDelay directly and skips this clamp.
            if (value <= 0.1f) {
                value = 0.1f;
            }
            photonView.RPC ("RpcSetAttackDelay", PhotonTargets.AllBuffered, value);
        }
    }

    public int armor {
        get {
            return m_armor;
        }
        set {
            photonView.RPC ("RpcSetArmor", PhotonTargets.AllBuffered, value);
        }
    }

    public int maxArmor {
        get {
            return m_maxArmor;
        }
        set {
            photonView.RPC ("RpcSetMaxArmor", PhotonTargets.AllBuffered, value);
        }
    }

    public int attackValue {
        get {
            return m_attackValue;
        }
        set {
            photonView.RPC ("RpcSetAttackValue", PhotonTargets.AllBuffered, value);
        }
    }

    public HeroAttackType attackType {
        get {
            return m_attackType;
        }
        set {
            photonView.RPC ("RpcSetAttackType", PhotonTargets.AllBuffered, value);
        }
    }

    public string myName {
        get {
            return m_HeroName;
        }
        set {
            photonView.RPC ("RpcSetName", PhotonTargets.AllBuffered, value);
        }
    }

    public float criticalChance {
        get {
            return m_criticalChance;
        }
        set {
            // Clamped to 0–100 before sending; criticalMultiplier and blockReduction are not
            // clamped.
            var newVal = value;
            if (newVal > 100f) {
                newVal = 100f;
            }
            if (newVal < 0) {
                newVal = 0f;
            }
            photonView.RPC ("RpcSetCriticalChance", PhotonTargets.AllBuffered, newVal);
        }
    }

    public bool isImmune {
        get {
            return m_isImmune;
        }
        set {
            photonView.RPC ("RpcSetImmune", PhotonTargets.AllBuffered, value);
        }
    }

    public float criticalMultiplier {
        get {
            return m_criticalMultiplier;
        }
        set {
            photonView.RPC ("RpcSetCriticalMultiplier", PhotonTargets.AllBuffered, value);
        }
    }

    public float blockChance {
        get {
            return m_blockChance;
        }
        set {
            if (value > 100f) {
                value = 100f;
            }
            if (value < 0) {
                value = 0f;
            }
            photonView.RPC ("RpcSetBlockChance", PhotonTargets.AllBuffered, value);
        }
    }

    public float blockReduction {
        get {
            return m_blockReduction;
        }
        set {
            photonView.RPC ("RpcSetBlockReduction", PhotonTargets.AllBuffered, value);
        }
    }

    [PunRPC]
    void RpcSetSlotID (int change)
    {
        m_slotID = change;
        // onSwap fires after the new ID is stored, so listeners see the new slot.
        if (onSwap != null) {
            onSwap ();
        }
    }

    [PunRPC]
    void RpcSetHeroID (int change)
    {
        m_heroID = change;
    }

    [PunRPC]
    void RpcSetMaxHP (int change)
    {
        m_maxHP = change;
    }

    [PunRPC]
    void RpcSetAttackType (HeroAttackType change)
    {
        m_attackType = change;
    }

    [PunRPC]
    void RpcSetBodyHP (int change)
    {
        m_bodyHP = change;
    }

    [PunRPC]
    void RpcSetAttackDelay (float change)
    {
        m_attackDelay = change;
    }

    [PunRPC]
    void RpcSetArmor (int change)
    {
        m_armor = change;
    }

    [PunRPC]
    void RpcSetMaxArmor (int change)
    {
        m_maxArmor = change;
    }

    [PunRPC]
    void RpcSetIsDead (bool change)
    {
        m_isDead = change;
    }

    [PunRPC]
    void RpcSetIsKnockedOut (bool change)
    {
        m_isKnockedOut = change;
    }

    [PunRPC]
    void RpcIsFrozen (bool change)
    {
        m_isFrozen = change;
        freezeTickTime++;
    }

    [PunRPC]
    void RpcIsAttacking (bool change)
    {
        m_isAttacking = change;
    }

    [PunRPC]
    void RpcCannotBeEquiped (bool change)
    {
        m_CannotEquipItems = change;
    }

    [PunRPC]
    void RpcIsStunned (bool change)
    {
        m_isStunned = change;
        stunTickTime++;
    }

    [PunRPC]
    void RpcSetCriticalChance (float change)
    {
        m_criticalChance = change;
    }

    [PunRPC]
    void RpcSetCriticalMultiplier (float change)
    {
        m_criticalMultiplier = change;
    }

    [PunRPC]
    void RpcSetBlockChance (float change)
    {
        m_blockChance = change;
    }

    [PunRPC]
    void RpcSetBlockReduction (float change)
    {
        m_blockReduction = change;
    }

    [PunRPC]
    void RpcSetImmune (bool change)
    {
        m_isImmune = change;
    }

    [PunRPC]
    void RpcSetAttackValue (int change)
    {
        m_attackValue = change;
    }

    [PunRPC]
    void RpcSetName (string change)
    {
        m_HeroName = change;
    }

    [PunRPC]
    void RPCSetLevel (int change)
    {
        m_level = change;
    }

	public void SetHeroModel (int heroID, int heroLevel) {
		// Sent to the other clients and then run locally, so every client loads the same hero.
		photonView.RPC ("RpcSetHeroModel", PhotonTargets.Others, heroID, heroLevel);
		RpcSetHeroModel (heroID, heroLevel);
	}

	[PunRPC]
	void RpcSetHeroModel (int newHeroID, int heroLevel)
    {
		// Only human heroes set the level; bot heroes keep their current m_level.
		if (isHuman) {
			Level = heroLevel;
		}

    #region SYNCHRONOUS LOAD
		// The prefab path is built from the hero ID, and the prefab is loaded and instantiated
		// synchronously.
		GameObject appearance = Instantiate (Resources.Load ("Heroes/Hero" + newHeroID)) as GameObject;

		heroApperance = appearance;
		loadedHeroStats = appearance.GetComponent<HeroStats> ();
		heroAttack = appearance.GetComponent<HeroAttack> ();
		holdAttack = heroAttack.holdAttack;

		m_maxArmor = loadedHeroStats.maxArmor;
		m_blockReduction = loadedHeroStats.blockReduction;
		//Modify with each hero level
		m_maxHP = Mathf.FloorToInt (loadedHeroStats.HP * (1f + m_level / 10f));
		// Reads the m_maxHP set just above, so the hero starts at full health.
		m_hp = maxHp;
		m_armor = loadedHeroStats.armor;
		m_attackValue = Mathf.FloorToInt (loadedHeroStats.attackValue * (1f + m_level / 10f));
		m_attackDelay = loadedHeroStats.attackDelay;
		m_CannotEquipItems = loadedHeroStats.untargetableByEquipments;
		m_bodyHP = loadedHeroStats.bodyHP;
		m_criticalChance = loadedHeroStats.criticalChance;
		m_criticalMultiplier = loadedHeroStats.criticalMultiplier;
		m_blockChance = loadedHeroStats.blockChance;
		gameObject.name = loadedHeroStats.heroName;
		m_HeroName = loadedHeroStats.heroName;
		m_heroID = newHeroID;
		m_attackType = loadedHeroStats.attackType;
		animator = appearance.GetComponentInChildren<Animator> ();
		resistences = loadedHeroStats.resistences;

		// RefreshStats then runs on each equipment change, once base stats are in place.
		onEquipmentChange += RefreshStats;
		SkeletonAnimation = loadedHeroStats.GetCharacterSkeleton (isMine);

		Debug.Log ("MY HERO LEVEL " + heroID + " " + m_level + " " + m_HeroName + " " + loadedHeroStats.attackValue + " " + (1f + m_level / 10f));

		if (onDataLoaded != null) {
			onDataLoaded();
		} 
    #endregion
	}

    /// <summary>
    /// Called usually by equipment
    /// </summary>
    public void RefreshStats ()
    {
        // Stats are reset to base values before equipment is applied, so repeated calls give the
        // same result.
        resistenceModifiers.Clear();
        criticalChance = loadedHeroStats.criticalChance;
        blockChance = loadedHeroStats.blockChance;
        attackValue = Mathf.FloorToInt (loadedHeroStats.attackValue * (1f + m_level / 10f));
        attackDelay = loadedHeroStats.attackDelay;
        foreach (var equip in equipments) {
            // Each stack of an item applies all of its stat changes again.
            for (int i = 0; i < equip.stack; i++) {
                for (int j = 0; j < equip.statsChanges.Length; j++) {
                    switch (equip.statsChanges [j].stat) {
                    case AdaptableStats.ATTACK:
                        //Attack add modifier before multipliying if there is one
                        attackValue = Mathf.FloorToInt (
                            attackValue + 
                            (equip.statsChanges [j].valueModifier + 
                                equip.statsChanges [j].valuePerLevel * equip.level)
                        );
                        attackValue = Mathf.FloorToInt (
                            attackValue * 
                            (equip.statsChanges [j].valueMultiplier + 
                                equip.statsChanges [j].multiplierPerLevel * (equip.level - 1f))
                        );
                        break;
                    case AdaptableStats.ATTACK_SPEED:
                        attackDelay += equip.statsChanges [j].valueModifier;
                        attackDelay = attackDelay * 
                            (equip.statsChanges [j].valueMultiplier + 
                                equip.statsChanges [j].multiplierPerLevel * (equip.level - 1f));
                        break;
                    case AdaptableStats.BLOCK_CHANCE:
                        blockChance += equip.statsChanges [j].valueModifier;
                        // Goes through the clamping setter, so each step stays between 0 and 100.
                        blockChance = blockChance * 
                            (equip.statsChanges [j].valueMultiplier + 
                                equip.statsChanges [j].multiplierPerLevel * (equip.level - 1f));
                        break;
                    case AdaptableStats.CRITICAL_CHANCE:
                        criticalChance += equip.statsChanges [j].valueModifier;
                        criticalChance = criticalChance * 
                            (equip.statsChanges [j].valueMultiplier + 
                                equip.statsChanges [j].multiplierPerLevel * (equip.level - 1f));
                        break;
                    case AdaptableStats.RESISTENCE:
                        resistenceModifiers.Add(equip.statsChanges[j].GetAsResistence());
                        break;
                    }

                }
            }
        }
    }
}

[Serializable]
public class Resistence
{
    public Modifier attackModifier;
    public float reduction;

    /// <summary>
    /// Builds a JSON-style string; for example, reduction 0.5 gives
    /// {"attackModifier":"X","reduction":0.5}, where X is the modifier name.
    /// </summary>
    public string Log() {
        return "{" + string.Format(
            "\"attackModifier\":\"{0}\"," +
            "\"reduction\":{1}", attackModifier, reduction
        ) +"}";
    }
}
