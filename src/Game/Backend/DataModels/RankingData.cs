/*
 * Converts a star count into a rank from 1 to 50 using a table of the stars each rank needs, and
 * loads match statistics from backend data.
 */
using System;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using Game.Backend;
using UnityEngine;

namespace Game.Backend.DataModels
{
    [Serializable]
    public class RankingData
    {
        /// <summary>
        /// 49 entries, summing to 243 stars.
        /// </summary>
        private int[] requiredStars =
        {
            3, 3, 3, 3, 3, 3, 3, 3, 3, 3,         // 1 - 10 LEVELS
            4, 4, 4, 4, 4, 4, 4, 4, 4, 4,         // 11 - 20 LEVELS
            5, 5, 5, 5, 5, 5, 5, 5, 5, 5,         // 21 - 30 LEVELS
            6, 6, 6, 6, 6, 6, 6, 6, 6, 6,         // 31 - 40 LEVELS
            7, 7, 7, 7, 7, 7, 7, 7, 7             // 41 - 50 LEVELS
        };

        public int AccumulatedStars { get; private set; }

        public int Stars { get; private set; }

        /// <summary>
        /// Each read also sets AccumulatedStars to the stars held inside the current rank. A rank
        /// is passed only with more stars than it requires: 8 stars subtract 3 and 3, leaving 2,
        /// which gives rank 3 with 2 stars, while 3 stars stay at rank 1. Above 243 stars the
        /// result is 50 with AccumulatedStars set to 7.
        /// </summary>
        public int Ranking
        {
            get
            {
                AccumulatedStars = Stars;
                for (int i = 0; i < requiredStars.Length; i++)
                {
                    if (AccumulatedStars > requiredStars[i])
                    {
                        AccumulatedStars -= requiredStars[i];
                    }
                    else
                    {
                        return i + 1;
                    }
                }
                AccumulatedStars = 7;
                return 50;
            }
        }

        public bool LastWin { get; private set; }

        public int MatchesWon { get; private set; }

        public int MatchesLost { get; private set; }

        public int PlayerBattles { get; private set; }

        public int FavoriteCardId { get; private set; }

        /// <summary>
        /// Every field is required; a missing one makes the nullable cast throw.
        /// </summary>
        internal void FromGSData(string key, GSData scriptData)
        {
            Stars = (int)scriptData.GetGSData(key).GetInt("stars");
            LastWin = (bool)scriptData.GetGSData(key).GetBoolean("lastWin");
            MatchesWon = (int)scriptData.GetGSData(key).GetInt("matchesWon");
            MatchesLost = (int)scriptData.GetGSData(key).GetInt("matchesLost");
            PlayerBattles = (int)scriptData.GetGSData(key).GetInt("playerBattles");
            FavoriteCardId = (int)scriptData.GetGSData(key).GetInt("favoriteCardId");
        }
    }
}
