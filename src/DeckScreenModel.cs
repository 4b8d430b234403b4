/*
 * Holds the deck screen's scroll view, grids, card lists and options handler for the other deck
 * screen elements. On Start it snapshots the player's decks, then starts the controller.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using static Game.Backend.DataModels.DeckData;

public class DeckScreenModel : DeckScreenElement {

     [SerializeField] private CardOptionsHandler _cardOptionsHandler;
     [SerializeField] private UIScrollView _sView;
     [SerializeField] private UIGrid _cardsGrid;
     [SerializeField] private UIGrid _selectedGrid;

     private List<DeckCard> _selectedCards = new List<DeckCard>();                          //  Cards selected to your deck.
     private List<DeckCard> _allDeckCards = new List<DeckCard>();  //  All cards from Resources;

     public Deck[] ReferenceInitialDataDecks { get; private set; }                          //  Reference to the player's InitialDataDecks.

     public CardOptionsHandler CardOptions{ get { return _cardOptionsHandler; } }
     public List<DeckCard> AllDeckCards{ get { return _allDeckCards; } }
     public List<DeckCard> SelectedCards{ get { return _selectedCards; } }
     public UIGrid CardsGrid{ get { return _cardsGrid; } }
     public UIGrid SelectedGrid{ get { return _selectedGrid; } }
     public UIScrollView SView{ get { return _sView; } }

     private void Start() {
               Deck[] srcDecks = LocalGameData.DeckData.Decks;

               //  Saving reference to the player's default deck
               ReferenceInitialDataDecks = new Deck[srcDecks.Length];
               // Each snapshot deck gets its own id array, so later edits to the live deck data
               // leave these copies unchanged.
               for(int i = 0; i < ReferenceInitialDataDecks.Length; i++) {
                  int[] cardIds = new int[10];
                  // Exactly the first 10 ids are copied, and Array.Copy throws if a source deck
                  // holds fewer than that.
                  Array.Copy(srcDecks[i].deckCardsId, cardIds, cardIds.Length);
                  ReferenceInitialDataDecks[i] = new Deck(srcDecks[i].DeckName, cardIds);
             }
     
             // The controller starts only after the snapshot exists, so the copies hold the decks
             // as they were before it runs.
             manager.controller.StartController();
     }
}
