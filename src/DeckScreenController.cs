/*
 * Runs the deck-building screen. StartController builds the card grid one frame later, wires the
 * slot buttons and deck tabs, and hooks the options popup's use action. ChangeDeck lays out a
 * deck: cards listed in the deck fill the matching slots, and the remaining copies are grouped in
 * the grid. Using a card fills the first empty slot; if every slot is full, a picking mode parks
 * that card's copies in a selected grid until a slot is clicked. ExitCheck sends changed decks and
 * the selected deck to the backend before leaving.
 */
using System.Collections;
using System.Collections.Generic;
using Game.Backend.DataModels;
using GameSparks.Api.Requests;
using System.Linq;
using com.zaltelio.standards;
using UnityEngine;

public class DeckScreenController : DeckScreenElement
{
    /// <summary>
    /// Each tab's array index is the deck index passed to OnTabChange.
    /// </summary>
    [SerializeField] private UIToggle[] tabs;
    /// <summary>
    /// Slot i corresponds to entry i of the current deck's deckCardsId.
    /// </summary>
    [SerializeField] private Transform[] slots;

    /// <summary>
    /// Parallel to slots; these buttons stay disabled until picking mode enables them through
    /// SetSlotsView.
    /// </summary>
    private List<UIButton> slotsBtn = new List<UIButton>();

    /// <summary>
    /// Index of the deck being shown; edits and the exit request use it.
    /// </summary>
    private int curDeck;
    /// <summary>
    /// True only during picking mode, between OnClickUseCard finding no empty slot and
    /// ResetSelectedGrid.
    /// </summary>
    private bool canAllocateCard;

    /// <summary>
    /// Scroll-view position and clip offset saved when a card is used, and restored when picking or
    /// placement ends.
    /// </summary>
    private float _sViewLocalY;
    private float _sViewOffsetY;

    #region public functions

    public void StartController()
    {
        StartCoroutine(InitCreateAllCards());

        for (var i = 0; i < slots.Length; i++)
        {
            var btn = slots[i].GetComponent<UIButton>();
            // Binds by method name with the slot index as the parameter, so OnClickedSlot receives
            // i.
            var slotClick = new EventDelegate(this, "OnClickedSlot");
            slotClick.parameters[0] = new EventDelegate.Parameter(i);
            EventDelegate.Set(btn.onClick, slotClick);
            btn.isEnabled = false;
            slotsBtn.Add(btn);
        }

        for (var i = 0; i < tabs.Length; i++)
        {
            var tabChange = new EventDelegate(this, "OnTabChange");
            tabChange.parameters[0].value = tabs[i];
            tabChange.parameters[1].value = i;
            EventDelegate.Set(tabs[i].onChange, tabChange);
        }

        manager.model.CardOptions.OnUseCard = OnClickUseCard;
    }

    IEnumerator InitCreateAllCards()
    {
        // Waits until the end of the frame so the slot widgets report their sizes before the grid
        // cell size is copied from the first slot.
        yield return new WaitForEndOfFrame();

        var slotWidth = slots[0].GetComponent<UIWidget>().width;
        var slotHeight = slots[0].GetComponent<UIWidget>().height;

        manager.view.SetGridCellSize(slotWidth, slotHeight);

        foreach (var cardData in LocalGameData.DeckData.TotalCardsList)
        {
            for (var i = 0; i < cardData.CardAmount; i++)
            {
                // One DeckCard object is created per owned copy, capped at CardData.DeckCopies;
                // for example, 5 owned copies with a cap of 3 give 3 objects.
                if (i >= CardData.DeckCopies) break;
                var deckCard = manager.view.CreateCard(cardData.CardID, slotWidth, slotHeight, cardData.Model.rarity).GetComponent<DeckCard>();
                manager.model.AllDeckCards.Add(deckCard);

                // Copies whose ID is in the new-card list get a "new" label. The list is cleared
                // afterwards, so the label appears on this visit only.
                foreach (int newCardId in LocalSaveData.LocalData.NewCardsID)
                {
                    if (deckCard.CardID == newCardId)
                    {
                        deckCard.NewText.SetActive(true);
                    }
                }
            }
        }

        LocalSaveData.LocalData.ClearNewCards();

        tabs[LocalGameData.DeckData.SelectedDeck].value = true;
        // Calls OnTabChange directly, so the saved deck is laid out at this point.
        OnTabChange(tabs[LocalGameData.DeckData.SelectedDeck], LocalGameData.DeckData.SelectedDeck);
    }

    /// <summary>
    /// Ends picking mode if it is active, returning the selected copies to the grid and restoring
    /// the scroll. It always hides the options popup.
    /// </summary>
    public void OnClickedOutside()
    {
        if (canAllocateCard)
        {
            ResetToMain();
            manager.view.SViewPreviousPosition(_sViewLocalY,_sViewOffsetY);
        }

        manager.model.CardOptions.DeactivateCardOptions();
    }
    #endregion

    #region private functions

    #region deck functions
    private void OnTabChange(UIToggle toggle, int deckIndex)
    {
        // onChange also fires when a tab turns off; only the tab turning on switches decks.
        if (toggle.value)
        {
            curDeck = deckIndex;
            if (canAllocateCard)
            {
                ResetSelectedGrid();
            }
            ChangeDeck(curDeck);
        }
    }

    private void ResetSelectedGrid()
    {
        // Moves every DeckCard in the selected grid back to the card grid and clears the
        // selection.
        canAllocateCard = false;
        manager.view.SetSlotsView(slotsBtn, false);
       
        foreach (var child in manager.model.SelectedGrid.GetChildList())
        {
            var card = child.GetComponent<DeckCard>();
            if (card != null)
            {
                manager.view.SetCardsView(card, manager.model.CardsGrid.transform, false,true,false);
            }
        }

        manager.model.SelectedCards.Clear();

        manager.view.HideSelectedGrid();
    }

    private void ResetToMain()
    {
        ResetSelectedGrid();
        ChangeDeck(curDeck);
    }

    private void ChangeDeck(int deckIndex)
    {
        // This is a working copy: each copy placed into a slot is removed, so no copy is used
        // twice and whatever remains goes to the grid.
        var listAllCards = new List<DeckCard>(manager.model.AllDeckCards);

        var cardsIdCurDeck = LocalGameData.DeckData.Decks[deckIndex].deckCardsId;

        for (var i = 0; i < cardsIdCurDeck.Length; i++)
        {
            // -1 marks an empty slot.
            if (cardsIdCurDeck[i] == -1)
            {
                continue;
            }

            // Takes the last remaining match, so when a deck holds the same ID in several slots,
            // each slot gets a different copy.
            for (var j = listAllCards.Count - 1; j >= 0; j--)
            {
                var dCard = listAllCards[j];

                if (dCard.CardID == cardsIdCurDeck[i])
                {
                    dCard.gameObject.SetActive(true);

                    if (dCard.NewText.activeSelf)
                    {
                        dCard.NewText.SetActive(false);
                    }

                    manager.view.SetCardsView(dCard, slots[i], true, false, true);
                    listAllCards.Remove(dCard);
                    break;
                }
            }
        }

        // Groups the leftover copies by ID. For example, three copies of one card with one of them
        // in a slot leaves two: the first is shown with amount 2 and the second is hidden.
        List<CardGroup<int, List<DeckCard>>> listInGrid = (from x in listAllCards
                                                    group x by x.CardID into grp
                                                    select new CardGroup<int, List<DeckCard>>(grp.Key, grp.ToList())).ToList();

        for (var index = 0; index < listInGrid.Count; index++)
        {
            var item = listInGrid[index];
            for (int i = 0; i < item.CardsList.Count; i++)
            {
                var deckCard = item.CardsList[i];
                manager.view.SetCardsView(deckCard, manager.model.CardsGrid.transform, false,true,false);
                if (i == 0)
                {
                    deckCard.UpdateAmount(item.CardsList.Count);
                }
                else
                {
                    deckCard.gameObject.SetActive(false); 
                }
            }
        }

        manager.view.UpdateDeckInfos(deckIndex);
        manager.view.UpdateTableView();

        manager.model.CardOptions.DeactivateCardOptions();
    }

    /// <summary>
    /// Renames the current deck on the backend; local deck data is refreshed from the response only
    /// on success.
    /// </summary>
    public void SetDeckNameRequest(string newName)
    {
        new LogEventRequest()
            .SetEventKey("SET_DECK_NAME")
            .SetEventAttribute("deckIndex", curDeck)
            .SetEventAttribute("name", newName)
            .Send(response =>
            {
                if (!response.HasErrors)
                {
                    LocalGameData.DeckData.FromGSData("deck", response.ScriptData);
                }
            });
    }
    #endregion deck funcitions
    #region card functions
    /// <summary>
    /// If a slot is empty, the card is placed there directly. Otherwise every copy with that ID
    /// moves to the selected grid and the slot buttons are enabled.
    /// </summary>
    private void OnClickUseCard(DeckCard deckCard)
    {
        var nextSlot = GetNextEmptySlot();
        // Scroll position is saved so it can be restored after slot picking or the placement ends.
        _sViewLocalY = manager.model.SView.transform.localPosition.y;
        _sViewOffsetY = manager.model.SView.panel.clipOffset.y;
        if (nextSlot == null)
        {
            // Passing true includes inactive objects, so the copies hidden by grouping are
            // gathered too.
            var cards = manager.model.CardsGrid.GetComponentsInChildren<DeckCard>(true);

            foreach (var card in cards)
            {
                if (card != null && card.CardID == deckCard.CardID)
                {
                    card.gameObject.SetActive(true);
                    manager.view.SetCardsView(card,manager.model.SelectedGrid.transform,false,false,false);

                    manager.model.SelectedCards.Add(card);
                }
            }

            manager.view.SetSlotsView(slotsBtn, true);
            manager.view.ShowSelectedGrid();
            canAllocateCard = true;
        }
        else
        {
            PlaceCard(deckCard, nextSlot);
        }
    }

    private void OnClickedSlot(int slotIndex)
    {
        // Acts only in picking mode. A slot holding a different card sends that card back to the
        // grid and marks the slot -1 before the first selected copy is placed. A slot already
        // holding the same ID is left unchanged.
        if (manager.model.SelectedCards.Count > 0)
        {
            if (UIButton.current.transform.childCount > 0)
            {
                var slotCard = UIButton.current.transform.GetChild(0).GetComponent<DeckCard>();

                if (slotCard.CardID != manager.model.SelectedCards[0].CardID)
                {
                    slotCard.ThisAnimator.enabled = false;
                    slotCard.ThisBoxCollider.enabled = true;

                    manager.view.SetCardsView(slotCard, manager.model.CardsGrid.transform, false, true, false);

                    LocalGameData.DeckData.Decks[curDeck].deckCardsId[slotIndex] = -1;
                }
                else return;
            }
            
            PlaceCard(manager.model.SelectedCards[0], UIButton.current.transform);
        }
    }

    private void PlaceCard(DeckCard deckCard, Transform slot)
    {
        // The deck position is the slot's parent's sibling index, so the slot hierarchy order must
        // match the deckCardsId order.
        var slotIndex = slot.parent.GetSiblingIndex();

        // Only local data changes here; ExitCheck sends it to the backend.
        LocalGameData.DeckData.Decks[curDeck].deckCardsId[slotIndex] = deckCard.CardID;

        manager.view.SetCardsView(deckCard, slot, true, false, true);

        if (manager.model.SelectedCards.Count > 0)
        {
            manager.model.SelectedCards.Remove(deckCard);
            manager.model.SelectedGrid.Reposition();

            manager.view.UpdateDeckInfos(curDeck);
        }

        // After a direct placement the count is already zero, so the layout is always rebuilt. In
        // picking mode the layout is rebuilt once the last selected copy has been placed.
        if (manager.model.SelectedCards.Count == 0)
        {
            ResetToMain();
            manager.view.SViewPreviousPosition(_sViewLocalY,_sViewOffsetY);
        }

        manager.model.CardOptions.DeactivateCardOptions();
    }

    /// <summary>
    /// Returns the first slot without a child, or null when every slot is full.
    /// </summary>
    private Transform GetNextEmptySlot()
    {
        Transform emptySlot = null;
        for (var i = 0; i < slots.Length; i++)
        {
            if (slots[i].childCount == 0)
            {
                emptySlot = slots[i];
                break;
            }
        }

        return emptySlot;
    }
    #endregion card functions

    /// <summary>
    /// Checks run in order: do nothing while loading, cancel picking mode, and require every slot
    /// filled. Only then does it show the loading popup and send requests.
    /// </summary>
    public void ExitCheck()
    {
        if (Modals.Instance.IsLoading)
        {
            return;
        }
        
        if (canAllocateCard)
        {
            OnClickedOutside();
            return;
        }

        if (slots.Any(x => x.childCount == 0))
        {
            Modals.ShowWarning(null, LangKeys.CompleteDeck, LangKeys.Ok);
            return;
        }

        Modals.ShowLoadingPopup();

        // Compares six decks against ReferenceInitialDataDecks entry by entry, and calls
        // UpdateDeckRequest for each differing entry.
        for (var i = 0; i < 6; i++)
        {
            for (var j = 0; j < LocalGameData.DeckData.Decks[i].deckCardsId.Length; j++)
            {
                if (LocalGameData.DeckData.Decks[i].deckCardsId[j] !=
                    manager.model.ReferenceInitialDataDecks[i].deckCardsId[j])
                {
                    UpdateDeckRequest(i);
                }
            }
        }

        // The scene changes only after the selected-deck request succeeds and no deck update has
        // failed (a failure closes the loading popup); on error the player is warned and stays.
        new LogEventRequest()
            .SetEventKey("UPDATE_SELECTED_DECK")
            .SetEventAttribute("deckIndex", curDeck)
            .Send(response =>
            {
                if (!response.HasErrors && Modals.Instance.IsLoading)
                {
                    LocalGameData.DeckData.FromGSData("deck", response.ScriptData);
                    ChangeScene();
                }
                else
                {
                    Modals.CloseLoading();
                    Modals.ShowWarning(null, LangKeys.SomethingWrong, LangKeys.Ok);
                }
            });
    }

    private void UpdateDeckRequest(int deckIndex)
    {
        // On success, local deck data is refreshed from the response. On failure, the loading
        // popup is closed.
        new LogEventRequest()
            .SetEventKey("UPDATE_DECK_INDEXES")
            .SetEventAttribute("deckIndex", deckIndex)
            .SetEventAttribute("newCards", LocalGameData.DeckData.Decks[deckIndex].deckCardsId.ToList())
            .Send(response =>
            {
                if (!response.HasErrors)
                {
                    LocalGameData.DeckData.FromGSData("deck", response.ScriptData);
                }
                else
                {
                    Modals.CloseLoading();
                }
            });
    }

    /// <summary>
    /// Returns to Gameplay once when CanReturnToArena is set, clearing the flag; otherwise it loads
    /// the main screen.
    /// </summary>
    private void ChangeScene()
    {
        if (SceneLoader.Instance.CanReturnToArena)
        {
            SceneLoader.Instance.CanReturnToArena = false;
            SceneLoader.Load("Gameplay");
            return;
        }

        SceneLoader.Load("MainScreen");
    }

    #endregion private functions
}
