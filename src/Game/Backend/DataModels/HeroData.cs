/*
 * Holds the player's faction, owned heroes, hero levels and team selection. The selection stores
 * positions in AllHeroes rather than hero IDs. FromGSData rebuilds this state from a named
 * sub-object, and Refresh and Update send a request and reload from the reply's "data". The
 * average level and the list of unselected positions are derived from this state on each read.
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
    public class HeroData
    {
        public Faction ChosenFaction { get; private set; }

        private PlayerHero[] allHeroes;

        public PlayerHero[] AllHeroes { get { return allHeroes; } }

        public HeroLevel[] Levels { get; private set; }

        /// <summary>
        /// Six slots of -1 until the first load replaces the whole array with the server's list.
        /// </summary>
        private int[] selectedIndexes = { -1, -1, -1, -1, -1, -1 };

        public int[] SelectedIndexes { get { return selectedIndexes; } }

        /// <summary>
        /// Computed on each enumeration; e.g. with 5 heroes and selection {0, 2, 4, -1, -1, -1} it
        /// yields 1 and 3.
        /// </summary>
        public IEnumerable<int> NotSelectedIndexes
        {
            get
            {
                for (int i = 0; i < allHeroes.Length; i++)
                {
                    if (!selectedIndexes.Contains(i))
                    {
                        yield return i;
                    }
                }
            }
        }

        public class HeroLevel
        {
            public int HeroID;
            public int Level;

            public HeroLevel(int id, int level)
            {
                HeroID = id;
                Level = level;
            }
        }

        public class PlayerHero
        {
            public HeroStats HeroStats { get; private set; }
            private int heroId;

            public PlayerHero(int id)
            {
                HeroID = id;
            }

            public int HeroID
            {
                get { return heroId; }
                set
                {
                    heroId = value;
                    // Assigning HeroID also reloads HeroStats from the cached hero table.
                    HeroStats = CachedResources.GetCachedHeroes()[heroId];
                }
            }
        }

        public int GetCurrentLevel(int id)
        {
            if (Levels == null)
            {
                return 0;
            }
            var heroLevel = Levels.FirstOrDefault(x => x.HeroID == id);
            return heroLevel != null ? heroLevel.Level : 0;
        }

        public float GetCurrentHeroTeamAverageLevel()
        {
            // Every selected position must be a valid index into AllHeroes. Stored levels are
            // averaged and then 1 is added, so levels 0 and 2 give 2.
            return 1 + (float) SelectedIndexes.Select(x => GetCurrentLevel(AllHeroes[x].HeroID)).Average();
        }

        public void FromGSData(string key, GSData gsData)
        {
            // Enum.Parse throws if the faction name does not match a Faction member.
            ChosenFaction = (Faction) Enum.Parse(typeof (Faction), gsData.GetGSData(key).GetString("chosenFaction"));

            // Numbers arrive as doubles and are truncated to int.
            selectedIndexes = gsData.GetGSData(key).GetDoubleList("selectedIndexes").Select(y => (int) y).ToArray();
            allHeroes =
                gsData.GetGSData(key)
                    .GetGSDataList("allHeroes")
                    .Select(h => new PlayerHero((int) (double) h.GetDouble("heroID")))
                    .ToArray();

            // Levels are kept from the previous load when the reply has no "levels".
            if (gsData.GetGSData(key).ContainsKey("levels"))
            {
                Levels =
                    gsData.GetGSData(key).GetGSDataList("levels")
                        .Select(h => new HeroLevel((int) (double) h.GetDouble("heroID"), (int) (double) h.GetDouble("level")))
                        .ToArray();
            }
        }

        public void Refresh()
        {
            new LogEventRequest().SetEventKey("REQUEST_PLAYER_DATA").SetEventAttribute("adress", "heroes").Send(x =>
            {
                if (x.HasErrors == false)
                {
                    FromGSData("data", x.ScriptData);
                }
            });
        }

        /// <summary>
        /// Sends the new team and faction; local state changes only once the server replies without
        /// errors, and it is then read from the reply's "data".
        /// </summary>
        internal void Update(int[] selectedIndexes, Faction chosenFaction)
        {
            new LogEventRequest().SetEventKey("CHANGE_TEAM").SetEventAttribute("selected",
                new List<int>(selectedIndexes))
                .SetEventAttribute("faction", chosenFaction.ToString())
                .Send(x =>
                {
                    if (x.HasErrors == false)
                    {
                        FromGSData("data", x.ScriptData);
                    }
                });
        }
    }
}
