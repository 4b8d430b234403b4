/*
 * Drives the on-screen side of one hero: it subscribes to its HeroModel's events in Start and
 * reacts with life-bar updates, battle text, squash tweens, sounds and death effects. Animation
 * goes through a Spine SkeletonAnimation when the model has one, otherwise through the model's
 * Animator. Attack and death are timed coroutines that read and write shared flags on the model
 * (isAttacking, deathAnimationPlaying, isDead, SlotID), and they report back to the hero's slot.
 * The slot the model points to must be set before swaps, damage or death events fire, since most
 * handlers call into it.
 */
using UnityEngine;
using System.Collections;
using com.zaltelio.standards;

/// <summary>
/// Handles the visual aspects of the attached hero.
/// </summary>
public class HeroView : MonoBehaviour {

    public Transform heroShadowTransform;
    public HeroModel heroModel;
    public GameObject deathEffect;

    private BattleTextHandler battleTextHandler;
    public AudioClip[] swapSFX;
    public AudioClip deathSFX;

    public GameObject damagedEffect;
    /// <summary>
    /// Zero means the hero's resting scale has not been captured yet; DamagedFeedback records it on
    /// the first hit.
    /// </summary>
    private Vector3 m_scale = Vector3.zero;

    void Start () {
		// Two handlers are attached to onHeroDamaged and two to onDeath, so each of those events
		// both refreshes the slot UI and plays feedback.
		heroModel.onHeroDamaged += UpdateLifebar;
		heroModel.OnHpChange += ShowHPChange;
        heroModel.OnArmorReduction += ShowArmorReduction;
        heroModel.onDeath += DisableLifeBar;
		heroModel.onDeath += OnDeath;
		heroModel.onSwap += MoveToSlot;
		heroModel.onHeroDamaged += OnHeroDamaged;

		battleTextHandler = FindObjectOfType<BattleTextHandler> ();

        // The shadow starts hidden.
        heroShadowTransform.gameObject.SetActive(false);
    }

    private void MoveToSlot()
	{
		// The model has already been assigned its new slot. Its transform is reparented under that
		// slot, and this object then tweens from its current local offset to the slot origin.
		heroModel.transform.SetParent (heroModel.slot.transform);
        TweenPosition.Begin(gameObject, heroModel.swapDelay, Vector3.zero);
        // Uses the same swapDelay as the tween, so the slot's SwapDone runs once the movement
        // should be complete.
        StartCoroutine(OnSwapFinished(heroModel.swapDelay));

		// Dead heroes still move to the new slot but do not play the jump.
		if (heroModel.animator != null && !heroModel.isDead)
		{
			PlayAnimation ("Jump");
		}

        // Random.Range with ints excludes the upper bound, so any index of swapSFX can be picked;
        // an empty array would have nothing to pick from.
        SoundManager.Instance.PlaySound(swapSFX[UnityEngine.Random.Range(0, swapSFX.Length)], 1f);
    }
    IEnumerator OnSwapFinished(float delay)
    {
        yield return new WaitForSeconds(delay);
        heroModel.slot.SwapDone();
    }

    private void OnHeroDamaged(HeroModel newHeroModel) {
        StartCoroutine(DamagedFeedback());
    }

    private IEnumerator DamagedFeedback()
    {
        // Captures the scale only once, because a second hit during an active squash would
        // otherwise record the already-squashed scale as the one to restore.
        if(m_scale == Vector3.zero)
        {
            m_scale = transform.localScale;
        }

        damagedEffect.SetActive(true);
        // Squashes Y and Z to 80% over 0.1 s while X stays the same. For example, (1,1,1) tweens
        // to (1,0.8,0.8) and then back to m_scale.
        TweenScale.Begin(gameObject, 0.1f, new Vector3((transform.localScale.x), transform.localScale.y * 0.8f, transform.localScale.z * 0.8f));
        yield return new WaitForSeconds(0.1f);
        TweenScale.Begin(gameObject, 0.1f, m_scale);
        damagedEffect.SetActive(false);
    }

    #region Hero appearence, position and slot

    /// <summary>
    /// Base on generate character
    /// </summary>
    /// <param name="heroAppearance"></param>
    public void SetHeroAppearence(GameObject heroAppearance)
    {
		// Attaches the appearance under this object at local origin with no rotation.
		heroAppearance.transform.parent = gameObject.transform;
        heroAppearance.transform.localPosition = Vector3.zero;
        heroAppearance.transform.localRotation = Quaternion.Euler(Vector3.zero);

        // Moving the shadow and the damage effect under the appearance makes them follow it when
        // the appearance is tweened during attacks, and hide with it on death.
        heroShadowTransform.parent = heroAppearance.transform;
        heroShadowTransform.localPosition = new Vector3(-0.08f, 0.27f, 0.155f);

        damagedEffect.transform.parent = heroAppearance.transform;

        PlayAnimation("Idle");
    }

    public void SetHeroToSlot(int newSlot, bool resetPosition)
    {
        // The parent comes from heroModel.slot, so the model's slot must already point at the
        // target slot.
        transform.parent = heroModel.slot.transform;
        transform.localRotation = Quaternion.Euler(0, 0, 0);
        if (resetPosition)
        {
            transform.localPosition = Vector3.zero;

        }
        // Only heroes that do not belong to the local player get their slot's attack bar turned
        // off.
        if(!heroModel.isMine)
        {
            heroModel.slot.EnableDisableAttackBar(false);
        }
    }
    #endregion

    #region Visual update member

    public void ShowHPChange(int change, EffectType effectType)
    {
        // A block shows its own text and returns early, so the life bar is not refreshed for it.
        if(effectType == EffectType.BLOCK)
        {
            battleTextHandler.ShowBlock(heroModel.heroApperance);
            return;
        }
        // The text color is chosen by the effect type's integer value used as an index into
        // textColors.
        battleTextHandler.ShowDamage(heroModel.heroApperance, change, battleTextHandler.textColors[(int)effectType]);
        UpdateLifebar();
    }

    public void ShowArmorReduction()
    {
        // Uses the fixed color entry 7 of textColors, not one picked by effect type.
        battleTextHandler.ShowArmorReduction(gameObject, heroModel.armor, battleTextHandler.textColors[7]);
    }

    private void DisableLifeBar(HeroModel newHeroModel) {
        heroModel.slot.DisableLifeBar();
    }

	private void UpdateLifebar(HeroModel newHeroModel = null) {
        heroModel.slot.UpdateLifeBar();
    }

	public void ShowEquipment ( Sprite sprite )
	{
		heroModel.equipmentSprite = sprite;

		heroModel.slot.ShowEquipment (heroModel.equipmentSprite, true);
	}

	public void HideEquipment ()
	{
		heroModel.equipmentSprite = null;

		heroModel.slot.HideEquipment ();
	}
    #endregion

    #region Attack Animation Coroutine

    public IEnumerator AttackAnimationRoutine(int attackAmount, float attackDelay)
    {
        if (heroModel.animator == null)
            yield break;

        // Remembers the slot at the start, so later checks can tell whether a swap moved the hero
        // mid-attack.
        int attackSlotID = heroModel.SlotID;

        GameObject heroAppearance = heroModel.heroApperance;

        if (heroModel.isDead) {
			TweenPosition.Begin (heroAppearance, 0.1f, Vector3.zero, false);
			heroModel.isAttacking = false;
			yield break;
		}

		// Only non-ranged heroes in slots below 3 lunge forward, tweening their appearance to
		// local Z 1.35. All others attack in place.
		if (heroModel.SlotID < 3 && heroModel.attackType != HeroAttackType.RANGED)
		{
			TweenPosition.Begin(heroAppearance, 0.15f, new Vector3(heroAppearance.transform.localPosition.x, heroAppearance.transform.localPosition.y, 1.35f), false);
		}
        
		// Each abort check sends the appearance back to its origin and clears isAttacking, so the
		// hero is not left lunged or flagged as attacking after dying or being swapped.
		if (heroModel.isDead || heroModel.SlotID != attackSlotID)
		{
			TweenPosition.Begin (heroAppearance, 0.1f, Vector3.zero, false);
			heroModel.isAttacking = false;
			yield break;
		}

		PlayAnimation ("Attack");

		// Realtime waits are not affected by Time.timeScale.
		yield return new WaitForSecondsRealtime (0.1f);

		if (heroModel.isDead || heroModel.SlotID != attackSlotID)
		{
			TweenPosition.Begin (heroAppearance, 0.1f, Vector3.zero, false);
			heroModel.isAttacking = false;
			yield break;
		}
		yield return new WaitForSecondsRealtime (0.3f);
		// After a hit that is not aborted, the time until isAttacking clears is 0.1 + 0.3 +
		// attackDelay + 0.3 s. With attackDelay 0.5, that is 1.2 s after the attack animation
		// starts.
		yield return new WaitForSecondsRealtime (attackDelay);

		yield return new WaitForSecondsRealtime(0.3f);
      
		heroModel.isAttacking = false;
		// Waits one more second with the flag cleared. If another attack has set isAttacking again
		// by then, this routine leaves idle and position to that newer attack.
		yield return new WaitForSecondsRealtime (1f);
		if (heroModel.isAttacking)
			yield break;
		if (!heroModel.isDead)
		{
			PlayAnimation ("Idle");
		}
		TweenPosition.Begin (heroAppearance, 0.2f, Vector3.zero, false);
	}
    #endregion

    #region Life

    public void OnDeath(HeroModel newHeroModel)
    {
		// Depends on heroModel.animator being present, because IS_DEAD is set on it directly.
		heroModel.animator.SetBool("IS_DEAD", true);
        StartCoroutine(DeathAnimation());
        deathEffect.SetActive(true);
        if (heroShadowTransform.gameObject.activeInHierarchy)
        {
			heroShadowTransform.gameObject.SetActive(false);
        }

        SoundManager.Instance.PlaySound(deathSFX, 1f);
    }
    #endregion

    #region DeathAnimation
    IEnumerator DeathAnimation()
    {
        yield return new WaitForSeconds(0.1f);
        // deathAnimationPlaying is true between the two short waits, from hiding the slot UI until
        // the appearance is deactivated.
        heroModel.deathAnimationPlaying = true;
		heroModel.slot.EnableDisableAttackBar (false);
		heroModel.slot.HideEquipment ();
        yield return new WaitForSecondsRealtime(0.1f);
        heroModel.heroApperance.SetActive(false);
		heroModel.deathAnimationPlaying = false;
		// The slot is told the hero died only after the appearance is hidden.
		heroModel.slot.HeroDead();
        yield return null;
    }

    /// <summary>
    /// Plays an animation clip with the name that is passed in
    /// </summary>
    /// <param name="clipName"></param>
    void PlayAnimation(string clipName)
    {
        // With a Spine skeleton, only "attack" and "idle" (any case) are handled and any other
        // clip such as "Jump" does nothing. The animation name gets "-back" for the local player's
        // heroes and "-front" for the opponent's, so "Attack" on an own hero plays "attack-back".
        if(heroModel.SkeletonAnimation != null)
        {
            string clip = clipName.ToLower();
            string direction = heroModel.isMine ? "-back" : "-front";

            string animationName = clip + direction;

            if(clip.Equals("attack"))
            {
                // Plays the attack once on track 0 and queues the looping idle of the same
                // direction after it.
                heroModel.SkeletonAnimation.state.SetAnimation(0, animationName, false);
                heroModel.SkeletonAnimation.state.AddAnimation(0, ("idle" + direction), true, 0f);
                // The 1.4 time scale is not reset by the idle branch, so it stays in effect after
                // the first attack.
                heroModel.SkeletonAnimation.timeScale = 1.4f;
            }
            else
                if (clip.Equals("idle"))
                {
                    heroModel.SkeletonAnimation.state.SetAnimation(0, animationName, true);
                }
        }
        else
        {
            // Without a skeleton, the clip name is passed to the Animator unchanged, without
            // lowercasing or a direction suffix.
            heroModel.animator.Play(clipName);
        }
    }
    #endregion
}
