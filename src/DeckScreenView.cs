/*
 * Draws the deck screen: it creates DeckCard tiles under the model's cards grid, moves tiles
 * between parents, fills in the deck name, card count and average mana, and resizes the card
 * backgrounds to the number of grid rows. It also swaps between the cards panel and the selected
 * grid. A rename goes from the edit button into the input field and, on a non-empty submit, to the
 * controller. Start must run before CreateCard, because it builds the rarity table.
 * SetGridCellSize must run before UpdateDeckInfos, because it records the background start height.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using static Game.Backend.DataModels.DeckData;

public class DeckScreenView : DeckScreenElement {
	
	 private string[] cardsVolumeCommon = new string[]{ "cards_volume_common1","cards_volume_common2","cards_volume_common3" };
	 private string[] cardsVolumeRare = new string[]{ "cards_volume_rare1","cards_volume_rare2","cards_volume_rare3" };
	 private string[] cardsVolumeUltra = new string[]{ "cards_volume_ultra1","cards_volume_ultra2","cards_volume_ultra3" };
	 private string[] cardsVolumeLegendary = new string[]{ "cards_volume_legendary1","cards_volume_legendary2","cards_volume_legendary3" };

	 [SerializeField] private GameObject deckCardPrefab;
	 [SerializeField] private UITable table;
	 [SerializeField] private UIButton editBtn;

	 [SerializeField] private UILabel deckName;
	 [SerializeField] private UIInput deckNameInput;

	 [SerializeField] private UILabel manaCost;
	 [SerializeField] private UILabel cardsAmount;

	 [SerializeField] private GameObject cardsPanel;
	 [SerializeField] private UIWidget[] cardBgs;

	 private int _cardBgStartHeight;        //  Starting height of the card BG's
	 private string[][] cardsVolumes;

	 private void Start() {
                   EventDelegate.Set(editBtn.onClick, delegate() { OnClickedEditName(); });
                   EventDelegate.Set(deckNameInput.onSubmit, delegate() { OnDeckNameSubmitted(); });
                   // CreateCard indexes this array by (int)Rarity, so the order common, rare,
                   // ultra, legendary must follow the enum's values.
                   cardsVolumes = new string[][] { cardsVolumeCommon, cardsVolumeRare, cardsVolumeUltra, cardsVolumeLegendary };
	 }

	 private void OnClickedEditName() {
                   deckNameInput.isSelected = true;
                   // Copying the shown name into the input lets editing start from the current
                   // name.
                   deckNameInput.value = deckNameInput.label.text;
	}


	 private void OnDeckNameSubmitted() {
	 	    // An empty submit is ignored: the label keeps its text, the input stays selected and
	 	    // no request is sent.
	 	    if(deckNameInput.value != string.Empty) {
		           deckNameInput.label.text = deckNameInput.value;
		           deckNameInput.isSelected = false;

		           manager.controller.SetDeckNameRequest(deckNameInput.value);
	             }
	 }

	 public void SetGridCellSize(int width, int height) {
	 	 // adding space.
	 	 width += 80;
	 	 // For a 200 by 300 card, both grids get 280 by 360 cells.
	 	 height += 60;

		 manager.model.CardsGrid.cellWidth = width;
		 manager.model.CardsGrid.cellHeight = height;

		 manager.model.SelectedGrid.cellWidth = width;
		 manager.model.SelectedGrid.cellHeight = height;

		 // Start height of the background
		 _cardBgStartHeight = cardBgs[0].height;
	 }

	 /// <summary>
	 /// With setSize the card takes the new parent's widget size. Without it, only the inner visual
	 /// is re-anchored to the card's current size.
	 /// </summary>
	 public void SetCardsView(DeckCard deckCard, Transform newParent, bool setSize, bool showAmount = true, bool resetPos = false) {
	 	 deckCard.transform.SetParent(newParent);
	 	 deckCard.transform.localEulerAngles = Vector3.zero;

	 	 deckCard.ShowAmount(showAmount);
	 	 deckCard.SetWidgetSize(setSize ? newParent : null);

	 	 if(resetPos) {
	 	 	deckCard.transform.localPosition = Vector3.zero;
	 	 }
	 }

	 public void UpdateDeckInfos(int curDeck) {
	 	 Deck _deck = LocalGameData.DeckData.Decks[curDeck];
	 	 deckName.text = _deck.DeckName;

	 	 // Slots holding -1 are empty, so seven real ids show 7/10.
	 	 cardsAmount.text = _deck.deckCardsId.Where<int>(x => x != -1).Count() + "/10";

	 	 float manaCostTotal = LocalGameData.DeckData.DeckCards(curDeck).Sum<CardData>(x => x.Model.apCost);
	 	 // The total is always divided by 10 slots, so a total cost of 34 shows 3.4.
	 	 manaCost.text = (manaCostTotal / 10f).ToString("F1");

	 	 ResizeCardsBG();
	  }

	 private void ResizeCardsBG() {
	 	 // Resizing BG's height according to the value of the cards grid
	 	 foreach(UIWidget bg in cardBgs) {

	 	 	  // This means only one line has been occupied (4 cards are allocated per line)
	 	 	  if(manager.model.CardsGrid.GetChildList().Count <= 4) {
	 	 	  	  // Four cards fit in each row, so up to four children keep the starting height.
	 	 	  	  bg.SetDimensions(bg.width, _cardBgStartHeight);
	 	 	  }
	 	 	  else {
	 	 	  	   // Only the last multiple of 4 below the child count sets the final height, so 9
	 	 	  	   // children in 360-high cells end at the start height plus 2 × 360.
	 	 	  	   int cardHeight = Mathf.FloorToInt(manager.model.CardsGrid.cellHeight);

	 	 	  	   for(int i = 0; i < manager.model.CardsGrid.GetChildList().Count; i++) {
	 	 	  	   	   if(i % 4 == 0) {
	 	 	  	   	   	  bg.SetDimensions(bg.width, _cardBgStartHeight + (i / 4) * cardHeight);
	 	 	  	   	   }
	 	 	  	   }
	 	 	  }
	 	 }

	 	 manager.model.CardsGrid.Reposition();
	 }

	 public void ShowSelectedGrid() {
	 	 // Resetting the scroll view first keeps the selected grid from opening at the cards
	 	 // panel's scroll offset.
	 	 manager.model.SView.ResetPosition();

	 	 manager.model.SelectedGrid.gameObject.SetActive(true);
	 	 manager.model.SelectedGrid.Reposition();

	 	 cardsPanel.SetActive(false);
	 }

	 public void HideSelectedGrid() {
	 	 manager.model.SelectedGrid.gameObject.SetActive(false);
	 	 cardsPanel.SetActive(true);
	 }

	 /// <summary>
	 /// Active slots shake their cards and turn off the cards' colliders so that taps reach the
	 /// slot button. Inactive slots stop the animator and clear any rotation it left behind.
	 /// </summary>
	 public void SetSlotsView(List<UIButton> slots, bool isActive) {
	 	 foreach(UIButton slot in slots) {
	 	   	  slot.isEnabled = isActive;

	 	      if(slot.transform.childCount > 0) {
	 	        DeckCard  currentDeckCard = slot.GetComponentInChildren<DeckCard>();
	 	        currentDeckCard.ThisAnimator.enabled = isActive;
	 	        currentDeckCard.ThisBoxCollider.enabled = !isActive;

	 	        if(isActive) {
	 	   	       currentDeckCard.ThisAnimator.Play("CardShake");
	 	        }
	 	        else {
	 	   	       currentDeckCard.transform.localEulerAngles = Vector3.zero;
	 	        }
	 	      }
	 	 }
	 }

	 public GameObject CreateCard(int id, int width, int height, Rarity cardRarity) {
	 	 GameObject newCard = NGUITools.AddChild(manager.model.CardsGrid.gameObject, deckCardPrefab);

	 	 DeckCard deckCard = newCard.GetComponent<DeckCard>();
	 	 // The options handler's ShowOptions becomes the tile's click callback.
	 	 deckCard.InitCard(id, width, height, manager.model.CardOptions.ShowOptions, cardsVolumes[(int)cardRarity]);

	 	 return newCard;
	 }

	 public void UpdateTableView() {
	 	 table.Reposition();
	 	 // Cycling the table's active state after repositioning re-runs OnEnable on its objects.
	 	 NGUITools.SetActive(table.gameObject, false);
	 	 NGUITools.SetActive(table.gameObject, true);
	 }

	 /// <summary>
	 /// Sets the scroll view's y position and clip offset y together, so the panel shows the same
	 /// region as when both values were saved.
	 /// </summary>
	 public void SViewPreviousPosition(float sViewLocalY, float sViewOffsetY) {
	 	 Vector3 _sViewLocalPos = manager.model.SView.transform.localPosition;
	 	 _sViewLocalPos.y = sViewLocalY;

	 	 manager.model.SView.transform.localPosition = _sViewLocalPos;

	 	 Vector2 clipOffset = manager.model.SView.panel.clipOffset;
	 	 clipOffset.y = sViewOffsetY;

	 	 manager.model.SView.panel.clipOffset = clipOffset;
	 	 table.Reposition();
	 }
}
