/*
 * Runs one hero's side of a networked battle over Photon RPCs. A wrapper method sends an RPC and
 * the matching handler applies the change on every client. Once the match starts, the Attack
 * coroutine ticks every 0.1 seconds of real time and drives AttackCycle. AttackCycle fills the
 * attack timer and fires CmdAttackHero, which runs the hero's attack routine everywhere. Swap
 * requests pass through guards and may wait in WaitAndSwap before SwapManager moves the heroes.
 * Health changes and death are forwarded to HeroModel, and its onDeath event comes back through
 * RpcDeath.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using GameSparks.Api.Responses;

public class HeroController : Photon.PunBehaviour
{
	/// <summary>
	/// Set by DisableHero and cleared by EnableHero; while set, every attack tick resets the timer
	/// unless an attack was forced with AttackNow.
	/// </summary>
	bool m_isDisabled;
	public HeroView heroView;
	public HeroModel heroModel;

	/// <summary>
	/// Attack timer: it grows by 0.1 per tick, and an attack fires once it reaches
	/// heroModel.attackDelay.
	/// </summary>
	float delayCount;

	/// <summary>
	/// When true, AttackCycle still runs the timer but stops before it updates the slot's attack
	/// bar.
	/// </summary>
	bool attackBarDisabled;
	/// <summary>
	/// Counted on each client, so the first condition inserted here gets ID 1, the next 2, and so
	/// on.
	/// </summary>
	int nextConditionID;
	int nextEquipmentID;

	bool matchStarted;
	public bool isDuel;
	bool holdAttack;

	/// <summary>
	/// The lists are created before any equipment or condition RPC can add to them, and the match
	/// and swap events are hooked here.
	/// </summary>
	void Start ()
	{
		heroModel.conditions = new List<Condition> ();
		heroModel.equipments = new List<Equipment> ();
		heroModel.onDeath += OnDeath;
		var matchFSM = FindObjectOfType<MatchFSM>();
		heroModel.actionPointsHandler = ActionPointsHandler.instance;
		matchFSM.onStartMatch += StartMatch;
		matchFSM.onDuel +=  StartDuel;
		heroModel.onSwap += OnSwap;
	}

	public bool isMine {
		get {
			return heroModel.isMine;
		}
	}

	void StartMatch ()
	{
		// The coroutine waits 2 seconds of real time before its first tick.
		StartCoroutine (Attack ());
		matchStarted = true;
	}

        void StartDuel ()
	{		
		isDuel = true;
		// Both branches do the same thing: a living hero moves to slot 1 if it is owned locally or
		// run by a bot.
		if (!heroModel.isDead && isMine) {
			SwapManager.instance.SwapHeroByID (heroModel, 1);
		} else if (!heroModel.isHuman && !heroModel.isDead ) {
			SwapManager.instance.SwapHeroByID (heroModel, 1);
		}
	}

	public void HeroAppearence ()
	{
		// Sent to the other clients and then run locally, so every client, the caller included,
		// applies the appearance.
		photonView.RPC ("RpcHeroApperance", PhotonTargets.Others);
		RpcHeroApperance ();
	}

	[PunRPC]
	public void RpcHeroApperance ()
	{
		heroView.SetHeroAppearence (heroModel.heroApperance);
	}

	public void InsertEquipment (string equipmentName, int equipLevel)
	{
		// Buffered, so clients that join later replay every insertion in order.
		photonView.RPC ("RpcInsertEquipment", PhotonTargets.AllBuffered, equipmentName, equipLevel);
	}

	[PunRPC]
	void RpcInsertEquipment (string newEquipmentName, int equipLevel)
	{
		if (heroModel.cannotBeEquiped) {
			return;
		}

		GameObject equip = Instantiate (Resources.Load ("Equipments/" + newEquipmentName, typeof(GameObject))) as GameObject;
		Equipment eq = equip.GetComponent<Equipment> ();
		var equipmentList = heroModel.equipments;
		eq.SetLevel (equipLevel);
		// Unless the new item keeps equipped items, OnItemBroken is called on each current item
		// and the new sprite is shown.
		if (!eq.keepEquippedItens) {
			for (int i = 0; i < equipmentList.Count; i++) {
				if (equipmentList [i] != null) {
					equipmentList [i].OnItemBroken ();
				}
			}
			if (eq.sprite != null) {
				heroView.ShowEquipment (eq.sprite);
			}
		}
		eq.SetHero (this);
		heroModel.equipments.Add (eq);
		equip.transform.SetParent (heroModel.heroApperance.transform);
		equip.transform.localPosition = Vector3.zero;
		// HeroModel subscribes RefreshStats to this event, so stats are rebuilt with the new item
		// included.
		if (heroModel.onEquipmentChange != null) {
			heroModel.onEquipmentChange ();
		}
	}

	public void RemoveEquipment (int equipmentID)
	{
		photonView.RPC ("RpcRemoveEquipment", PhotonTargets.AllBuffered, equipmentID);
	}

	[PunRPC]
	void RpcRemoveEquipment (int equipmentID)
	{
		// Matches are gathered first because removing from a List during its own foreach throws;
		// every breakable item with the ID is removed, not only the first one.
		var currentEquipments = new List<Equipment> ();
		foreach (Equipment equipment in heroModel.equipments) {
			if (equipment != null && !equipment.unbreakable && equipment.equipmentID == equipmentID) {
				currentEquipments.Add (equipment);
			}
		}

		bool removed = false;
		bool hasSpriteToRemove = false;
		foreach (Equipment equipment in currentEquipments) {
			equipment.EndEffect ();
			heroModel.equipments.Remove (equipment);
			removed = true;
			if (!equipment.keepEquippedItens && equipment.sprite != null) {
				hasSpriteToRemove = true;
			}
		}

		if (hasSpriteToRemove) {
			heroView.HideEquipment ();
		}		

		if (removed && heroModel.onEquipmentChange != null) {
			heroModel.onEquipmentChange ();
		}
	}

	public void InsertCondition (string conditionName, int conditionLevel)
	{
		// Sent to all clients but not buffered, so late joiners do not receive it.
		photonView.RPC ("RpcInsertCondition", PhotonTargets.All, conditionName, conditionLevel);
	}

	[PunRPC]
	void RpcInsertCondition (string newConditionName, int conditionLevel)
	{
		GameObject cond = Instantiate (Resources.Load ("Conditions/" + newConditionName, typeof(GameObject))) as GameObject;
		Condition condition = cond.GetComponent<Condition> ();
		condition.SetupLevel (conditionLevel);
		condition.hero = heroModel;
		condition.controller = this;
		// The increment comes before the assignment, so IDs start at 1.
		nextConditionID++;
		condition.transform.parent = condition.hero.transform;
		condition.conditionID = nextConditionID;
		heroModel.conditions.Add (condition);
	}

	public void RemoveCondition (int conditionID)
	{
		photonView.RPC ("RpcRemoveCondition", PhotonTargets.All, conditionID);
	}

	[PunRPC]
	void RpcRemoveCondition (int conditionID)
	{
		var currentCondition = new List<Condition> ();
		foreach (Condition cond in heroModel.conditions) {
			if (cond.conditionID == conditionID && cond != null) {
				currentCondition.Add (cond);
			}
		}

		foreach (Condition condition in currentCondition) {
			heroModel.conditions.Remove (condition);
			condition.DestroyCondition ();
		}
	}

	public void ResetAttackCycle ()
	{
		delayCount = 0;
	}

	IEnumerator Attack ()
	{
		yield return new WaitForSecondsRealtime (2);
		// Human heroes owned elsewhere stop here, since their owner's client sends their attack
		// RPCs.
		if (!heroModel.isMine && heroModel.isHuman) {
			yield break;
		}

		// With a delay of 0 the hero never attacks on its own.
		if (heroModel.attackDelay == 0) {
			ResetAttackCycle ();
			yield break;
		}

		while (true) {
			yield return new WaitForSecondsRealtime (0.1f);
			// During a duel, each tick moves the hero back to slot 1 if it has left it.
			if (isDuel) {
				if (heroModel.SlotID != 1) {
					StartDuel ();
				}
			}
			// This only adds one extra 0.1 second wait; the attack cycle still runs after it.
			if (heroModel.isAttacking || heroModel.isSwapping) {
				yield return new WaitForSecondsRealtime (0.1f);
			}

			if (isMine || !heroModel.isHuman) {
				AttackCycle ();
			}
		}
	}

	/// <summary>
	/// Set by AttackNow and cleared by CmdAttackHero; until then AttackCycle skips its timer
	/// resets.
	/// </summary>
	bool setToAttack;
	public void AttackNow ()
	{
    setToAttack = true;
		photonView.RPC ("CmdAttackHero", PhotonTargets.All);
	}

	public void AttackCycle ()
	{
    if (!setToAttack) {
      // A reset puts the timer at 0, but the same tick still adds 0.1 below.
      if (heroModel.isDead || heroModel.isAttacking || m_isDisabled || heroModel.isStunned) {
        ResetAttackCycle ();
      }

      // Non-ranged heroes in slot 3 or higher are reset every tick, so they attack only when
      // forced.
      if (heroModel.SlotID >= 3 && heroModel.attackType != HeroAttackType.RANGED) {
        ResetAttackCycle ();
      }
    }

		if (heroModel.isFrozen) {
			return;
		}

		delayCount += 0.1f;

		if (IsTargetAvailable ()) {
			// Example: with a delay of 1.5 it takes about 15 ticks, roughly 1.5 seconds, to
			// attack; the timer is not reset here.
			if (delayCount >= heroModel.attackDelay) { 
				photonView.RPC ("CmdAttackHero", PhotonTargets.All);
			}
		} else {
			//Trava na barra de ataque, caso não tenha 'target'
			if (delayCount >= heroModel.attackDelay) {
				// Clamping keeps the bar at 1.0 until a target is available again.
				delayCount = heroModel.attackDelay;
			}
		}		

		if (attackBarDisabled) {
			return;
		}
		if (isMine || heroModel.isHuman) {
			// Example: delayCount 0.6 with a delay of 1.5 fills the bar to 0.4.
			heroModel.slot.UpdateAttackBar (delayCount / heroModel.attackDelay);
		}
	}

	bool IsTargetAvailable ()
	{
		//Necessidade de alvo atrás pelo slot 1
		if (heroModel.slot.frontSlot.heroModel.isDead && heroModel.heroAttack.requireFrontTarget) {
			return false;
		}
		return true;
	}

	public void SetHeroToSlot (int newSlot, bool resetPosition)
	{
		// Outside a room the handler is called directly instead of through an RPC.
		if (PhotonNetwork.room != null) {
			photonView.RPC ("RpcSetHeroToSlot", PhotonTargets.All, newSlot, resetPosition);
		} else {
			RpcSetHeroToSlot (newSlot, resetPosition);
		}
	}

	[PunRPC]
	public void RpcSetHeroToSlot (int newSlot, bool resetPosition)
	{
		heroView.SetHeroToSlot (newSlot, resetPosition);
		heroModel.SlotID = newSlot;
		heroModel.slot.heroController = this;
	}

	public void SwapHero (HeroModel hero1, HeroModel hero2, bool hasCost = true)
	{
		if (!isDuel) {
			//Ratoeira para não mover durante duelo nem da swap (usada nos bots)
			if (m_isDisabled || !matchStarted || heroModel.isFrozen) {
				SwapManager.instance.SwapInputFailed (hero1, hero2);
				return;
			}
		}

		if (hero1.deathAnimationPlaying || hero2.deathAnimationPlaying) { //Don't move dead heroes
			return;
		}

		if (hero1.isSwapping || hero2.isSwapping) {
			return;
		}

		if (hero1.isWaitingSwap || hero2.isWaitingSwap) {
			return;
		}

    // A dead hero in slots 0 to 2 cannot be moved while the hero behind it is alive.
    if (hero1.SlotID < 3 && hero1.isDead && !hero1.slot.backSlot.heroModel.isDead) {
			return;
		}

		if (hero2.SlotID < 3 && hero2.isDead && !hero2.slot.backSlot.heroModel.isDead) {
			return;
		}

		// If either hero is attacking or stunned, the swap is queued; both flags make later
		// requests for these heroes return early.
		if (!hero1.CanSwap || !hero2.CanSwap) {
			hero1.isWaitingSwap = true;
			hero2.isWaitingSwap = true;
			StartCoroutine (WaitAndSwap (hero1, hero2, hasCost));
			return;
		}

		if (hasCost) {
			// Each paid swap costs one action point.
			heroModel.actionPointsHandler.AddAP (-1);
		}
		SwapManager.instance.SwapHero (hero1, hero2);
	}

	IEnumerator WaitAndSwap (HeroModel hero1, HeroModel hero2, bool hasCost)
	{
		hero1.isWaitingSwap = true;
		hero2.isWaitingSwap = true;

		hero2.slot.ToggleSwapFeedback(true);
		hero1.slot.ToggleSwapFeedback(true);

		// Polls every 0.1 seconds until both heroes can swap.
		while (!hero1.CanSwap || !hero2.CanSwap) {
			yield return new WaitForSecondsRealtime (0.1f);
		}

		hero1.isWaitingSwap = false;
		hero2.isWaitingSwap = false;

		if (hero1.deathAnimationPlaying || hero2.deathAnimationPlaying) { //Don't move dead heroes
			yield break;
		}

		// Death and ongoing swaps are checked again, because either may have changed while
		// waiting.
		if (hero1.isSwapping || hero2.isSwapping || hero1.isDead || hero2.isDead) {
			yield break;
		}

		// Unlike the direct path, this marks both heroes as swapping before SwapManager is called.
		hero1.isSwapping = true;
		hero2.isSwapping = true;
		if (hasCost) {
			heroModel.actionPointsHandler.AddAP (-1);
		}
		SwapManager.instance.SwapHero (hero1, hero2);
	}
	
	/// <summary>
	/// Runs from HeroModel.onSwap after the new slot ID is stored, so heroModel.slot is the new
	/// slot. The timer is reset if a living hero held the slot and no attack is forced, and then
	/// this controller is recorded as the slot's occupant.
	/// </summary>
	void OnSwap ()
	{
    var slot = heroModel.slot;
    if (slot.heroToSwap != null && !slot.heroToSwap.heroModel.isDead && !setToAttack) {
      delayCount = 0;
    }
    slot.heroToSwap = this;
  }

	[PunRPC]
	void CmdAttackHero ()
	{
		setToAttack = false;
		// Every client runs the attack routine; isMine tells it whether this client owns the hero.
		StartCoroutine (heroModel.heroAttack.DoAttack (this, isMine));
	}

	public void AttackAnimation (int attackAmount, float attackDelay)
	{
		StartCoroutine (heroView.AttackAnimationRoutine (attackAmount, attackDelay));
	}

	public void DamageArmor ()
	{
		heroModel.armor--;
		if (heroModel.OnArmorReduction != null) {
			heroModel.OnArmorReduction ();
		}
	}

	public void DamageHp (int amount, bool isCritical, bool isBlock, EffectType effectType = EffectType.NORMAL)
	{		
		// A critical hit turns NORMAL or SPECTRAL into CRITICAL; other effect types are kept.
		if (isCritical) {
			if (effectType == EffectType.NORMAL 
				|| effectType == EffectType.SPECTRAL) {
				effectType = EffectType.CRITICAL;
			}
		}

		if (isBlock) {
			// A block replaces any effect type, including CRITICAL.
			effectType = EffectType.BLOCK;
		}

		// Negative damage becomes 0, so this method never heals; HealHp does that.
		if (amount < 0) {
			amount = 0;
		}
		
		heroModel.SetHp (amount, effectType);
	}

	public void HealHp (int amount)
	{
		if (heroModel.onHeroHealed != null) {
			heroModel.onHeroHealed ();
		}
		// SetHp subtracts the change, so a negative amount raises HP.
		heroModel.SetHp (-amount, EffectType.HEAL);
	}

	public void OnDeath (HeroModel heroModel)
	{
		// Routed through the server so all clients run RpcDeath in the same order as the HP RPCs.
		photonView.RPC ("RpcDeath", PhotonTargets.AllViaServer);
	}

	[PunRPC]
	void RpcDeath ()
	{
		// These assignments go through HeroModel's setters, which are buffered RPCs themselves.
		heroModel.isDead = true;
		heroModel.isAttacking = false;
		heroModel.isStunned = false;
		heroModel.isSwapping = false;
		heroView.transform.parent = heroModel.slot.transform;

		// Running position tweens are disabled so they cannot fight the 0.3 second tween back to
		// the slot origin.
		var tweens = heroView.gameObject.GetComponents<TweenPosition> ();
		foreach (var tween in tweens) {
			tween.enabled = false;
		}

		TweenPosition.Begin (heroView.gameObject, 0.3f, Vector3.zero);

		// Equipment and conditions are hidden but stay in their lists.
		foreach (Equipment equipment in heroModel.equipments) {
			if (equipment != null) {
				equipment.gameObject.SetActive (false);
			}
		}
		foreach (Condition condition in heroModel.conditions) {
			if (condition != null) {
				condition.gameObject.SetActive (false);
			}
		}
	}

	public void DisableHero ()
	{
		if (!heroModel.isDead) {
			// Live heroes slide back to the origin before the flag changes; enabling does the
			// same.
			TweenPosition.Begin (heroModel.heroApperance.gameObject, 0.3f, Vector3.zero);
		}
		m_isDisabled = true;
	}

	public void EnableHero ()
	{
		if (!heroModel.isDead) {
			TweenPosition.Begin (heroModel.heroApperance.gameObject, 0.3f, Vector3.zero);
		}
		m_isDisabled = false;
	}
}
