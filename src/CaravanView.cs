/*
 * Builds and animates the caravan screen for three fixed slots. CreateHeroesCard fills each slot
 * with a hero card or a chest. CheckHiredHeroes greys used slots and drives the caravan cart on or
 * off screen. OpenPurchaseInfo and ReturnHeroToGrid move a clicked card into the hire panel and
 * back. The controller starts the coroutines for hire particles, the chest coin burst and the bell
 * restock, and it supplies the chest ID; tutorial slot data comes from the model.
 */
using UnityEngine;
using System.Collections;

public class CaravanView : CaravanElement
{
    public UIButton[] HeroesSlot
    {
        get
        {
            return heroesSlot;
        }
    }

    public UILabel TimeText
    {
        get
        {
            return timeText;
        }
    }

    public UIButton BtnHire
    {
        get { return btnHire; }
    }

    public UIButton BtnClose
    {
        get { return btnClose; }
    }

    [SerializeField]
    private GameObject heroCardPrefab, chestPrefab;
    [SerializeField]
    private UIButton[] heroesSlot;
    [SerializeField]
    private UIScrollView sView;
    [SerializeField]
    private UIGrid grid;
    [SerializeField]
    private UILabel timeText;
    [SerializeField]
    private Transform[] coins;
    [SerializeField]
    private Transform coinIcon;
    [SerializeField]
    private GameObject blockHelper;
    [SerializeField]
    private GameObject[] hireParticles;
    [SerializeField]
    private Animator caravanAnimator;
    [SerializeField]
    private Animator bellAnimator;
    /// <summary>
    /// The slot button currently moved into the hire panel. ReturnHeroToGrid uses it, so
    /// OpenPurchaseInfo has to run first.
    /// </summary>
    private Transform heroCard;
    [SerializeField]
    private AudioClip hiredHeroSound;
    [SerializeField]
    private AudioClip hiredHeroSound2;

    /// <summary>
    /// One spawned card or chest per slot, kept so the next rebuild can destroy it first.
    /// </summary>
    private GameObject[] cardsGOs = new GameObject[3];

    [Header("HERO INFOS")]
    [SerializeField]
    private HeroDescriptionHandler heroDescription;
    [SerializeField]
    private GameObject panelHire;
    [SerializeField]
    private GameObject hireBox;
    [SerializeField]
    private GameObject heroContainer;
    [SerializeField]
    private UIButton btnHire;
    [SerializeField]
    private UIButton btnClose;

    void OnDisable()
    {
        StopCoroutine("CoinsAnim");
        StopCoroutine("ReturnHeroToGrid");
    }

    void Start()
    {
        hireBox.SetActive(false);

        EventDelegate.Set(btnHire.onClick, () => {
            manager.controller.OnClickHire();
        });
        // Closing the hero description routes to the controller, which returns the card only after
        // its close delay has passed.
        heroDescription.onClose = manager.controller.OnClickClose;
    }

    public void CreateHeroesCard()
    {
        int heroID = 0;
        HeroStats heroStats = null;
        // Exactly three slots are rebuilt, so the caravan array, the tutorial array and heroesSlot
        // each need at least three entries.
        for (int i = 0; i < 3; i++)
        {
            if (cardsGOs[i] != null)
            {
                Destroy(cardsGOs[i]);
            }
            if(LocalGameData.GeneralData.FirstPlay)
            {
                heroID = manager.model.LocalHeroesStats[i].heroID;
                heroStats = manager.model.LocalHeroesStats[i];
            }
            else
            {
                heroID = LocalGameData.CaravanData.caravanSlots[i].HeroID;
                heroStats = LocalGameData.CaravanData.caravanSlots[i].HeroStats;
            }
            if (heroID == manager.controller.ChestID)
            {
                GameObject newChest = NGUITools.AddChild(heroesSlot[i].gameObject, chestPrefab);
                // Anchors the chest widget to its slot.
                newChest.GetComponent<UIWidget>().SetAnchor(newChest.transform.parent);
                cardsGOs[i] = newChest;
            }
            else
            {
                GameObject newCard = NGUITools.AddChild(heroesSlot[i].gameObject, heroCardPrefab);

                HeroCardVisual heroCard = newCard.GetComponent<HeroCardVisual>();
                // Hero cards show their gold price and the player's current level for that hero.
                heroCard.SetVisuals(heroStats, true, LocalGameData.HeroData.GetCurrentLevel(heroStats.heroID));
                heroCard.ShowHidePrice(true);
                heroCard.GoldPrice = heroStats.price;
                cardsGOs[i] = newCard;
            }
        }
    }

    public void OpenPurchaseInfo(Transform heroSlot, int selectedHero, string atkIconName)
    {
        // The slot button itself is reparented into the hero container, which leaves the grid with
        // only the other slots.
        heroCard = heroSlot;
        panelHire.gameObject.SetActive(true);

        btnClose.gameObject.SetActive(true);
        heroCard.SetParent(heroContainer.transform);
        hireBox.SetActive(true);

        // Each remaining grid child gets a local x taken from its world x minus 5, and then the
        // grid repositions them.
        foreach (Transform child in grid.GetChildList())
        {
            child.localPosition = new Vector3(child.position.x - (5), 0f, 0f);
        }
        grid.Reposition();

        // Over 0.2 s the card slides to the centre of the container and widens to the container's
        // width.
        TweenPosition tp = TweenPosition.Begin(heroCard.gameObject, 0.2f, Vector3.zero);
        tp.method = UITweener.Method.EaseOut;
        TweenWidth.Begin(heroCard.GetComponent<UIWidget>(), 0.2f, heroContainer.GetComponent<UIWidget>().width);

        HeroStats curSelected = LocalGameData.GeneralData.FirstPlay? manager.model.LocalHeroesStats[selectedHero]
            : LocalGameData.CaravanData.caravanSlots[selectedHero].HeroStats;

        heroDescription.ShowDescription(curSelected, atkIconName, true, false);
    }

    /// <summary>
    /// _canEnable is false after a hire, so the bought slot's button stays off. The two waits let
    /// the 0.2 s width tween and the grid reposition finish before the panel hides, and in the
    /// tutorial the tutorial step advances only after that.
    /// </summary>
    public IEnumerator ReturnHeroToGrid(bool _canEnable = true)
    {
        hireBox.SetActive(false);

        btnClose.gameObject.SetActive(false);
        heroCard.SetParent(grid.transform);
        heroCard.GetComponentInChildren<HeroCardVisual>().ShowHidePrice(true);
        heroCard.GetComponentInChildren<HeroCardVisual>().AtkIcon.gameObject.SetActive(true);
        TweenWidth.Begin(heroCard.GetComponent<UIWidget>(), 
            0.2f, sView.GetComponent<SVResizeItems>().NewWidth);
        grid.Reposition();
        grid.repositionNow = true;
        yield return new WaitForSeconds(0.3f);
        if (_canEnable)
        {
            heroCard.GetComponent<UIButton>().isEnabled = true;
        }
        yield return new WaitForSeconds(0.1f);
        panelHire.gameObject.SetActive(false);

        if(LocalGameData.GeneralData.FirstPlay)
        {
            TutorialManager.Instance.controller.Step();
        }
    }

    public void CheckHiredHeroes()
    {
        int unavailableHeroes = 0;
        bool isSlotActive = false;

        // Counts slots that are no longer available: the tutorial reads the model flags and the
        // live game reads the server slot flags.
        for (int i = 0; i < 3; i++)
        {
            isSlotActive = LocalGameData.GeneralData.FirstPlay ?
                manager.model.IsSlotsActive[i]
                :LocalGameData.CaravanData.caravanSlots[i].isActive;

            heroesSlot[i].isEnabled = isSlotActive;

            if (!isSlotActive)
            {
                // An inactive chest outside the tutorial gets the sprite named baus2, the same
                // sprite CoinsAnim sets when a chest is opened.
                if (!LocalGameData.GeneralData.FirstPlay
                    && (LocalGameData.CaravanData.caravanSlots[i].HeroID == manager.controller.ChestID))
                {
                    heroesSlot[i].transform.GetChild(0).GetComponentInChildren<UISprite>().spriteName = "baus2";
                }

                // Used slots are greyed with half-alpha labels; available ones are restored to
                // white and full alpha.
                ChangeSlotColors(i, Color.grey, 0.5f);
                unavailableHeroes++;
            }
            else
            {
                ChangeSlotColors(i, Color.white, 1f);
            }
        }

        // When all three slots are used the cart is sent away; any available slot brings it in.
        AnimateCaravan(unavailableHeroes);
    }

    public IEnumerator AnimateBell()
    {
        bellAnimator.Play("BellAnim");
        // Restock sequence: the cart leaves to x -1.2 over 2 s, then jumps to x 1.2.
        // AnimateCaravan(0) then sees x above 1 and drives the cart in to 0 from the other side.
        MoveCaravan(-1.2f, 2f);

        yield return new WaitForSeconds(2f);

        caravanAnimator.transform.position = new Vector3(1.2f, caravanAnimator.transform.position.y, caravanAnimator.transform.position.z);
        AnimateCaravan(0);
    }

    private void AnimateCaravan(int unavailableHeroes = 0)
    {
        // x = 1 splits off-screen from on-screen. For example, two used slots give 2, which is
        // under 3, so a cart at x 1.2 moves to 0 and stops 2.5 s later. Three used slots move an
        // on-screen cart to -1.2. A cart already on the target side is left alone.
        if(unavailableHeroes < 3)
        {
            if(caravanAnimator.transform.position.x > 1f)
            {
                MoveCaravan(0f);

                StartCoroutine(StopCaravanAnimation(2.5f));
            }
        }
        else
        {
            if(caravanAnimator.transform.position.x < 1f)
            {
                MoveCaravan(-1.2f);
            }
        }
    }

    private void MoveCaravan(float xPos, float time = 3f)
    {
        Vector3 curPos = caravanAnimator.transform.position;
        iTween.MoveTo(caravanAnimator.gameObject, iTween.Hash("position", new Vector3(xPos, curPos.y, curPos.z), "time", time, "easetype", iTween.EaseType.easeOutQuad));

        // GetComponentsInChildren includes the caravan's own Animator, so the caravan switches to
        // Move along with its riders.
        Animator[] heroAnimators = caravanAnimator.GetComponentsInChildren<Animator>();
        foreach (Animator anim in heroAnimators)
        {
            anim.Play("Move");
        }
    }

    private IEnumerator StopCaravanAnimation(float time)
    {
        yield return new WaitForSeconds(time);

        // After the wait, a small punch jolts the cart while each animator switches to Stop.
        iTween.PunchPosition(caravanAnimator.gameObject, new Vector3(-0.05f, 0f, 0f), 5f);
        Animator[] heroAnimators = caravanAnimator.GetComponentsInChildren<Animator>();
        foreach (Animator anim in heroAnimators)
        {
            anim.Play("Stop");
        }
    }

    private void ChangeSlotColors(int _slotIndex, Color _color, float _alpha)
    {
        UISprite[] slotSPs = heroesSlot[_slotIndex].GetComponentsInChildren<UISprite>();
        foreach (UISprite sprite in slotSPs)
        {
            // Sprites named generic_box keep their colour.
            if (!sprite.spriteName.Equals("generic_box"))
            {
                sprite.color = _color;
            }
        }
        UILabel[] slotLBs = heroesSlot[_slotIndex].GetComponentsInChildren<UILabel>();
        foreach (UILabel label in slotLBs)
        {
            label.alpha = _alpha;
        }
    }

    public IEnumerator ShowHireEffects(HeroStats _heroStats, int _curClicked)
    {
        // Waits 0.6 s, longer than the 0.4 s of waits in ReturnHeroToGrid, before placing the
        // burst at the slot at z -1.
        yield return new WaitForSeconds(0.6f);
        int particleIndex = 0;
        Vector3 particlePos = heroesSlot[_curClicked].transform.position;
        particlePos.z = -1f;

        // Rarity picks particle prefab index 0 to 3, and any other rarity falls back to 0, so
        // hireParticles needs four entries.
        if (_heroStats.rarity == Rarity.Common)
        {
            particleIndex = 0;
        }
        else if (_heroStats.rarity == Rarity.Rare)
        {
            particleIndex = 1;
        }
        else if (_heroStats.rarity == Rarity.UltraRare)
        {
            particleIndex = 2;
        }
        else if (_heroStats.rarity == Rarity.Legendary)
        {
            particleIndex = 3;
        }

        SoundManager.Instance.PlaySound(hiredHeroSound, 3f);
        SoundManager.Instance.PlaySound(hiredHeroSound2, 3f);

        GameObject particle = Instantiate(hireParticles[particleIndex], particlePos, Quaternion.Euler(new Vector3(-90f,0f,0f))) ;
        // Each particle instance is destroyed 2 s after it spawns.
        Destroy(particle, 2f);
    }

    public IEnumerator CoinsAnim(int _curClicked)
    {
        float randX = 0f, randY = 0f;
        float newScale = 0.1f;
        Vector3 prePos = Vector3.zero;
        Transform slot = heroesSlot[_curClicked].transform;
        slot.GetChild(0).GetComponentInChildren<UISprite>().spriteName = "baus2";
        // The chest slot gets its opened sprite and is disabled right away, and blockHelper stays
        // active until the animation ends.
        heroesSlot[_curClicked].isEnabled = false;
        blockHelper.SetActive(true);

        // Needs at least ten coin transforms. Each coin starts at the slot and scatters up to 0.2
        // units in x and y over 2 s.
        for (int i = 0; i < 10; i++)
        {
            coins[i].gameObject.SetActive(true);
            coins[i].position = slot.position;

            randX = UnityEngine.Random.Range(-0.2f, 0.2f);
            randY = UnityEngine.Random.Range(-0.2f, 0.2f);

            prePos = coins[i].position + new Vector3(randX, randY, 0f);

            iTween.MoveTo(coins[i].gameObject, iTween.Hash("position", prePos, "time", 2f, "easetype", "easeOutCirc"));
        }

        yield return new WaitForSeconds(0.5f);

        int count = 0;
        while (count < 10)
        {
            // Every 0.1 s one coin flies to the coin icon. The slot scale flips on each pass
            // because newScale alternates between 0 and 0.1, giving 1.1, then 1.0, and so on.
            iTween.MoveTo(coins[count].gameObject, iTween.Hash("position", coinIcon.position, "time", 0.75f, "easetype", "easeInBack"));

            count++;

            if (count % 1 == 0)
            {
                newScale = 0.1f - newScale;
                TweenScale.Begin(slot.gameObject, 0.09f, new Vector3(1.1f - newScale, 1.1f - newScale, 1.1f - newScale));
            }

            yield return new WaitForSeconds(0.1f);
        }

        yield return new WaitForSeconds(0.25f);

        // Every coin transform is hidden, not only the ten that moved, before the hired states are
        // redrawn.
        for (int i = 0; i < coins.Length; i++)
        {
            coins[i].gameObject.SetActive(false);
        }

        CheckHiredHeroes();
        blockHelper.SetActive(false);
    }
}
