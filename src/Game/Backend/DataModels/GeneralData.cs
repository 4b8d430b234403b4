/*
 * Stores the player's general profile state: the first-play flag, the mission list, periodic
 * reward bundles with their last refresh time, and the player's account identifiers. Refresh sends
 * a REQUEST_PLAYER_DATA event for the general section. It passes the response script data to
 * FromGSData, which overwrites the fields read from the data object before the optional callback
 * runs. The two ID setters are separate from the server refresh and keep only the first non-null
 * value.
 */
using UnityEngine;
using System;
using GameSparks.Api.Requests;
using GameSparks.Core;
using GameSparks.Api.Responses;
using System.Linq;

namespace Game.Backend.DataModels
{
    [Serializable]
    public class GeneralData
    {
        public bool FirstPlay;

        public GeneralData()
        {
        }

        public Mission[] Missions { get; private set; }

        public MetaData.Currency[] RewardsResources { get; private set; }

        public DateTime RewardsTime { get; private set; }

        public string FBID { get; private set; }

        public string UserID { get; private set; }

        public int RewardsWin { get; private set; }

        /// <summary>
        /// Set once: after FBID holds a value, later calls are ignored, even ones with a different
        /// ID. Passing null leaves it unset for a later call.
        /// </summary>
        public void SetFBUserID(string userID)
        {
            if (FBID == null)
                FBID = userID;
        }
        /// <summary>
        /// Follows the same set-once rule as SetFBUserID, applied to UserID.
        /// </summary>
        public void SetUserID(string userID)
        {
            if (UserID == null)
                UserID = userID;
        }

        public void Refresh(Action OnRefresh = null)
        {
            new LogEventRequest().SetEventKey("REQUEST_PLAYER_DATA").SetEventAttribute("adress", "general").Send((response) =>
            {
                if (response.HasErrors)
                {
                    // On error nothing is updated and the callback is skipped.
                    return;
                }
                FromGSData("data", response.ScriptData);
                if (OnRefresh != null)
                    OnRefresh();
            });
        }

        public void FromGSData(string key, GSData gsData)
        {
            // firstPlay and rewardsWin are read without a ContainsKey check, unlike the optional
            // mission and reward fields below.
            FirstPlay = Convert.ToBoolean(gsData.GetGSData(key).BaseData["firstPlay"]);
            RewardsWin = Convert.ToInt32(gsData.GetGSData(key).BaseData["rewardsWin"]);
            // When missions is absent, Missions keeps its previous array, which is null before the
            // first load. Within each mission only type and progress are required; parameter,
            // gold, diamond and heroExp default to 0, and hasEarned defaults to false.
            if (gsData.GetGSData(key).ContainsKey("missions"))
                Missions = gsData.GetGSData(key).GetGSDataList("missions").Select(x =>
                              new Mission(
                               x.BaseData["type"].ToString(),
                               Convert.ToSingle(x.BaseData["progress"]),
                               Convert.ToInt32(x.BaseData.ContainsKey("parameter") ? x.BaseData["parameter"] : 0),
                              Convert.ToInt32(x.BaseData.ContainsKey("gold") ? x.BaseData["gold"] : 0),
                                  Convert.ToInt32(x.BaseData.ContainsKey("diamond") ? x.BaseData["diamond"] : 0),
                                   Convert.ToInt32(x.BaseData.ContainsKey("heroExp") ? x.BaseData["heroExp"] : 0),
                               Convert.ToBoolean(x.BaseData.ContainsKey("hasEarned") ? x.BaseData["hasEarned"] : false)
                             )
                             ).ToArray();

            // The last refresh time is parsed with DateTime.Parse and stored as UTC.
            RewardsTime = DateTime.Parse(gsData.GetGSData(key).GetString("rewardsLastRefresh")).ToUniversalTime();
            // Each reward bundle needs gold and diamond, while heroExp and playerExp default to 0.
            // The bundles keep the server's order.
            RewardsResources = gsData.GetGSData(key).GetGSDataList("rewards").Select(x => new MetaData.Currency
            (
                Convert.ToInt32(x.BaseData["gold"]),
                Convert.ToInt32(x.BaseData["diamond"]),
                Convert.ToInt32(x.BaseData.ContainsKey("heroExp") ? x.BaseData["heroExp"] : 0),
                Convert.ToInt32(x.BaseData.ContainsKey("playerExp") ? x.BaseData["playerExp"] : 0)
            )).ToArray();

        }

        /// <summary>
        /// Holds one mission. Progress is kept as a float, while the parameter and reward amounts
        /// are integers.
        /// </summary>
        public struct Mission
        {
            public Mission(string type, float progress, int parameter, int gold, int diamond, int heroExp, bool hasEarned)
            {
                Type = type;
                Progress = progress;
                Parameter = parameter;
                Gold = gold;
                Diamond = diamond;
                HeroExp = heroExp;
                HasEarned = hasEarned;
            }

            public string Type { get; private set; }

            public float Progress { get; private set; }

            public int Parameter { get; private set; }

            public int Gold { get; private set; }

            public int Diamond { get; private set; }

            public int HeroExp { get; private set; }

            public bool HasEarned { get; private set; }
        }
    }
}
