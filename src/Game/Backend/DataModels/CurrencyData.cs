/*
 * Tracks the player's gold, diamonds, hero experience and player experience, mirroring balances
 * held by the server. Add and remove calls send durable GIVE_CURRENCY or DEBIT_CURRENCY events,
 * and a negative amount is routed to the opposite operation with its sign flipped. Each successful
 * reply, and each FromGSData load, overwrites the local values with the server's numbers and
 * raises OnChangeMoney with the new totals. Player level and bonus are derived from player
 * experience rather than stored.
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
    public class CurrencyData
    {
        public int Gold { get; private set; }

        public int Diamond { get; private set; }

        public int HeroExp { get; private set; }

        /// <summary>
        /// Writing experience recomputes the level as floor(exp / 5) + 1, so 12 exp gives level 3.
        /// </summary>
        public int PlayerExp
        {
            get { return playerExp; }
            private set
            {
                playerExp = value;
                var lastLevel = PlayerLevel;
                PlayerLevel = Mathf.FloorToInt(playerExp / 5f) + 1;

                // PlayerLevel is 0 before the first load, so the initial assignment never shows
                // level-up feedback; only a later rise does.
                if (lastLevel > 0 && PlayerLevel > lastLevel)
                {
                    Modals.ShowLevelUpFeedback();
                    AnalyticsController.Instance.TrackPlayerLevelUp(PlayerLevel);
                }
            }
        }
        public int PlayerLevel{ get; private set; }

        /// <summary>
        /// The bonus grows by 5 for every 5 experience points: 12 exp gives floor(2.4) * 5 = 10.
        /// </summary>
        public int PlayerBonus { get { return Mathf.FloorToInt(PlayerExp / 5f) * 5; } }

        private int playerExp;

        public delegate void ChangeMoney(int gold, int diamond, int heroExp, int playerLevel, int playerExp);

        /// <summary>
        /// Raised with the full set of totals after every successful server update or load.
        /// </summary>
        public event ChangeMoney OnChangeMoney;

        public void RemoveDiamond(int amount)
        {
            RemoveCurrency(Currency.Diamond, amount);
        }

        public void RemoveGold(int amount)
        {
            RemoveCurrency(Currency.Gold, amount);
        }

        private void RemoveCurrency(Currency currency, int amount)
        {
            // A negative debit is turned into a credit of the same size, e.g. -20 becomes
            // AddCurrency(20).
            if (amount < 0)
            {
                AddCurrency(currency, -amount);
                return;
            }
            var request = new LogEventRequest()
                .SetDurable(true)
                .SetEventKey("DEBIT_CURRENCY");

            // Only gold and diamond are debited; any other currency gets no amount attribute.
            if (currency == Currency.Diamond)
            {
                request.SetEventAttribute("diamond", amount);
            }
            else if (currency == Currency.Gold)
            {
                request.SetEventAttribute("gold", amount);
            }
        
           // On success all four values are read without key checks, so the debit reply must carry
           // each of them; on error it is only logged and the local values stay as they were.
           request.Send(x =>
            {
                if (!x.HasErrors)
                {
                    Gold = Convert.ToInt32(x.ScriptData.BaseData["gold"]);
                    Diamond = Convert.ToInt32(x.ScriptData.BaseData["diamond"]);
                    HeroExp = Convert.ToInt32(x.ScriptData.BaseData["heroExp"]);
                    PlayerExp = Convert.ToInt32(x.ScriptData.BaseData["playerExp"]);

                    if (OnChangeMoney != null)
                    {
                        OnChangeMoney(Gold, Diamond, HeroExp, PlayerLevel, PlayerExp);
                    }
                }
                else
                {
                    Debug.Log("<color=red>[ERROR]</color>" + x.JSONString);
                }
            });
        }

        public void AddDiamond(int amount)
        {
            AddCurrency(Currency.Diamond, amount);
        }

        public void AddGold(int amount)
        {
            AddCurrency(Currency.Gold, amount);
        }

        public void AddHeroExp(int amount)
        {
            AddCurrency(Currency.HeroExp, amount);
        }

        private void AddCurrency(Currency currency, int amount)
        {
            // A negative credit is sent as a debit of the same size.
            if (amount < 0)
            {
                RemoveCurrency(currency, -amount);
                return;
            }
            var request = new LogEventRequest()
            .SetDurable(true)
            .SetEventKey("GIVE_CURRENCY");

            switch (currency)
            {
                case Currency.Gold:
                    request.SetEventAttribute("gold", amount);
                    break;
                case Currency.Diamond:
                    request.SetEventAttribute("diamond", amount);
                    break;
                case Currency.HeroExp:
                    request.SetEventAttribute("heroExp", amount);
                    break;
            }

            request.Send(x =>
            {
                if (!x.HasErrors)
                {
                    // Each total is updated only if the reply carries it; a missing key leaves the
                    // previous local value.
                    if (x.ScriptData.BaseData.ContainsKey("gold"))
                    {
                        Gold = Convert.ToInt32(x.ScriptData.BaseData["gold"]);
                    }

                    if (x.ScriptData.BaseData.ContainsKey("diamond"))
                    {
                        Diamond = Convert.ToInt32(x.ScriptData.BaseData["diamond"]);
                    }

                    if (x.ScriptData.BaseData.ContainsKey("heroExp"))
                    {
                        HeroExp = Convert.ToInt32(x.ScriptData.BaseData["heroExp"]);
                    }

                    if (x.ScriptData.BaseData.ContainsKey("playerExp"))
                    {
                        PlayerExp = Convert.ToInt32(x.ScriptData.BaseData["playerExp"]);
                    }

                    if (OnChangeMoney != null)
                    {
                        OnChangeMoney(Gold, Diamond, HeroExp, PlayerLevel, PlayerExp);
                    }
                }
                else
                {
                    Debug.Log("<color=red>[ERROR]</color>" + x.JSONString);
                }
            });
        }

        public int GetCalculatedBonus(int amount)
        {
            // Adds the bonus percent and rounds down, e.g. amount 100 with bonus 10 gives 110.
            return amount + Mathf.FloorToInt(amount * PlayerBonus / 100f);
        }

        /// <summary>
        /// Gold and diamond must be present, while hero and player experience keep their previous
        /// values when missing. OnChangeMoney fires even if nothing changed.
        /// </summary>
        public void FromGSData(string key, GSData gsData)
        {
            Gold = Convert.ToInt32(gsData.GetGSData(key).BaseData["gold"]);
            Diamond = Convert.ToInt32(gsData.GetGSData(key).BaseData["diamond"]);

            if (gsData.GetGSData(key).BaseData.ContainsKey("heroExp"))
            {
                HeroExp = Convert.ToInt32(gsData.GetGSData(key).BaseData["heroExp"]);
            }

            if (gsData.GetGSData(key).BaseData.ContainsKey("playerExp"))
            {
                // Going through the PlayerExp setter recalculates the level and may show level-up
                // feedback.
                PlayerExp = Convert.ToInt32(gsData.GetGSData(key).BaseData["playerExp"]);
            }

            if (OnChangeMoney != null)
            {
                OnChangeMoney(Gold, Diamond, HeroExp, PlayerLevel, PlayerExp);
            }
        }

        /// <summary>
        /// Requests the "balance" address; on error nothing changes and the callback is not called.
        /// </summary>
        public void Refresh(Action callback = null)
        {
            new LogEventRequest().SetEventKey("REQUEST_PLAYER_DATA").SetEventAttribute("adress", "balance").Send(x =>
            {
                if (x.HasErrors)
                {
                    return;
                }

                // The reply's balance sits under "data", not under "balance".
                FromGSData("data", x.ScriptData);

                if (callback != null)
                {
                    callback();
                }
            });
        }
    }
}
