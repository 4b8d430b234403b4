/*
 * Holds the player's forge slots and total forge count as sent by the game backend. Refresh posts
 * a REQUEST_PLAYER_DATA event for the blacksmith section. On success it passes the script data to
 * FromGSData, which rebuilds ForgeList in server order before the optional callback runs. Each
 * ForgeData works out its timing from MetaData's booster table, so that table must be loaded
 * before BoosterDuration or FinishJobTime is read.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using GameSparks.Api.Requests;
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace Game.Backend.DataModels
{
    [Serializable]
    public class BlacksmithData
    {
        public ForgeData[] ForgeList;
        public int ForgeCount { get; private set; }

        public BlacksmithData()
        {
        }
        public void Refresh(Action OnRefresh = null)
        {
            // On error the callback is not invoked and the existing forge data is left as it was.
            new LogEventRequest().SetEventKey("REQUEST_PLAYER_DATA").SetEventAttribute("adress", "blacksmith").Send((response) =>
            {
                if (!response.HasErrors)
                {
                    FromGSData("data", response.ScriptData);
                    if (OnRefresh != null)
                        OnRefresh();
                }
            });
        }

        public void FromGSData(string key, GSData scriptData)
        {
            // Every forge entry needs canCollect, boosterType, boosterPurchaseTime and isUnlocked.
            // Reading Value on a missing nullable field throws before ForgeList is fully built.
            List<GSData> forges = scriptData.GetGSData(key).GetGSDataList("forges");
            ForgeList = new ForgeData[forges.Count];
            for (int i = 0; i < ForgeList.Length; i++)
            {
                ForgeList[i] = new ForgeData(
                forges[i].GetBoolean("canCollect").Value,
                forges[i].GetInt("boosterType").Value,
                DateTime.Parse(forges[i].GetString("boosterPurchaseTime")).ToUniversalTime(),
                forges[i].GetBoolean("isUnlocked").Value);
            }

            // forgeCount is optional in the payload, and when it is absent the previous ForgeCount
            // is kept.
            if (scriptData.GetGSData(key).ContainsKey("forgeCount"))
                ForgeCount = Convert.ToInt32((scriptData.GetGSData(key).BaseData["forgeCount"]));
        }


        [Serializable]
        public class ForgeData
        {
            public ForgeData(bool canCollect, int boosterType, DateTime purchaseTime, bool isUnlocked)
            {
                CanCollect = canCollect;
                BoosterType = boosterType;
                PurchaseTime = purchaseTime;
                IsUnlocked = isUnlocked;
            }

            public bool CanCollect { get; private set; }
            public bool IsUnlocked { get; private set; }

            public int BoosterType { get; private set; }

            public DateTime PurchaseTime { get; private set; }

            /// <summary>
            /// BoosterType is used directly as an index into ForgeBoostersMetadata, so it must fall
            /// within that array's bounds.
            /// </summary>
            public TimeSpan BoosterDuration { get { return LocalGameData.MetaData.ForgeBoostersMetadata[BoosterType].Interval; } }

            /// <summary>
            /// For example, a purchase at 10:00 UTC with a 3600 second booster interval finishes at
            /// 11:00 UTC.
            /// </summary>
            public DateTime FinishJobTime { get { return PurchaseTime.Add(BoosterDuration); } }
        }
    }
}
