/*
 * Drives a computer opponent as a timed state machine. Start spawns a networked GuildPlayer for
 * it, sets the card and hero levels from the local player's averages and difficulty, and hooks the
 * AP and match events. After each random delay, Act runs the coroutine whose name matches the
 * current state. Each of those coroutines runs one step and then sets the next state. A round goes
 * from card setup through the AP check, front-row check, hero condition check and optional swap to
 * playing a card, which returns to card setup. APValue rises through AddAP and falls when a card
 * is played.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IAController : MonoBehaviour
{
    public IADifficulty difficulty;
    public GuildPlayer guildPlayer;


    private IAState m_state;

    private ActionPointsHandler APHandler;

    /// <summary>
    /// A new random delay between minDelay and maxDelay is drawn each time Act waits, so the AI's
    /// pauses between steps vary.
    /// </summary>
    private float respondeDelay { get { return Random.Range(minDelay, maxDelay); } }

    private IAModel IAModel;

    public float minDelay;
    public float maxDelay;

    /// <summary>
    /// Action points the AI can spend, raised by one per AddAP up to maxAPValue and reduced by a
    /// played card's apCost.
    /// </summary>
    public int APValue;
    private const int maxAPValue = 11;

    private int randomConfiguration;

    public List<CardViewController> cards;

    public CardViewController nextCardToUse;
    /// <summary>
    /// The cost of nextCardToUse, cached when the card is picked so CHECKING_CARD_AP can compare it
    /// with APValue.
    /// </summary>
    private int nextCardManaCost;

    /// <summary>
    /// Filled by CHECKING_HERO_CONDITIONS and emptied by SWAP, so each round builds these lists
    /// again from the current board.
    /// </summary>
    private List<HeroModel> heroToSwap;
    private List<HeroModel> heroToRetreat;

    private bool deckSet;

    public DeckManager deckManager;

    /// <summary>
    /// Setting state runs InternalSetState, which can change the value that is stored; see
    /// CARD_SETUP there.
    /// </summary>
    public IAState state { get { return m_state; } set { InternalSetState(value); } }

    public Equipment[] equipmentModifier;

    void Start()
    {
        GameObject player = PhotonNetwork.Instantiate("GuildPlayer", new Vector3(0f, 0f, 0f), Quaternion.identity, 0);
        guildPlayer = player.GetComponent<GuildPlayer>();

        IAModel = GetComponent<IAModel>();

        if (difficulty == IADifficulty.EASY)
        {
            // Random.Range with int arguments excludes the max, so easy adds 0, medium adds 1 or
            // 2, and hard adds 2 or 3 to the floored average. For example, a 7.6 average on hard
            // gives 9 or 10.
            IAModel.IAHeroLevel = Mathf.FloorToInt(LocalGameData.HeroData.GetCurrentHeroTeamAverageLevel()) + Random.Range(0, 1);//easy
            IAModel.IACardLevel = Mathf.FloorToInt(LocalGameData.DeckData.GetCurrentDeckAverageLevel()) + Random.Range(0, 1);
        }
        if (difficulty == IADifficulty.MEDIUM)
        {
            IAModel.IAHeroLevel = Mathf.FloorToInt(LocalGameData.HeroData.GetCurrentHeroTeamAverageLevel()) + Random.Range(1, 3);//medium
            IAModel.IACardLevel = Mathf.FloorToInt(LocalGameData.DeckData.GetCurrentDeckAverageLevel()) + Random.Range(1, 3);
        }
        if (difficulty == IADifficulty.HARD)
        {
            IAModel.IAHeroLevel = Mathf.FloorToInt(LocalGameData.HeroData.GetCurrentHeroTeamAverageLevel()) + Random.Range(2, 4);//hard
            IAModel.IACardLevel = Mathf.FloorToInt(LocalGameData.DeckData.GetCurrentDeckAverageLevel()) + Random.Range(2, 4);
        }

        // A negative hero level becomes 1 and a negative card level becomes 0, and both are capped
        // at 30.
        if (IAModel.IAHeroLevel < 0)
            IAModel.IAHeroLevel = 1;
        if (IAModel.IAHeroLevel > 30)
            IAModel.IAHeroLevel = 30;

        if (IAModel.IACardLevel < 0)
            IAModel.IACardLevel = 0;
        if (IAModel.IACardLevel > 30)
            IAModel.IACardLevel = 30;

        Debug.Log("IA LEVEL: " + IAModel.IAHeroLevel + " " + IAModel.IACardLevel);

        guildPlayer.SetupAsIA(IAModel);
        // The spawned player is allocated to table slot 2.
        player.GetComponent<GuildPlayer>().OnlinePlayerAllocation(2);

        APHandler = FindObjectOfType<ActionPointsHandler>();
        // Each AP tick from the shared handler goes through AddAP, so the AI earns points at the
        // same pace the handler gives them out.
        APHandler.OnApAdded += AddAP;

        FindObjectOfType<MatchFSM>().onStartMatch += StartIA;
        FindObjectOfType<MatchFSM>().onEndMatch += EndIA;

        // IAModel picks this index in its Awake, which Unity runs before this Start, so the deck
        // below and the hero team come from the same configuration.
        randomConfiguration = IAModel.randomConfiguration;

        // Act's first step waits a delay before touching state, so the lists created just below
        // already exist when any state coroutine runs.
        StartCoroutine(Act());

        heroToSwap = new List<HeroModel>();
        heroToRetreat = new List<HeroModel>();

        // Moves this object far from the origin.
        transform.position = new Vector3(10000, 10000);

        deckManager = FindObjectOfType<DeckManager>();
    }

    void EndIA()
    {
        // The GAME_ENDED coroutine only yields, so Act keeps ticking but the AI takes no further
        // action.
        state = IAState.GAME_ENDED;
    }

    void StartIA()
    {
        // Each equipment entry is inserted into every hero on the AI team before the first card is
        // dealt.
        foreach (Equipment equipment in equipmentModifier)
        {
            foreach (Slot slot in TargetManager.GetIATeam())
            {
                slot.heroController.InsertEquipment(equipment.name, 1);
            }
        }

        state = IAState.CARD_SETUP;
    }

    void DrawAndInstantiateCards()
    {
        // The deck is instantiated once: each prefab of the chosen configuration goes under the
        // parent of the cardSlots entry with the same index, so cardSlots needs at least as many
        // entries as the deck.
        if (!deckSet)
        {
            for (int i = 0; i < IAModel.configuration[randomConfiguration].deck.Length; i++)
            {
                GameObject cardObject = Instantiate(IAModel.configuration[randomConfiguration].deck[i], IAModel.cardSlots[i].transform.parent);
                cards.Add(cardObject.GetComponent<CardViewController>());
                cardObject.GetComponent<CardModel>().isHuman = false;
                cardObject.GetComponent<CardModel>().level = IAModel.IACardLevel;
                cardObject.transform.localPosition = Vector3.zero;
            }

            foreach (CardViewController card in cards)
            {
                card.model = card.gameObject.GetComponent<CardModel>();
            }

            // deckSet stays false if the deck was empty, so an empty configuration is tried again
            // on the next call.
            deckSet = cards.Count > 0;
        }

        if (cards.Count > 0)
        {
            // A random card from the whole hand is chosen each time, so the same card can come up
            // several times in a row.
            nextCardToUse = cards[Random.Range(0, cards.Count)];
            nextCardManaCost = nextCardToUse.model.apCost;
        }
    }

    void InternalSetState(IAState state)
    {
        // The parameter hides the property, so the reassignment below only changes what is stored.
        // Setting CARD_SETUP deals or re-picks a card and stores CHECKING_CARD_AP, so the
        // CARD_SETUP coroutine is never reached through this setter.
        if (state == IAState.CARD_SETUP)
        {
            DrawAndInstantiateCards();
            state = IAState.CHECKING_CARD_AP;
        }
        if (state == IAState.CHECKING_CARD_AP)
        {
        }
        if (state == IAState.CHECKING_NEXT_ACTION)
        {

        }
        if (state == IAState.SWAP)
        {

        }
        if (state == IAState.USING_CARD)
        {

        }
        if (state == IAState.CHECKING_HERO_CONDITIONS)
        {

        }
        if (state == IAState.CHECKING_FRONT_ROW_TARGETS)
        {

        }

        m_state = state;
    }

    IEnumerator CARD_SETUP()
    {
        yield return null;
    }

    /// <summary>
    /// Checks the rows for a swap. It looks for indices 0 to 2 where the GetAllies slot's hero is
    /// alive but its frontSlot hero is dead, and the same on the AI team. When both sides have such
    /// a spot, it swaps a chosen AI hero, either with the front hero across from the picked ally
    /// index or with a neighbour.
    /// </summary>
    IEnumerator CHECKING_FRONT_ROW_TARGETS()
    {
        foreach (Slot slot in TargetManager.GetIATeam())
        {
            // A slot below 3 whose own hero and frontSlot hero are both alive ends the check
            // straight away without any swap.
            if (slot.SlotID < 3 && (slot.frontSlot.heroModel.isDead == false && slot.heroModel.isDead == false))
            {
                state = IAState.CHECKING_HERO_CONDITIONS;
                yield break;
            }
            else
            {
                List<int> deadPositions = new List<int>();
                for (int i = 0; i < 3; i++)
                {
                    if (TargetManager.GetAllies()[i].heroModel.isDead == false && TargetManager.GetAllies()[i].frontSlot.heroModel.isDead == true)
                    {
                        deadPositions.Add(i);
                    }
                }

                if (deadPositions.Count <= 0)
                {
                    state = IAState.CHECKING_HERO_CONDITIONS;
                    yield break;
                }

                int id = deadPositions[Random.Range(0, deadPositions.Count)];

                List<int> deadTeamPositions = new List<int>();
                for (int i = 0; i < 3; i++)
                {
                    if (TargetManager.GetIATeam()[i].heroModel.isDead == false && TargetManager.GetIATeam()[i].frontSlot.heroModel.isDead == true)
                    {
                        deadTeamPositions.Add(i);
                    }
                }

                if (deadTeamPositions.Count <= 0)
                {
                    state = IAState.CHECKING_HERO_CONDITIONS;
                    yield break;
                }

                Slot backRowSlot = TargetManager.GetIATeam()[deadTeamPositions[Random.Range(0,deadTeamPositions.Count)]];

                Slot frontRowSlot = TargetManager.GetAllies()[id];

                // Adjacent indices, e.g. backRowSlot 1 and id 2, swap the AI hero with the hero in
                // front of the picked ally slot.
                if (Mathf.Abs(backRowSlot.SlotID - id) == 1)
                {
                    SwapManager.instance.SwapHero(backRowSlot.heroModel, frontRowSlot.frontSlot.heroModel);
                    state = IAState.CHECKING_HERO_CONDITIONS;
                    yield break;
                }
                else
                {
                    // Otherwise a coin flip picks a side to try first, so the swap goes to SlotID
                    // + 1 or SlotID - 1. The index is kept within 0 to 2, so slot 2 always falls
                    // back to 1 and slot 0 to 1.
                    int rand = Random.Range(0, 2);

                    if (rand == 0)
                    {
                        if (backRowSlot.SlotID + 1 < 3)
                        {
                            SwapManager.instance.SwapHero(backRowSlot.heroModel, TargetManager.GetIATeam()[backRowSlot.SlotID + 1].heroModel);
                            state = IAState.CHECKING_HERO_CONDITIONS;
                            yield break;
                        }
                        else if (backRowSlot.SlotID - 1 >= 0)
                        {
                            SwapManager.instance.SwapHero(backRowSlot.heroModel, TargetManager.GetIATeam()[backRowSlot.SlotID - 1].heroModel);
                            state = IAState.CHECKING_HERO_CONDITIONS;
                            yield break;
                        }
                    }
                    else
                    {
                        if (backRowSlot.SlotID - 1 >= 0)
                        {
                            SwapManager.instance.SwapHero(backRowSlot.heroModel, TargetManager.GetIATeam()[backRowSlot.SlotID - 1].heroModel);
                            state = IAState.CHECKING_HERO_CONDITIONS;
                            yield break;
                        }
                        else if (backRowSlot.SlotID + 1 < 3)
                        {
                            SwapManager.instance.SwapHero(backRowSlot.heroModel, TargetManager.GetIATeam()[backRowSlot.SlotID + 1].heroModel);
                            state = IAState.CHECKING_HERO_CONDITIONS;
                            yield break;
                        }
                    }
                }
            }
        }

        yield return null;
    }

    IEnumerator GAME_ENDED()
    {
        yield return null;
    }

    IEnumerator CHECKING_CARD_AP()
    {
        if (nextCardToUse != null)
        {
            // A card needs at least as much AP as its cost, e.g. 5 AP can play a 5-cost card.
            if (APValue >= nextCardManaCost)
            {
                state = IAState.USING_CARD;
                yield break;
            }
            else
            {
                // When the card is 6 or more AP out of reach, Random.Range(0, 10) > 7 gives 8 or
                // 9, a 20% chance to re-pick a card. For example, cost 10 with 3 AP is 7 short.
                // Otherwise the AI keeps saving AP and checks the board.
                if (nextCardToUse.model.apCost - APValue >= 6 && Random.Range(0, 10) > 7)
                    state = IAState.CARD_SETUP;
                else
                    state = IAState.CHECKING_FRONT_ROW_TARGETS;
            }
        }
        else
        {
            state = IAState.CHECKING_FRONT_ROW_TARGETS;
        }

        yield return null;
    }

    /// <summary>
    /// Stunned heroes in heroToSwap take priority over low-HP heroes in heroToRetreat. One hero is
    /// chosen at random and swapped with the first slot in its possibleSwipeID whose hero is alive
    /// and CanSwap. The list is cleared whether or not a swap happened.
    /// </summary>
    IEnumerator SWAP()
    {
        if (heroToSwap.Count > 0)
        {
            int rand = Random.Range(0, heroToSwap.Count);

            foreach (int id in heroToSwap[rand].slot.possibleSwipeID)
            {
                if (!TargetManager.GetIATeam()[id].heroModel.isDead && TargetManager.GetIATeam()[id].heroModel.CanSwap && !heroToSwap[rand].isDead)
                {
                    SwapManager.instance.SwapHeroByID(heroToSwap[rand], id);
                    heroToSwap.Clear();
                    state = IAState.CHECKING_CARD_AP;
                    yield break;
                }
            }

            heroToSwap.Clear();
            state = IAState.CHECKING_CARD_AP;
            yield break;
        }
        else if (heroToRetreat.Count > 0)
        {
            int rand = Random.Range(0, heroToRetreat.Count);

            foreach (int id in heroToRetreat[rand].slot.possibleSwipeID)
            {
                // A retreat only targets the slot three IDs higher, the matching spot in the back
                // row.
                if (id == heroToRetreat[rand].SlotID + 3)
                {
                    // For example, a hero at SlotID 1 only retreats to slot 4, and only if that
                    // hero is alive and able to swap.
                    if (!TargetManager.GetIATeam()[id].heroModel.isDead && TargetManager.GetIATeam()[id].heroModel.CanSwap && !heroToRetreat[rand].isDead)
                    {
                        SwapManager.instance.SwapHeroByID(heroToRetreat[rand], id);
                        heroToRetreat.Clear();
                        state = IAState.CHECKING_CARD_AP;
                        yield break;
                    }
                }
            }

            heroToRetreat.Clear();
            state = IAState.CHECKING_CARD_AP;
            yield break;
        }

        state = IAState.CHECKING_CARD_AP;
        yield return null;
    }

    IEnumerator CHECKING_HERO_CONDITIONS()
    {
        foreach (Slot slot in TargetManager.GetIATeam())
        {
            if (slot.heroModel.isDead)
                continue;
            foreach (Condition cond in slot.heroModel.conditions)
            {
                // A hero is added once per STUN condition, so a hero with two stuns is twice as
                // likely to be picked in SWAP.
                if (cond.conditionTypeID == (int)eCondition.STUN)
                {
                    heroToSwap.Add(slot.heroModel);
                }
            }

            //retreat hero that has low hp
            if (slot.heroModel.SlotID <= 2 && slot.heroModel.hp <= Random.Range(500, 1000))
            {
                // The threshold is drawn from 500 to 999 for each hero, so a front-row hero at 700
                // HP is added in about 60% of checks, and any hero at 500 or less always is.
                heroToRetreat.Add(slot.heroModel);
            }
        }

        if (heroToRetreat.Count > 0 || heroToSwap.Count > 0)
        {
            state = IAState.SWAP;
        }
        else
        {
            state = IAState.CHECKING_CARD_AP;
        }

        yield return null;
    }

    IEnumerator CHECKING_NEXT_ACTION()
    {
        yield return null;
    }

    IEnumerator USING_CARD()
    {
        // Targets are refreshed just before playing; with no valid target the card is skipped, AP
        // is kept, and a new card is picked.
        nextCardToUse.SetPossibleTargets();
        if (nextCardToUse.model.possibleTargets.Count > 0)
        {
            nextCardToUse.DoAction(nextCardToUse.model.possibleTargets[Random.Range(0, nextCardToUse.model.possibleTargets.Count)]);
            deckManager.RpcShowCardToOponent(nextCardToUse.model.CardID);
            APValue -= nextCardToUse.model.apCost;
        }
        state = IAState.CARD_SETUP;
        yield return null;
    }

    IEnumerator Act()
    {
        while (true)
        {
            yield return new WaitForSeconds(respondeDelay);
            // Each state value has to match the name of a coroutine method here, because the
            // coroutine is started by the enum's string.
            StartCoroutine(state.ToString());
        }
    }

    void AddAP()
    {
        // The check runs before adding, so APValue stops at the max of 11.
        if (APValue < maxAPValue)
            APValue += 1;
    }
}
