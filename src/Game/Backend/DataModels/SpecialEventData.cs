/*
 * Holds the player's special-event progress and the next reward, loaded from a named sub-object of
 * backend data. SendEventResult reports a score, reloads the event from the reply's
 * "specialEvent", and then submits the score to two leaderboards.
 */
using System;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using Game.Backend;
using UnityEngine;

namespace Game.Backend.DataModels
{
    public class SpecialEventData
    {
        public DateTime LastPlayedTime { get; private set; }

        public int PlayedCount { get; private set; }

        public int Score { get; private set; }

        public int HighestScore { get; private set; }

        public int RewardGold { get; private set; }

        public int RewardDiamond { get; private set; }

        public int RewardHeroId { get; private set; }

        public int RewardCardId { get; private set; }

        public int RewardScoreRequired { get; private set; }

        public int RewardProgress { get; private set; }

        public bool IsLastReward { get; private set; }

        public void FromGSData(string key, GSData gsData)
        {
            var specialEvent = gsData.GetGSData(key);
            // The last-played time is parsed and converted to UTC.
            LastPlayedTime = DateTime.Parse(specialEvent.GetString("lastPlayed")).ToUniversalTime();
            // Each .Value throws if its field is missing, so the reply must carry every one of
            // them.
            PlayedCount = specialEvent.GetInt("playedCount").Value;
            Score = specialEvent.GetInt("score").Value;
            HighestScore = specialEvent.GetInt("highestScore").Value;
            RewardProgress = specialEvent.GetInt("rewardProgress").Value;
            var reward = specialEvent.GetGSData("reward");
            // True whenever the key exists, whatever its value.
            IsLastReward = reward.ContainsKey("isLastReward");
            RewardGold = reward.GetInt("gold").Value;
            RewardDiamond = reward.GetInt("diamond").Value;
            RewardHeroId = reward.GetInt("heroID").Value;
            RewardCardId = reward.GetInt("cardID").Value;
            RewardScoreRequired = reward.GetInt("scoreRequired").Value;
        }

        public void SendEventResult(int score, bool isDuplicating = false)
        {
            // isDuplicating is sent as the string "true" or "false".
            new LogEventRequest().SetEventKey("SEND_EVENT_RESULT").SetEventAttribute("score", score).SetEventAttribute("isDuplicating", isDuplicating.ToString().ToLower()).Send(x =>
            {
                if (!x.HasErrors)
                {
                    FromGSData("specialEvent", x.ScriptData);
                    // The score submitted is the one passed in, not a value from the reply.
                    com.zaltelio.standards.GamePlatform.SubmitScore("YOUR_LEADERBOARD_ID_1", score);
                    com.zaltelio.standards.GamePlatform.SubmitScore("YOUR_LEADERBOARD_ID_2", score);
                }
                else
                {
                    // On error the event data stays unchanged, nothing is submitted and a warning
                    // is shown.
                    Debug.Log(x.JSONString);
                    Modals.ShowWarning(null, LangKeys.SomethingWrong, LangKeys.Ok);
                }
            });

        }
    }
}
