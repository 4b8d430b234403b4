/*
 * Holds one battlefield position and the hero currently in it, and drives that position's life
 * bar, SP bar, equipment icon and feedback highlights. IDs 0 to 2 form the front row and 3 to 5
 * the back row, and SlotID ± 3 pairs each front slot with the one behind it. SwapDone and HeroDead
 * use that pairing to bring a living back hero forward when the front hero is dead. The mouse
 * handlers record the pressed and hovered slots in TargetManager's static fields. Release
 * validates those slots before asking for a swap, then ClearSwap resets both.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class Slot : MonoBehaviour
{
    public System.Action onSlotHeroDead;

    public int SlotID;
    public int teamID;
    public Slot frontSlot;
    public Slot backSlot;

    public HeroController heroController;
    /// <summary>
    /// SwapDone makes this the slot's hero and then clears it; while it is null, SwapDone does
    /// nothing.
    /// </summary>
    public HeroController heroToSwap = null;

    public GameObject mouseOverEffect;
    public GameObject swapFeedback;
    public GameObject cardFeedback;
    public GameObject negativeCardFeedback;

    [Header("INDEX 0 IS THE SP BAR")]
    [SerializeField]
    Image[] attackUI;

    [SerializeField]
    Image[] attackUICircle;

    [SerializeField]
    Canvas attackCanvas;

    [Header("INDEX 0 IS THE LIFE BAR")]
    [SerializeField]
    Image[] lifeUI;

    [SerializeField]
    Image[] lifeUICircle;

    public Image equipment, equipmentVisual;
    public Animator equipmentAnimator;

    /// <summary>
    /// This reads through heroController, so it needs a controller assigned. After SwapDone it
    /// refers to the incoming hero.
    /// </summary>
    public HeroModel heroModel { get { return heroController.heroModel; } }

    ActionPointsHandler apHandler;
    Image[] currentAttackUI;
    Image[] currentLifeUI;

    public bool isMine;

    bool m_gameEnded = false;
    public int[] possibleSwipeID;

    public float explosionDelay;
    public GameObject explosionEffect;
    public Image spriteImage;

    /// <summary>
    /// Picks the horizontal or circle UI set once, from saved settings. All later bar updates go
    /// through currentLifeUI and currentAttackUI, and the other set is hidden. Index 0 of each set
    /// is the bar whose fill changes.
    /// </summary>
    void Awake() {
        bool isHorizontal = LocalGameData.MetaData.IsHorizontalUI;
        currentLifeUI = isHorizontal ? lifeUI : lifeUICircle;
        currentAttackUI = isHorizontal ? attackUI : attackUICircle;
        attackCanvas.sortingOrder = isHorizontal ? 0:1;

        // Hide the unnecessary ones
        Image[] unusedLifeUI = isHorizontal ? lifeUICircle : lifeUI;
        Image[] unusedAttackUI = isHorizontal ? attackUICircle : attackUI;

        foreach (Image image in unusedLifeUI) image.gameObject.SetActive(false);
        foreach (Image image in unusedAttackUI) image.gameObject.SetActive(false);
    }

    void Start ()
    {
        if (equipmentAnimator == null) {
            equipmentAnimator = equipment.GetComponent<Animator>();
        }
        // Start hides the SP bar for team 2, and SwapDone re-enables it only for team 1.
        if (teamID == 2)
            EnableDisableAttackBar(false);
        apHandler = ActionPointsHandler.instance;
    }
    


    /// <summary>
    /// Ativa o "mouse over" dos personagens
    /// </summary>
    /// <param name="toEnable"></param>
    public void ActivateMouseOverEffect(bool toEnable)
    {
        mouseOverEffect.SetActive(toEnable);
    }

    /// <summary>
    /// Atualiza a barrinha de vida do character
    /// </summary>
    public void UpdateLifeBar()
    {

        // Get the health percentage
        float value = heroModel.isDead ? 0 : (float)heroController.heroModel.hp / heroController.heroModel.maxHp;

        // Turn off LifeBar
        if (value <= 0)
        {
            foreach(Image image in currentLifeUI) image.canvasRenderer.SetAlpha(0);
        }
        // Turn on LifeBar
        else
        {
            foreach(Image image in currentLifeUI) image.canvasRenderer.SetAlpha(1);
        }

        // Example: hp 30 out of 100 gives a fill of 0.3. A dead or empty hero's bar was already
        // hidden by alpha 0 above, so this 0.02 floor only shows for a living hero with a tiny
        // share of hp left.
        if (value < 0.02f)
        {
            value = 0.02f;
        }

        // Cut the filling
        currentLifeUI[0].fillAmount = value;
    }

    /// <summary>
    /// value is a fill ratio from 0 to 1.
    /// </summary>
    public void UpdateAttackBar(float value) {
        currentAttackUI[0].fillAmount = value;
    }

    /// <summary>
    /// Desativa a barrinha de vida
    /// </summary>
    public void DisableLifeBar()
    {
        currentLifeUI[0].fillAmount = 0;

        foreach(Image image in currentLifeUI) image.canvasRenderer.SetAlpha(0);
    }

    /// <summary>
    /// Ativa ou desativa a barrinha de SP
    /// </summary>
    public void EnableDisableAttackBar(bool shouldEnable)
    {
        attackCanvas.gameObject.SetActive(shouldEnable);
    }

    /// <summary>
    /// Ativa o "Feedback" da carta selecionada pelo usuario sobre o character
    /// sinalizando que aquela carta pode ser usada
    /// <param name="toEnable">Ativa o feedback?</param>
    /// </summary>
    public void ShowCardFeedback(bool isNegative, bool toEnable)
    {
        if (isNegative)
        {
            negativeCardFeedback.SetActive(toEnable);
        }
        else
        {
            cardFeedback.SetActive(toEnable);
        }
    }

    /// <summary>
    /// Logica para a troca de posicao
    /// </summary>
    public void SwapDone()
    {
        if (heroToSwap == null)
        {
            return;
        }

        // heroController is replaced before heroModel is read, so from here on heroModel means the
        // incoming hero.
        heroToSwap.heroModel.isSwapping = false;

        heroController = heroToSwap;
        heroModel.isWaitingSwap = false;
        heroToSwap = null;

        swapFeedback.SetActive(false);

        if (teamID == 1)
            EnableDisableAttackBar(!heroModel.isDead);

        UpdateLifeBar();

        // Redraws the equipment icon without the equip animation. Otherwise HideEquipment hides
        // the icon and clears the model's sprite.
        if (heroModel.equipmentSprite != null) {
            ShowEquipment(heroModel.equipmentSprite, false);
        }
        else
        {
            HideEquipment();
        }

        if (heroModel.isDead) {
            negativeCardFeedback.SetActive(false);
            cardFeedback.SetActive(false);
        }
        
        

        // A living hero arriving in a back slot moves forward when the front slot of its column
        // holds a dead hero. Example: SlotID 4 checks slot 1. A local human's heroes are looked up
        // among the allies, and all others among the enemies.
        if (SlotID > 2 && !heroModel.isDead)
        {
            if (heroModel.isHuman && heroModel.isMine)
            {
                if (TargetManager.GetAllies()[SlotID - 3].heroModel.isDead)
                {
                    SwapManager.instance.SwapHeroByID(heroModel, SlotID - 3);
                }
            }
            else
            {
                if (TargetManager.GetEnemies()[SlotID - 3].heroModel.isDead)
                {
                    SwapManager.instance.SwapHeroByID(heroModel, SlotID - 3);
                }
            }
        }



        // A dead hero arriving in a front slot trades places with the back hero of its column if
        // that hero is alive. Example: SlotID 2 checks slot 5.
        if (SlotID <= 2 && heroModel.isDead)
        {
            if (heroModel.isHuman && heroModel.isMine)
            {
                if (!TargetManager.GetAllies()[SlotID + 3].heroModel.isDead)
                {
                    SwapManager.instance.SwapHeroByID(heroModel, SlotID + 3);
                }
            }
            else
            {
                if (!TargetManager.GetEnemies()[SlotID + 3].heroModel.isDead)
                {
                    SwapManager.instance.SwapHeroByID(heroModel, SlotID + 3);
                }
            }
        }
    }

    /// <summary>
    /// Ativa o "Swap Feedback" desse character para que o jogador
    /// possa ver com quais personagens esse player pode trocar de posicao
    /// <param name="isEnabled">Ativa o feedback?</param>
    /// </summary>
    public void ToggleSwapFeedback(bool isEnabled)
    {
        swapFeedback.SetActive(isEnabled);
    }



    /// <summary>
    /// Logica de morte do personagem
    /// </summary>
    public void HeroDead()
    {
        mouseOverEffect.SetActive(false);
        swapFeedback.SetActive(false);
        cardFeedback.SetActive(false);
        negativeCardFeedback.SetActive(false);

        // A front-row death starts EmptyFrontSwap with the slot behind it, on the dead hero's own
        // side. This happens before the onSlotHeroDead listeners are notified.
        if (SlotID <= 2)
        {
            if (heroController.heroModel.isMine)
            {
                StartCoroutine(EmptyFrontSwap(TargetManager.GetAllies()[SlotID + 3]));
            }
            else
            {
                StartCoroutine(EmptyFrontSwap(TargetManager.GetEnemies()[SlotID + 3]));
            }
        }

        if (onSlotHeroDead != null) {
            onSlotHeroDead();
        }

    }

    /// <summary>
    /// Moves the back hero forward only while this slot's hero is still dead and the back hero is
    /// either mine or not human. A remote human's heroes are therefore not moved from here. A null
    /// slot ends the coroutine without a swap.
    /// </summary>
    IEnumerator EmptyFrontSwap(Slot slot) {
        if (slot == null) {
            yield break;
        }

        if (heroModel.isDead)
        {
            if (slot.heroModel.isMine || !slot.heroModel.isHuman)
            {
                SwapManager.instance.SwapHeroByID(slot.heroModel, SlotID);
            }
        }

        yield return null;
    }

    /// <summary>
    /// Ativa o "mouseOverEffect"
    /// </summary>
    public void MouseOver()
    {
        if (!isMine)
            return;

        ActivateMouseOverEffect(true);
        TargetManager.mouseOverSlot = this;
    }

    /// <summary>
    /// Chama a logica de quando o usuario aperta o mouse para trocar uma carta
    /// </summary>
    public void Press()
    {
        TargetManager.mouseDownSlot = this;
        ToggleSwapFeedback(true);
    }

    /// <summary>
    /// Desativa o "mouseOverEffect"
    /// </summary>
    public void OnMouseOut(GameObject draggedObject)
    {
        // Turns off the hovered slot's swap highlight unless this slot is the one that was
        // pressed. mouseOverSlot is cleared only when the pointer is not over another Slot, so
        // moving between slots keeps a hover target.
        if (TargetManager.mouseOverSlot != null && this != TargetManager.mouseDownSlot)
        {
            TargetManager.mouseOverSlot.ToggleSwapFeedback(false);
        }

        ActivateMouseOverEffect(false);
        if (UICamera.hoveredObject.GetComponent<Slot>() == null)
        {
            TargetManager.mouseOverSlot = null;
        }
    }

    /// <summary>
    /// Chama a lógica de quando o usuario solta o mouse ou o dedo de troca carta
    /// </summary>
    public void Release()
    {
        cardFeedback.SetActive(false);
        // A swap needs one of the player's own slots to be released while both a pressed and a
        // hovered slot are recorded.
        if (isMine && TargetManager.mouseOverSlot != null && TargetManager.mouseDownSlot != null)
        {
            TargetManager.mouseDownSlot.ToggleSwapFeedback(false);
            TargetManager.mouseOverSlot.ToggleSwapFeedback(false);

            // A dead hero cannot be dragged, and a front hero cannot be dropped onto a dead back
            // hero. Either case cancels the swap.
            if (TargetManager.mouseDownSlot.heroController.heroModel.isDead)
            {
                ClearSwap();
                return;
            }

            if (TargetManager.mouseDownSlot.SlotID <= 2 && TargetManager.mouseOverSlot.SlotID >= 3 && TargetManager.mouseOverSlot.heroController.heroModel.isDead)
            {
                ClearSwap();
                return;
            }

            // The swap is blocked only when both heroes are frozen; one frozen hero does not stop
            // it.
            bool isFrozen = TargetManager.mouseOverSlot.heroController.heroModel.isFrozen && TargetManager.mouseDownSlot.heroController.heroModel.isFrozen;

            if (!isFrozen && TargetManager.mouseDownSlot != TargetManager.mouseOverSlot && SwapManager.instance.CheckSwap(TargetManager.mouseOverSlot.SlotID, TargetManager.mouseDownSlot.SlotID))
            {
                // At least 2 action points are needed. With 1 or 0, the not-enough-AP flash plays
                // and nothing swaps.
                if (apHandler.actionPoints > 1)
                {
                    if (heroController != null && !heroController.isDuel)
                    {
                        // The swap is requested through this released slot's controller and is
                        // skipped during a duel.
                        heroController.SwapHero(TargetManager.mouseDownSlot.heroModel, TargetManager.mouseOverSlot.heroModel, true);
                    }
                }
                else
                {
                    apHandler.FlashNotEnoughAP();
                }
            }
        }

        // Runs on every path that does not return early, so both static slot fields are cleared
        // after each release.
        ClearSwap();                                          
    }


    /// <summary>
    /// Reseta o estado da troca
    /// </summary>
    void ClearSwap()
    {
        if (TargetManager.mouseOverSlot != null)
        {
            TargetManager.mouseOverSlot.ToggleSwapFeedback(false);
        }

        if (TargetManager.mouseDownSlot != null)
        {
            TargetManager.mouseDownSlot.ToggleSwapFeedback(false);
        }

        TargetManager.mouseDownSlot = null;
        TargetManager.mouseOverSlot = null;
    }

    public void EndGame()
    {
        m_gameEnded = true;
        heroController.DisableHero();
    }

    public void ShowEquipment(Sprite sprite, bool animate = true) {
        equipment.gameObject.SetActive(true);
        if (animate) {
            equipmentAnimator.Play("Equip");
        }
        // CrossFadeAlpha fades the icon to full over half a second, ignoring time scale. Passing
        // animate false skips the Equip animation, as SwapDone does.
        equipmentVisual.CrossFadeAlpha(1, .5f, true);
        equipmentVisual.sprite = sprite;
    }

    public void HideEquipment() {
        // Clearing the model's sprite makes later SwapDone calls hide the icon for this hero as
        // well.
        heroModel.equipmentSprite = null;
        equipment.gameObject.SetActive(false);
    }

}
