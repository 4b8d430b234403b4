/*
 * Holds the player's caravan state: three hero slots, a refresh timestamp and video-cooldown data,
 * all filled from backend data. Refresh asks the server for the "caravan" address and hands the
 * reply's "data" object to FromGSData, which replaces every field. Each slot's HeroID setter then
 * looks up that hero's stats in the cached hero table.
 */
using System;
using System.Collections.Generic;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using Game.Backend;
using UnityEngine;

namespace Game.Backend.DataModels
{
    [Serializable]
    public class CaravanData
    {
        public DateTime LastRefreshedTime { get; private set; }

        /// <summary>
        /// Goes negative once the interval has passed; e.g. refreshed at 10:00 UTC with a 6-hour
        /// interval, at 15:00 UTC this gives one hour.
        /// </summary>
        public TimeSpan RemainingTime { get { return LastRefreshedTime + LocalGameData.MetaData.CaravanRefreshInterval - DateTime.UtcNow; } }

        public DateTime VideoCooldown { get; private set; }

        public bool CanUseVideo { get; private set; }

        /// <summary>
        /// Three empty slots so the array is usable before the first FromGSData, which replaces the
        /// whole array.
        /// </summary>
        public CaravanSlot[] caravanSlots = new CaravanSlot[3]
        {
            new CaravanSlot(),
            new CaravanSlot(), 
            new CaravanSlot()
        };

        [Serializable]
        public class CaravanSlot
        {
            public HeroStats HeroStats { get; private set; }
            /// <summary>
            /// Starts at -1 with HeroStats null; only the HeroID setter fills HeroStats.
            /// </summary>
            private int heroId = -1;
            public bool isActive = true;

            public int HeroID
            {
                get { return heroId; }
                set
                {
                    heroId = value;
                    // Assigning HeroID also reloads HeroStats, keeping the two in step.
                    HeroStats = CachedResources.GetCachedHeroes()[heroId];
                }
            }
        }

        public void FromGSData(string key, GSData scriptData)
        {
            // Times are parsed, then converted to UTC so they compare correctly with
            // DateTime.UtcNow in RemainingTime.
            LastRefreshedTime = DateTime.Parse(scriptData.GetGSData(key).GetString("refreshedTime")).ToUniversalTime();
            VideoCooldown = DateTime.Parse(scriptData.GetGSData(key).GetString("videoWatchedAt")).ToUniversalTime();

            CanUseVideo = (bool) scriptData.GetGSData(key).GetBoolean("canUseVideo");

            List<GSData> slots = scriptData.GetGSData(key).GetGSDataList("slots");

            // Only the first three entries of "slots" are read; a shorter list throws and entries
            // past the third are ignored.
            caravanSlots = new []
            {
                new CaravanSlot
                {
                    // heroID arrives as a double and is truncated to int.
                    HeroID = (int)(double)slots[0].GetDouble("heroID"),
                    isActive = (bool)slots[0].GetBoolean("isActive") 
                },
                new CaravanSlot
                {
                    HeroID = (int)(double)slots[1].GetDouble("heroID"),
                    isActive = (bool)slots[1].GetBoolean("isActive") 
                },
                new CaravanSlot
                {
                    HeroID = (int)(double)slots[2].GetDouble("heroID"),
                    isActive = (bool)slots[2].GetBoolean("isActive") 
                }
            };
        }

        public void Refresh(Action OnRefresh = null)
        {
            new LogEventRequest().SetEventKey("REQUEST_PLAYER_DATA").SetEventAttribute("adress", "caravan").Send(x =>
            {
                if (x.HasErrors)
                {
                    // On error the existing data stays and OnRefresh is never called; the
                    // caller's loading popup is closed and a warning is shown.
                    Modals.CloseLoading();
                    Modals.ShowWarning(null, LangKeys.SomethingWrong, LangKeys.Ok);
                    return;
                }
                // OnRefresh runs only after the new data has been applied.
                FromGSData("data", x.ScriptData);
                if (OnRefresh != null)
                {
                    OnRefresh();
                }
            });
        }
    }
}
