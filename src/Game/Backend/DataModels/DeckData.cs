/*
 * Keeps the player's card collection, saved decks, card levels and selected deck as last sent by
 * the server. FromGSData rebuilds these from a named sub-object. DeckCards maps a deck's card IDs
 * to owned cards, and those cards drive the average deck level. ImproveCardRequest upgrades a card
 * on the server, reloads deck and balance from the same reply, and copies the new level onto the
 * cached card object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using Game.Backend;
using UnityEngine;

namespace Game.Backend.DataModels
{
    [Serializable]
    public class DeckData
    {
        /// <summary>
        /// Indexes Decks with SelectedDeck, so both must be loaded by FromGSData first.
        /// </summary>
        public Deck CurrentDeck { get { return Decks[SelectedDeck]; } }

        public Deck[] Decks { get; private set; }

        public CardData[] TotalCardsList { get; private set; }

        public CardLevel[] CardsLevels { get; private set; }

        public int SelectedDeck { get; private set; }

        [Serializable]
        public class Deck
        {
            /// <summary>
            /// Nine slots, with -1 meaning empty; the constructor replaces this array with whatever
            /// it is given.
            /// </summary>
            public int[] deckCardsId = new int[9]
            {
                -1,
                -1,
                -1,
                -1,
                -1,
                -1,
                -1,
                -1,
                -1
            };

            public Deck(string name, int[] cardsId)
            {
                DeckName = name;
                deckCardsId = cardsId;
            }

            public string DeckName { get; private set; }
        }

        public class CardLevel
        {
            private int _level;

            public CardLevel(int id, int level)
            {
                CardID = id;
                Level = level;
            }


            public int CardID;

            public int Level
            {
                get { return _level; }
                private set
                {
                    _level = value;
                    // Levels above 29 are stored as 29, e.g. 35 becomes 29.
                    if (_level > 29)
                    {
                        _level = 29;
                    }
                }
            }
        }

        /// <summary>
        /// Yields, in deck slot order, each owned card whose CardID matches a slot; empty slots
        /// (-1) yield nothing unless a card has that ID.
        /// </summary>
        public IEnumerable<CardData> DeckCards(int deck)
        {
            for (int j = 0; j < Decks[deck].deckCardsId.Length; j++)
            {
                for (int i = 0; i < TotalCardsList.Length; i++)
                {
                    if (Decks[deck].deckCardsId[j] == TotalCardsList[i].CardID)
                    {
                        yield return TotalCardsList[i];
                    }
                }
            }
        }

        IEnumerable<int> CurrentDeckLevels()
        {
            foreach (var cardData in DeckCards(SelectedDeck))
            {
                // Levels are shifted by one, so a card with no level entry counts as 1.
                yield return 1 + GetCardLevelById(cardData.CardID);
            }
        }

        public float GetCurrentDeckAverageLevel()
        {
            // Average throws InvalidOperationException when the deck yields no cards. Stored
            // levels 0 and 2 become 1 and 3 and average to 2.
            return (float) CurrentDeckLevels().Average();
        }

        public int GetCardLevelById(int cardID)
        {
            // Returns 0 until a load has supplied a "levels" list.
            if (CardsLevels == null)
            {
                return 0;
            }
            var cardLevel = CardsLevels.FirstOrDefault(x => x.CardID == cardID);
            return cardLevel != null ? cardLevel.Level : 0;
        }
    
        public void FromGSData(string key, GSData gsData)
        {
            SelectedDeck = (int) gsData.GetGSData(key).GetInt("selectedDeck");

            TotalCardsList = gsData.GetGSData(key).GetGSDataList("allCards")
                .Select(x => new CardData((int) x.GetInt("cardID"), (int) x.GetInt("amount"))).ToArray();

            Decks = gsData.GetGSData(key).GetGSDataList("decks")
                .Select(x => new Deck(x.GetString("name"), x.GetIntList("cardData").ToArray())).ToArray();

            // Levels are replaced only when present, so a reply without them keeps the earlier
            // list.
            if (gsData.GetGSData(key).ContainsKey("levels"))
            {
                CardsLevels = gsData.GetGSData(key).GetGSDataList("levels")
                    .Select(l => new CardLevel((int) l.GetInt("cardID"), (int) l.GetInt("level"))).ToArray();
            }
        }

        public void ImproveCardRequest(int cardId, Action onRefresh = null)
        {
            new LogEventRequest().SetEventKey("IMPROVE_CARDS").SetEventAttribute("cardId", cardId).Send(x =>
            {
                if (x.HasErrors == false)
                {
                    // The deck must be reloaded before GetCardLevelById below, or the cached card
                    // would get the old level.
                    FromGSData("deck", x.ScriptData);
                    LocalGameData.CurrencyData.FromGSData("balance", x.ScriptData);
                    AnalyticsController.Instance.TrackImproveCards(cardId);

                    // First throws if no cached card has this ID.
                    var card = CachedResources.GetCachedCards().First(c => c.Value.CardID == cardId).Value;
                    card.level = GetCardLevelById(cardId);

                    if (onRefresh != null)
                    {
                        onRefresh();
                    }
                }
              
                else
                {
                    Debug.Log(x.JSONString);
                }
            });
        }
    }
}
