/*
 * Keeps the store's card slots and last refresh time, both parsed from backend GSData. Refresh
 * sends a REQUEST_PLAYER_DATA event for the store section. On a successful reply it reloads both
 * values from the response's data object and then calls the optional callback; an error reply
 * leaves the old state as it was. SendStorePurchase reports a purchase together with the player's
 * deck and hero averages, rank, active scene and age range, and logs the raw response on error.
 */
using System;
using System.Linq;
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Game.Backend.DataModels
{
    public class StoreData
    {
        public CardSlot[] CardSlots { get; private set; }
        public DateTime StoreRefreshedTime { get; private set; }

        /// <summary>
        /// Expects gsData[key] to hold a cardsLastRefresh date string and a slots list, with
        /// cardID, isActive and isGold on each slot, because .Value on a missing entry throws. The
        /// parsed time is converted to UTC.
        /// </summary>
        public void FromGSData(string key, GSData gsData)
        {
            StoreRefreshedTime = DateTime.Parse(gsData.GetGSData(key).GetString("cardsLastRefresh")).ToUniversalTime();
            CardSlots = gsData.GetGSData(key).GetGSDataList("slots").Select(x =>
            {
                return new CardSlot(x.GetInt("cardID").Value, x.GetBoolean("isActive").Value, x.GetBoolean("isGold").Value);
            }).ToArray();
        }

        public void Refresh(Action OnRefresh = null)
        {
            new LogEventRequest().SetEventKey("REQUEST_PLAYER_DATA")
                .SetEventAttribute("adress", "store")
                .Send((x) =>
                {
                    if (x.HasErrors)
                    {
                        return;
                    }

                    FromGSData("data", x.ScriptData);
                    if (OnRefresh != null)
                    {
                        OnRefresh();
                    }
                });
        }

        public void SendStorePurchase(string price, string shortCode)
        {
            // An empty or missing age range is sent as "0".
            string ageRange = (string.IsNullOrEmpty(LocalGameData.PersonalData.AgeRange)) ? "0" : LocalGameData.PersonalData.AgeRange;

            new LogEventRequest().SetEventKey("STORE_PURCHASE")
                    .SetEventAttribute("price", price)
                    .SetEventAttribute("cardsAverageLevel", LocalGameData.DeckData.GetCurrentDeckAverageLevel().ToString())
                    .SetEventAttribute("heroesAverageLevel", LocalGameData.HeroData.GetCurrentHeroTeamAverageLevel().ToString())
                    .SetEventAttribute("playerRank", LocalGameData.RankingData.Ranking)
                    .SetEventAttribute("itemShortCode", shortCode)
                    .SetEventAttribute("currentScreen", SceneManager.GetActiveScene().name)
                    .SetEventAttribute("ageRange", ageRange)
                    .Send((response) =>
                    {
                        if (response.HasErrors)
                        {
                            Debug.Log(response.JSONString);
                        }
                    });
        }

        //CLASSES
        public class CardSlot
        {
            public CardSlot(int cardID, bool isActive, bool isGoldCost)
            {
                CardID = cardID;
                // The card ID must be a key in the cached card dictionary or the indexer throws,
                // so slots can only be built once cards are cached.
                CardModel = CachedResources.GetCachedCards()[cardID];
                IsActive = isActive;
                IsGoldCost = isGoldCost;
            }

            public CardModel CardModel { get; private set; }

            public int CardID { get; private set; }
            public bool IsActive { get; private set; }
            public bool IsGoldCost { get; private set; }
        }
    }
}
