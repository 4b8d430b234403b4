/*
 * Runs the tavern's team editor: six team surfaces, a grid of hero cards filtered by faction tabs,
 * touch dragging between the two, and faction plates derived from the team's make-up. Start wires
 * the plate and tab buttons, fills the team, waits a frame, then builds the faction cards and hero
 * cards. OnCardDragged marks a grid card, and the Update touch handlers share curSurface and
 * curSelectedCard until ResetReferences clears them after each release. Moving heroes recomputes
 * the plates, and ExitCheck saves the team with the faction on the first plate.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;
using com.dod.standards;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

public class TavernController : TavernElement
{
    [SerializeField] private DragDropHeroSurface[] surfaces;
    [SerializeField] private UIToggle[] tabs;
    [SerializeField] private UIPanel[] surfacesPanel;
    [SerializeField] private FactionPlate[] factionPlates;

    private Faction currentFaction;
    private DragDropHeroSurface curSurface;
    private DragDropHeroCard curSelectedCard;

    public event Action onHeroesSwap;

    public DragDropHeroSurface[] Surfaces
    {
        get
        {
            return surfaces;
        }
    }


    #region MonoBehaviour
    private IEnumerator Start()
    {
        for (int i = 0; i < factionPlates.Length; i++)
        {
            UIButton uiButton = factionPlates[i].GetComponent<UIButton>();
            // Bound by method name, with the plate as its argument, so this string must match the
            // method's name.
            EventDelegate eventDelegate = new EventDelegate(this, "OnClickFaction");
            eventDelegate.parameters[0].value = factionPlates[i];
            EventDelegate.Set(uiButton.onClick, eventDelegate);
        }

        for (int i = 0; i < tabs.Length; i++)
        {
            UIButton uiButton = tabs[i].GetComponent<UIButton>();
            EventDelegate eventDelegate = new EventDelegate(this, "SetChangedTab");
            // The tab's position is passed as the faction, so tabs must be ordered like Faction's
            // numeric values. ToggleTabs indexes the array the same way.
            eventDelegate.parameters[0].value = i;
            EventDelegate.Set(uiButton.onClick, eventDelegate);
        }

        PopulateHeroesTeam();
        yield return new WaitForEndOfFrame();
        manager.view.CreateFactionsCard();
        PopulateHeroesCards();

        if (LocalGameData.GeneralData.FirstPlay)
        {
            SetChangedTab(Faction.YELLOW);
        }
    }
    #endregion

    #region Methods

    public void PopulateHeroesTeam()
    {
        int[] indexes = LocalGameData.HeroData.SelectedIndexes;
        for (int i = 0; i < 6; i++)
        {
            // -1 marks an empty team slot. Six entries are read, one per surface.
            if (indexes[i] != -1)
            {
                surfaces[i].CreateHeroVisual(indexes[i]);
                surfaces[i].OnShowDescription = manager.view.OnShowDescription;
            }
        }
        CalculateFaction();
    }

    public void PopulateHeroesCards(Faction _faction = Faction.YELLOW)
    {
        if (!LocalGameData.GeneralData.FirstPlay)
        {
            // Cards for heroes the player doesn't own appear only after the first play. Owned but
            // unselected heroes always get a card, keyed by player index instead of hero ID.
            foreach (var heroesID in manager.model.NotOwnedHeroes)
            {
                manager.view.CreateCard(-1, heroesID, false);
            }
        }

        foreach (var heroesIndex in LocalGameData.HeroData.NotSelectedIndexes)
        {
            manager.view.CreateCard(heroesIndex, -1, true);
        }

        ToggleTabs(_faction);
    }

    private void ToggleTabs(Faction _faction)
    {
        var cardsInTavern = manager.view.GridTransform.GetComponentsInChildren<DragDropHeroCard>(true);

        // Indexed by faction value, so every card's faction must be below 6.
        var factionHasCards = new bool[6];
        for (int i = 0; i < cardsInTavern.Length; i++)
            factionHasCards[(int)cardsInTavern[i].HeroStats.faction] = true;

        int firstFaction = -1;
        for (int i = 0; i < 6; i++)
            if (factionHasCards[i]) {
				firstFaction = i;
				break;
			}
		
		// The requested tab is kept if it has cards. Otherwise the lowest-numbered faction with
		// cards opens: requesting an empty faction while factions 2 and 4 have cards opens tab 2.
		// If no faction has cards, the only change is that the requested tab turns off.
		if (factionHasCards[(int)_faction]) { 
			tabs[(int)_faction].Set (state: true);
			SetChangedTab (_faction);
		} else
		{ 
			tabs[(int)_faction].Set (state: false);
			if (firstFaction != -1)
			{
                tabs[firstFaction].Set(state: true);
                SetChangedTab((Faction)firstFaction);
			}
		}


    }

    void SetChangedTab(Faction tab)
    {
        for (int i = 0; i < manager.model.HeroesList.Count; i++)
        {
            DragDropHeroCard card = manager.model.HeroesList[i].GetComponent<DragDropHeroCard>();
            card.gameObject.SetActive(card.HeroStats.faction == tab);
        }
        foreach (var factionCard in manager.view.FactionCards)
        {
            factionCard.gameObject.SetActive(factionCard.Faction == tab);
        }

        manager.view.ResizeItems();
        manager.view.UpdateOrnaments(tab);

        // Clears the selection because the selected card may now be hidden. Callers that still
        // need the card must copy it first, as OnInputUp does.
        curSelectedCard = null;

    }

    public void OnCardDragged(DragDropHeroCard senderCard)
    {
        if (!manager.view.PanelInfo.activeSelf)
        {
            manager.view.CardSelectedFeedback(true, senderCard);
            curSelectedCard = senderCard;
        }
    }

    void Update()
    {
        if (!manager.view.PanelInfo.activeSelf)
        {
            if (Input.touchCount > 0)
            {

                // Only the first touch counts. Began starts a drag, Ended finishes it, and every
                // other phase, including Canceled, is treated as holding.
                if (Input.GetTouch(0).phase == TouchPhase.Began)
                    OnInputDown();

                else if (Input.GetTouch(0).phase == TouchPhase.Ended)
                    OnInputUp();

                else
                    OnHolding();
            }
        }
    }

    void OnInputDown()
    {
        var hit = UICamera.lastHit;
        if (hit.collider != null)
        {
            var surface = hit.collider.GetComponent<DragDropHeroSurface>();
            // A surface drag starts only from an occupied surface, and only when no grid card is
            // already selected.
            if (surface && surface.IsFull && !curSelectedCard)
            {
                curSurface = surface;
                manager.view.ShowHeroFeedback(true, surface.transform.position, surface.HeroID);
            }
        }
    }

    void OnInputUp()
    {
        manager.view.ShowHeroFeedback(false, Vector3.zero);
        manager.view.ShowHighlightedSurface(null, true);

        var hit = UICamera.lastHit;
        if (hit.collider != null)
        {
            var surface = hit.collider.GetComponent<DragDropHeroSurface>();
            // Two drags end here: a surface drag (curSurface set) or a grid card drag
            // (curSelectedCard set). A release over no collider only runs the reset below.
            if (curSurface)
            {
                if (surface)
                {
                    if (surface != curSurface)
                    {
                        // Dropping on another occupied surface tweens both visuals across and
                        // swaps them. Dropping on an empty one tweens the dragged visual and first
                        // moves the empty surface's visual to the drag's origin. Dropping back on
                        // the same surface does nothing.
                        if (surface.IsFull)
                        {
                            TweenPosition.Begin(curSurface.HeroVisual, 0.25f, surface.transform.position, true);
                            TweenPosition.Begin(surface.HeroVisual, 0.25f, curSurface.transform.position, true);
                            SwapSurfaceRefs(surface, curSurface);
                        }
                        else
                        {
                            TweenPosition.Begin(curSurface.HeroVisual, 0.25f, surface.transform.position, true);
                            surface.HeroVisual.transform.position = curSurface.HeroVisual.transform.position;
                            SwapSurfaceRefs(surface, curSurface);
                        }
                    }
                }
                else
                {
                    // Released over a collider that isn't a surface, so the hero leaves the team
                    // and goes back to the grid.
                    ReturnCardToGrid(curSurface);
                }
            }
            else if (curSelectedCard)
            {
                if (surface)
                {
                    // Copied because ReturnCardToGrid calls ToggleTabs, which can clear
                    // curSelectedCard through SetChangedTab before the card is placed.
                    var selectedCard = curSelectedCard;
                    // An occupied target first sends its hero back to the grid, then takes the
                    // dragged card.
                    if (surface.IsFull)
                    {
                        ReturnCardToGrid(surface);
                    }
                    PlaceHeroOnTeam(selectedCard, surface);
                    curSelectedCard = null;
                }
                else
                {
                    manager.view.CardSelectedFeedback(false, curSelectedCard);
                }
            }
        }
        ResetReferences();
    }

    void OnHolding()
    {
        var hit = UICamera.lastHit;
        if (hit.collider != null)
        {
            if (manager.view.HeroFeedback.activeSelf)
                manager.view.HeroFeedback.transform.position = UICamera.lastWorldPosition;

            // Surfaces are recognised by the "Surface" tag here but by their component in the down
            // and up handlers. The highlight shows only during a drag.
            if (hit.collider.tag.Equals("Surface"))
            {
                if (curSurface || curSelectedCard)
                    manager.view.ShowHighlightedSurface(hit.collider.transform, false);
            }
            else
                manager.view.ShowHighlightedSurface(null, true);
        }
    }

    public void ResetReferences()
    {
        manager.view.ShowHeroFeedback(false, Vector3.zero);
        manager.view.ShowHighlightedSurface(null, true);
        if (curSelectedCard)
            manager.view.CardSelectedFeedback(false, curSelectedCard);
        curSurface = null;
        curSelectedCard = null;
    }

    private void PlaceHeroOnTeam(DragDropHeroCard _senderCard, DragDropHeroSurface _newSurface)
    {
        // Only an empty surface accepts the card. The faction is read before the card is destroyed
        // and is then used to reopen its tab. The card leaves HeroesList so tab switching no
        // longer iterates it.
        if (!_newSurface.IsFull)
        {
            var faction = _senderCard.HeroStats.faction;
            _newSurface.CreateHeroVisual(_senderCard.PlayerHeroIndex);
            manager.model.HeroesList.Remove(_senderCard.gameObject);
            
            NGUITools.Destroy(_senderCard.gameObject);
            ToggleTabs(faction);
        }
        
        CalculateFaction();
    }

    private void ReturnCardToGrid(DragDropHeroSurface _surface)
    {
        manager.view.CreateCard(_surface.PlayerHeroIndex, -1);
        ToggleTabs(_surface.HeroStats.faction);
        _surface.IsFull = false;
        // With a slot empty the team is no longer full, so every faction plate is hidden, as
        // CalculateFaction would do.
        foreach (var plate in factionPlates)
        {
            plate.gameObject.SetActive(false);
        }
        
    }

    private void SwapSurfaceRefs(DragDropHeroSurface _curSurface, DragDropHeroSurface _oldSurface)
    {
        _curSurface.Swap(_oldSurface);

        foreach (var panel in surfacesPanel)
        {
            panel.gameObject.SetActive(false);
            panel.gameObject.SetActive(true);
        }

        if (onHeroesSwap != null)
            onHeroesSwap();
    }

    private bool CheckIfTeamIsFull()
    {
        int counterTeam = 0;
        for (int i = 0; i < 6; i++)
        {
            if (surfaces[i].IsFull)
            {
                counterTeam++;
            }
        }

        return counterTeam == 6;

    }
    private void CalculateFaction()
    {
        foreach (var factionPlate in factionPlates)
        {
            factionPlate.gameObject.SetActive(false);
        }
        // Plates are shown only for a full team of six.
        if (CheckIfTeamIsFull())
        {
            // Factions are grouped and ordered by count, largest first. GroupBy keeps first-seen
            // order and OrderByDescending is stable, so a tie goes to the faction on the earlier
            // surface.
            var grouped = manager.controller.Surfaces.ToList()
                      .GroupBy(x => x.HeroStats.faction)
                      .OrderByDescending(x => x.Count()).ToArray();

            // With six heroes, 4 or more of one faction gives one main plate. Exactly two groups
            // can then only be 3+3, which gives a main and a secondary plate.
            if (grouped[0].Count() >= 4)
            {
                factionPlates[0].UpdateView(true, grouped[0].Key);
            }
            else if (grouped.Count() == 2)
            {
                factionPlates[0].UpdateView(true, grouped[0].Key);
                factionPlates[1].UpdateView(false, grouped[1].Key);

            }
            else if (grouped.Count() >= 3)
            {
                // Three or more groups: 3+2+1 or 3+1+1+1 gives a main plate only, and so does
                // 2+1+1+1+1. 2+2+1+1 gives a main and a secondary plate, 2+2+2 adds a third plate,
                // and six different factions give a NEUTRAL main plate.
                if (grouped.ElementAt(0).Count() >= 3)
                {
                    factionPlates[0].UpdateView(true, grouped[0].Key);
                }
                else if (grouped.ElementAt(0).Count() == 2)
                {
                    if (grouped.ElementAt(1).Count() < 2)
                    {
                        factionPlates[0].UpdateView(true, grouped[0].Key);
                    }
                    else if (grouped.ElementAt(1).Count() == 2)
                    {
                        factionPlates[0].UpdateView(true, grouped[0].Key);
                        factionPlates[1].UpdateView(false, grouped[1].Key);
                        if (grouped.ElementAt(2).Count() == 2)
                        {
                            factionPlates[2].UpdateView(false, grouped[2].Key);
                        }
                    }

                }
                else
                {
                    factionPlates[0].UpdateView(true, Faction.NEUTRAL);
                }
            }


            // The main plate's faction becomes the team faction that SaveData sends.
            currentFaction = factionPlates[0].Faction;

        }

    }

    private void OnClickFaction(FactionPlate factionPlate)
    {
        currentFaction = factionPlate.Faction;
        // Clicking a secondary plate swaps its faction with the main plate's, so the clicked
        // faction becomes the main one. Clicking the main plate changes nothing.
        if (factionPlate != null && factionPlate != factionPlates[0])
        {
            factionPlate.UpdateView(false, factionPlates[0].Faction);
            factionPlates[0].UpdateView(true, currentFaction);
        }
    }

    public void ExitCheck()
    {
        if (Modals.I.IsLoading)
            return;

        // Saving needs every surface occupied and at least one selected index other than -1.
        // Otherwise a warning is shown.
        if (manager.controller.Surfaces.Any(x => !x.IsFull) || LocalGameData.HeroData.SelectedIndexes.All(x => x == -1))
        {
            Modals.ShowWarning(null, LangKeys.CompleteTeam);
        }
        else
        {
            SaveData();
        }
    }

    private void SaveData()
    {
        // Passes true so the model changes scene after a successful save.
        manager.model.SaveHeroesData(currentFaction, true);
    }
    #endregion
}
