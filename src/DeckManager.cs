/*
 * Builds the local player's deck from card prefabs loaded by ID, deals one card into each hand
 * slot, then draws more cards when an empty slot is clicked (costing one action point) or from a
 * repeating timer. Drawing never removes a card from deckCards: CardCount is a cursor that wraps
 * around the shuffled list, so the deck cycles. Playing a card frees its slot, fires OnCardUsed
 * and sends its ID to the other clients, which fly a pooled copy into the history grid. StartDeck
 * must run first, since it fills the deck, wires the slots and creates the pool that the RPC
 * checks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class DeckManager : MonoBehaviour
{
    [SerializeField]
    private List<GameObject> deckCards = new List<GameObject>();

    [SerializeField]
    private UISprite nextCardSprite;

    [SerializeField]
    private GameObject[] cardsSlots;

    [SerializeField]
    private GameObject cardVisual;

    [SerializeField]
    private GameObject cardsContainer;

    [SerializeField]
    private GameObject cardHistory;

    [SerializeField]
    private UIGrid historyGrid;

    [SerializeField]
    private UISprite nextCardProgressSprite;

    [SerializeField]
    private GameObject descriptionBox;

    [SerializeField]
    private UILabel cardTitle;

    [SerializeField]
    private GameObject[] effectObjs;

    [SerializeField]
    private UILabel[] effectValues;

    [SerializeField]
    private UISprite[] effectIcons;

    public ActionPointsHandler apHandler;

    private PhotonView photonView;

    private List<int> usedCardsIds = new List<int>();
    public List<int> UsedCardsIds { get { return usedCardsIds; } }

    private GameObject curSelectedCard;

    /// <summary>
    /// One lazily created visual per card ID, stored at index ID - 1; null until StartDeck sizes
    /// it.
    /// </summary>
    private GameObject[] cardsPool;

    private int historyCount = 0;

    /// <summary>
    /// Hand cards by slot, indexed by the slot's sibling index, while GetNextEmptySlot reads it by
    /// position in cardsSlots, so each slot's sibling index must match its array position, with at
    /// most five slots.
    /// </summary>
    private GameObject[] handCards = new GameObject[5];

    /// <summary>
    /// Starts at -1 so the first draw, which increments before reading, takes index 0.
    /// </summary>
    private int mCardCount = -1;

    public int CardCount
    {
        set
        {
            mCardCount = value;
            // Wraps the cursor: with 8 cards, incrementing from 7 gives 8, which becomes 0.
            if (mCardCount >= deckCards.Count)
            {
                mCardCount = 0;
            }
        }
        get
        {
            return mCardCount;
        }
    }

    /// <summary>
    /// Set when a timed draw finds no room or an empty deck; the next played card then triggers an
    /// immediate draw.
    /// </summary>
    bool autoDrawCall = false;

    private float autoDrawDelay = 5f;
    private float timeToDraw = 0;

    public System.Action OnCardUsed;

    #region UNITY CYCLE
    void Awake()
    {
        // TUTORIAL SKIP
        if (!LocalGameData.GeneralData.FirstPlay)
        {
            // Outside the tutorial the deck starts when the match enters Prematch; in the tutorial
            // Start does it, only in part 4.
            GameObject.FindObjectOfType<MatchFSM>().onPreMatch += StartDeck;
        }
    }

    private void OnDisable()
    {
        StopCoroutine("AutoDraw");
    }

    IEnumerator Start()
    {
        yield return new WaitForSeconds(.1f);
        photonView = GetComponent<PhotonView>();

        if (LocalGameData.GeneralData.FirstPlay && TutorialManager.Instance.controller.CurrentTutorialPart == 4)
        {
            StartDeck();
        }
    }


    // Update is called once per frame
    void Update()
    {
        if (Input.touchCount > 0)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                descriptionBox.SetActive(false);
            }
        }
    }
    #endregion

    public void StartDeck()
    {
        // CREATE CARDS
        int[] curDeck = LocalGameData.GeneralData.FirstPlay ?

            TutorialManager.Instance.controller.tutorialArena.initialCards
            : LocalGameData.DeckData.Decks[LocalGameData.DeckData.SelectedDeck].deckCardsId;

        foreach (int id in curDeck)
        {
            GameObject card = Resources.Load("Cards/Card" + id) as GameObject;
            deckCards.Add(card);
        }

        ShuffleList.Shuffle(deckCards);

        int i = 0;
        // Every slot gets a click handler and one card from the cursor; the next-card preview is
        // updated once, after the last slot.
        while (i < cardsSlots.Length)
        {
            EventDelegate.Set(cardsSlots[i].GetComponent<UIButton>().onClick, delegate {

                OnClickedCardSlot();
            });
            CreateCardGO(cardsSlots[i]);
            if (i == cardsSlots.Length - 1)
            {
                CheckNextCard();
            }

            i++;
        }

        // Pool length equals the number of cached cards, which bounds the IDs RpcShowCardToOponent
        // accepts.
        cardsPool = new GameObject[CachedResources.GetCachedCards().Count];
        StartCoroutine(AutoDraw(autoDrawDelay));
    }

    public void AddCardToDeck(int cardID)
    {
        GameObject card = Resources.Load("Cards/Card" + cardID) as GameObject;
        deckCards.Add(card);

        ShuffleList.Shuffle(deckCards);
    }

    /// <summary>
    /// Subtracts amount from a card's AP cost, so a positive amount makes it cheaper. With a
    /// cardID, the first hand slot holding that ID is used, and the method logs and returns if none
    /// of the five has it; without one, a random card in hand is chosen.
    /// </summary>
    public void ChangeCardAPCost(int amount, int cardID = -1)
    {
        int index = 0;
        CardModel cardModel = null;

        if (cardID > -1)
        {
            for (int i = 0; i < 5; i++)
            {
                if (handCards[i] != null)
                {
                    CardModel card = handCards[i].GetComponent<CardModel>();
                    if (card.CardID == cardID)
                    {
                        index = i;
                        break;
                    }
                }

                if (i == 4) { Debug.Log("CARD NOT FOUND..."); return; }
            }
        }
        else
        {
            List<CardModel> cards = new List<CardModel>();

            for (int i = 0; i < 5; i++)
            {
                if (handCards[i] != null)
                {
                    CardModel card = handCards[i].GetComponent<CardModel>();
                    cards.Add(card);
                }
            }
            if (cards.Count > 0)
                cardModel = cards[Random.Range(0, cards.Count)];
        }

        // Reached with cardModel null on the ID path, where index is the found slot, or with an
        // empty hand, where slot 0 is null and only a log follows.
        if (cardModel == null)
        {
            if (handCards[index] != null)
            {
                cardModel = handCards[index].GetComponent<CardModel>();
                cardModel.apCost -= amount;
            }
            else
            {
                Debug.Log("CARD NOT FOUND...");
            }
        }
        else
        {
            cardModel.apCost -= amount;
        }
    }

    public void ChangeAllHandAPCost(int amount)
    {
        for (int i = 0; i < 5; i++)
        {
            if (handCards[i] != null)
            {
                CardModel card = handCards[i].GetComponent<CardModel>();
                card.apCost -= amount;
            }
        }
    }

    private void OnSelectedCard(CardModel cardModel, CardViewController _card)
    {
        descriptionBox.SetActive(true);
        cardTitle.text = cardModel.cardName;

        // Up to four effect rows; rows past the card's effect list or with effect None are hidden.
        for (int i = 0; i < 4; i++)
        {
            bool active = cardModel.cardEffectDatas != null 
                && i < cardModel.cardEffectDatas.Length 
                && cardModel.cardEffectDatas[i].CardEffect != CardEffects.None;

            effectObjs[i].SetActive(active);

            if (!active) continue;

            int level = cardModel.level;
            CardEffects effect = cardModel.cardEffectDatas[i].CardEffect;
            int effValue = cardModel.cardEffectDatas[i].EffectValue;
            float lvAdd = cardModel.cardEffectDatas[i].LevelAddition;
            float lvMulti = cardModel.cardEffectDatas[i].LevelMultiplier;
            // Value scales with level: effValue 10, multiplier 0.1 and addition 0.5 at level 3
            // give floor(10 × 1.3) + 1.5 = 14.5, then truncated to one decimal.
            float finalEffValue = Mathf.Floor(effValue * (1 + lvMulti * level)) + (lvAdd * level);
            string conditionText = cardModel.cardEffectDatas[i].ConditionText;
            float roundFinalVal = Mathf.Floor(finalEffValue * 10f) / 10f;
            if (!string.IsNullOrEmpty(conditionText))
            {
                // A zero value shows only the localized condition text; without condition text it
                // shows a dash.
                effectValues[i].text = roundFinalVal != 0 ? string.Format("{0} {1}", roundFinalVal, Localization.Get(conditionText, true)) : Localization.Get(conditionText, true);
            }
            else
            {
                effectValues[i].text = roundFinalVal != 0 ? roundFinalVal.ToString() : "-";
            }
            effectIcons[i].spriteName = BatlURL.cardEffectSpriteNames[(int)effect];
        }

        // Selecting another card returns the previous one to its slot origin and clears its
        // clicked flag; the new card rises 50 units only if its view reports it clicked.
        // Reselecting the current card changes nothing.
        if (_card.gameObject != curSelectedCard)
        {
            if (curSelectedCard)
            {
                TweenPosition.Begin(curSelectedCard, 0.1f, Vector3.zero);
                curSelectedCard.GetComponent<CardViewController>().IsClicked = false;
            }

            if (_card.IsClicked)
            {

                Vector3 newPos = new Vector3(_card.transform.localPosition.x
                    , _card.transform.localPosition.y + 50f
                    , _card.transform.localPosition.z);

                TweenPosition.Begin(_card.gameObject, 0.2f, newPos);
                Debug.Log("Tween Card " + newPos);
                curSelectedCard = _card.gameObject;
            }
        }
    }

    private void OnUsedCard(int cardID, int index)
    {
        usedCardsIds.Add(cardID);
        handCards[index] = null;
        ShowCardToOponent(cardID);
        if (OnCardUsed != null) { OnCardUsed(); }

        // A timed draw blocked earlier happens now, free of AP, and restarts the timer.
        if (autoDrawCall) {
            autoDrawCall = false;
            timeToDraw = 0;
            DrawNextCard(-1, false, null, true);
        }
    }

    void OnClickedCardSlot()
    {
        // UIButton.current is the clicked slot; a slot already holding a card has a child and is
        // ignored. This draw costs one AP.
        if(UIButton.current.transform.childCount == 0)
            DrawNextCard(-1, true, UIButton.current.gameObject);
    }

    /// <summary>
    /// Every half second timeToDraw rises by 0.5 and the progress sprite fills to timeToDraw /
    /// autoDrawDelay, e.g. 2.5 / 5 = 0.5. From the delay on, a free draw is tried each tick until
    /// one succeeds and resets the timer.
    /// </summary>
    private IEnumerator AutoDraw(float _t)
    {
        while (true)
        {
            yield return new WaitForSeconds(0.5f);

            timeToDraw += 0.5f;
            nextCardProgressSprite.fillAmount = timeToDraw / autoDrawDelay;

            if (timeToDraw >= autoDrawDelay)
            {
                DrawNextCard(-1, false, null, true);
            }
        }
    }

    /// <summary>
    /// Draws into _slot or the first empty slot. A positive _cardID creates that deck card without
    /// moving the cursor, charging AP or resetting the timer, and logs and returns if the ID is
    /// absent; otherwise the next cursor card is drawn. Player draws need at least one AP; timed
    /// draws skip that check.
    /// </summary>
    public void DrawNextCard(int _cardID = -1, bool _canReduceAP = true, GameObject _slot = null, bool _autoDrawCall = false)
    {
        if (ActionPointsHandler.instance.actionPoints < 1 && !_autoDrawCall)
            return;

        if (deckCards.Count > 0 && handCards.Take(cardsSlots.Length).Any(x => x == null))
        {
            if (_slot == null)
                _slot = GetNextEmptySlot();

            if (_cardID > -1)
            {
                for (int i = 0; i < deckCards.Count; i++)
                {
                    CardModel card = deckCards[i].GetComponent<CardModel>();
                    if (card.CardID == _cardID)
                    {
                        CreateCardGO(_slot, deckCards[i]);
                        break;
                    }

                    if (i == deckCards.Count - 1) { Debug.Log("CARD NOT FOUND..."); return; }
                }
            }
            else
            {
                CreateCardGO(_slot);
                timeToDraw = 0;

                if (_canReduceAP)
                    apHandler.AddAP(-1);
            }
            CheckNextCard();
        }
        else
        {
            // A timed draw with no room is remembered for OnUsedCard; a player draw with no room
            // is dropped.
            autoDrawCall |= _autoDrawCall;
        }
    }

    /// <summary>
    /// With _removeFromHand, removes the given or a random hand card. Otherwise the ID, given or
    /// random from the deck, is removed from both hand and deck, every copy included.
    /// </summary>
    public void DiscardCard(bool _removeFromHand = false, int _cardID = -1)
    {
        List<GameObject> cardsInHand = handCards.Select(x => x).Where(x => x != null).ToList();

        if (_removeFromHand == true)
        {
            if (_cardID == -1)
            {
                _cardID = GetRandomCardID(cardsInHand);
            }

            DiscardingCard(cardsInHand, _cardID);
        }
        else
        {
            if (_cardID == -1)
            {
                _cardID = GetRandomCardID(deckCards);
            }

            DiscardingCard(cardsInHand, _cardID);
            DiscardingCard(deckCards, _cardID);
        }
    }

    private int GetRandomCardID(List<GameObject> _list)
    {
        int randomCardIndex = Random.Range(0, _list.Count);
        CardModel cardModel = _list[randomCardIndex].GetComponent<CardModel>();
        return cardModel.CardID;
    }

    private void DiscardingCard(List<GameObject> _list, int _cardID)
    {
        // Iterates backwards so removals do not skip entries.
        for (int i = _list.Count - 1; i >= 0; i--)
        {
            GameObject card = _list[i];
            CardModel cardModel = card.GetComponent<CardModel>();
            if (cardModel.CardID == _cardID)
            {
                _list.Remove(card);
                // Scene instances are destroyed; prefab entries from deckCards are in no hierarchy
                // and are only dropped from the list.
                if(card.activeInHierarchy)
                    Destroy(card);
            }
        }
    }

    private void CheckNextCard()
    {
        if (deckCards.Count > 0)
        {
            nextCardSprite.enabled = true;
            // Previews the card the cursor reaches next, wrapping: with 6 cards and CardCount 5,
            // index 6 becomes 0.
            int nextCardIndex = CardCount + 1;
            if (nextCardIndex >= deckCards.Count)
            {
                nextCardIndex = 0;
            }
            nextCardSprite.spriteName = deckCards[nextCardIndex].GetComponent<CardModel>().SpriteName;
        }
        else
        {
            nextCardSprite.enabled = false;
        }
    }

    private void CreateCardGO(GameObject _slot, GameObject _card = null)
    {
        if (_card == null)
        {
            CardCount++;
            _card = deckCards[CardCount];
        }

        int index = _slot.transform.GetSiblingIndex();

        var card = NGUITools.AddChild(_slot, _card);
        var model = card.GetComponent<CardModel>();
        model.OnCardUsed += OnUsedCard;
        model.OnClicked += OnSelectedCard;
        model.SlotIndex = index;
        apHandler.OnAPGained += card.GetComponent<CardViewController>().CheckAPCost;
        handCards[index] = card;
    }

    private GameObject GetNextEmptySlot()
    {
        GameObject slot = null;
        for (int i = 0; i < cardsSlots.Length; i++)
        {
            if (handCards[i] == null)
            {
                slot = cardsSlots[i];
                break;
            }
        }
        return slot;
    }

    private void ShowCardToOponent(int _cardID)
    {
        photonView.RPC("RpcShowCardToOponent", PhotonTargets.Others, _cardID);
    }

    [PunRPC]
    public void RpcShowCardToOponent(int _cardID)
    {
        // Accepts IDs 1 to the pool length; before StartDeck the pool is null and every ID is
        // ignored.
        if (cardsPool == null || _cardID < 1 || _cardID > cardsPool.Length)
        {
            Debug.Log("CARD NOT FOUND...");
            return;
        }
        StartCoroutine(ShowUsedCard(_cardID));
    }

    IEnumerator ShowUsedCard(int _cardID)
    {
        // Pool slot is ID - 1; CheckCardPool adds 1 back to look up the cached card data.
        var card = CheckCardPool(_cardID - 1);
        var scaleCard = TweenScale.Begin(card, 0.3f, new Vector3(.45f,.45f,.45f));
        scaleCard.delay = 0.5f;
        scaleCard.method = UITweener.Method.EaseOut;
        var newPos = historyGrid.transform.parent.parent.localPosition;
        newPos.y = newPos.y - 320f;
        var moveCard = TweenPosition.Begin(card, 0.3f, newPos);
        moveCard.delay = 0.5f;
        moveCard.method = UITweener.Method.EaseOut;

        // 0.8 s covers the 0.5 s delay plus the 0.3 s tweens.
        yield return new WaitForSeconds(0.8f);

        CardTweenFinished(card);
    }

    private void CardTweenFinished(GameObject _card)
    {
        _card.SetActive(false);

        var historyEntry = NGUITools.AddChild(historyGrid.gameObject, cardHistory);
        // Zero-padded counter, e.g. 12 becomes 0012, so alphabetical order of names follows
        // creation order up to 9999.
        historyEntry.name = (historyCount).ToString("D" + 4);
        historyCount++;
        historyEntry.GetComponent<UISprite>().spriteName = _card.GetComponent<UISprite>().spriteName;
        historyGrid.Reposition();

        // Past ten entries the first five in the list are removed. Destroy takes effect at frame
        // end, so GetChildList still returns them and indices 0 to 4 keep naming the same five.
        if (historyGrid.GetChildList().Count > 10)
        {
            for (int i = 0; i < 5; i++)
            {
                Destroy(historyGrid.GetChildList()[i].gameObject); 
            }
        }
    }

    private GameObject CheckCardPool(int _index)
    {
        // First use creates and fills the visual; later uses reactivate it and reset the anchor,
        // position and scale the previous show tweened.
        if (cardsPool[_index] == null)
        {
            var card = NGUITools.AddChild(cardsContainer, cardVisual);
            card.GetComponent<ActionCardVisual>().SetVisuals(CachedResources.GetCachedCards()[_index + 1], true, 0);
            cardsPool[_index] = card;
            return cardsPool[_index];
        }
        else
        {
            cardsPool[_index].SetActive(true);
            cardsPool[_index].GetComponent<UIWidget>().SetAnchor((Transform)null);
            cardsPool[_index].transform.localPosition = Vector3.zero;
            cardsPool[_index].transform.localScale = Vector3.one;
            return cardsPool[_index];
        }
    }
}
