/*
 * Keeps a local, name-sorted copy of the player's achievements from GameSparks and reports
 * progress for each achievement type from the other local data models. Creating an instance
 * subscribes Refresh to achievement-earned messages, so each earned achievement sends a new
 * ListAchievementsRequest. A successful response replaces the whole Achievements array and then
 * raises OnAchievementsRefresh. GetCurrentProgress reads live counters from LocalGameData, not
 * from the server response.
 */
using GameSparks.Api.Requests;
using GameSparks.Core;
using GameSparks.Api.Responses;
using System;
using System.Linq;
using UnityEngine;
using GameSparks.Api.Messages;

namespace Game.Backend.DataModels
{
    public class AchievementsData
    {
        public delegate void AchievementsRefresh();
        /// <summary>
        /// Raised only after a successful response has replaced Achievements; a failed request
        /// never raises it.
        /// </summary>
        public event AchievementsRefresh OnAchievementsRefresh;

        /// <summary>
        /// Null until the first successful refresh, then sorted by AchievementName.
        /// </summary>
        public Achievement[] Achievements { get; private set; }

        public AchievementsData()
        {
            AchievementEarnedMessage.Listener += Refresh;
        }

        /// <summary>
        /// The optional message parameter lets this method act directly as the
        /// AchievementEarnedMessage listener. The message contents are ignored and the full list is
        /// requested again every time.
        /// </summary>
        public void Refresh(AchievementEarnedMessage msg = null)
        {
            new ListAchievementsRequest().Send((response) =>
            {
                if (!response.HasErrors)
                {
                    // Each entry needs name, shortCode, earned, description and a currencyAwards
                    // object holding gold, diamond and heroExp. The description value is converted
                    // to an integer and passed in as MaxProgress.
                    Achievements = response.ScriptData.GetGSDataList("achievements").Select(x =>
                         new Achievement(
                         Convert.ToString(x.BaseData["name"]),
                         Convert.ToString(x.BaseData["shortCode"]),
                         Convert.ToBoolean(x.BaseData["earned"]),
                         Convert.ToInt32(x.BaseData["description"]),
                         Convert.ToInt32(x.GetGSData("currencyAwards").BaseData["gold"]),
                         Convert.ToInt32(x.GetGSData("currencyAwards").BaseData["diamond"]),
                         Convert.ToInt32(x.GetGSData("currencyAwards").BaseData["heroExp"])
                     )).OrderBy(x => x.AchievementName).ToArray();
                    if (OnAchievementsRefresh != null)
                        OnAchievementsRefresh();
                }
                else
                {
                    // On error Achievements keeps its previous value, the event is not raised, and
                    // only the script data JSON is logged.
                    Debug.Log(response.ScriptData.JSON);
                }
            });
        }

        public struct Achievement
        {
            public Achievement(string achievementName, string shortCode, bool hasEarned, int maxProgress, int gold, int diamond, int heroExp)
            {
                AchievementName = achievementName;
                ShortCode = shortCode;
                HasEarned = hasEarned;
                MaxProgress = maxProgress;
                Gold = gold;
                Diamond = diamond;
                HeroExp = heroExp;
            }

            public string AchievementName { get; private set; }

            public string ShortCode { get; private set; }

            public bool HasEarned { get; private set; }

            public int MaxProgress { get; private set; }

            public int Gold { get; private set; }

            public int Diamond { get; private set; }

            public int HeroExp { get; private set; }

        }

        /// <summary>
        /// Maps an achievement type string to its matching counter, and unknown types return 0. The
        /// hire and unlock cases subtract a fixed amount, so 8 heroes give 8 - 6 = 2 and 3 unlocked
        /// forges give 3 - 1 = 2.
        /// </summary>
        public int GetCurrentProgress(string achieveType)
        {
            switch (achieveType)
            {
                case "forge":
                    return LocalGameData.BlacksmithData.ForgeCount;

                case "hire":
                    return LocalGameData.HeroData.AllHeroes.Length - 6;

                case "reach":
                    return LocalGameData.RankingData.Ranking;

                case "unlock":
                    return LocalGameData.BlacksmithData.ForgeList.Where(x => x.IsUnlocked).Count() - 1;

                case "win":
                    return LocalGameData.RankingData.MatchesWon;

                case "battle":
                    return LocalGameData.RankingData.PlayerBattles;

                default:
                    return 0;
            }
        }
    }
}
