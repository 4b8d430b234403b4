/*
 * Fetches the store's virtual goods from GameSparks and splits them by tag into diamond packs,
 * combo packs and a single starter pack. Refresh parses every good into allVirtualGoods and builds
 * the three views from it. Only after that does it set IsRefreshed, so callers poll that flag
 * instead of getting a callback. A missing product ID, tag or cost entry falls back to an empty
 * string or zero.
 */
using UnityEngine;
using System;
using GameSparks.Api.Requests;
using GameSparks.Core;
using System.Linq;

namespace Game.Backend.DataModels
{
    public class VirtualGoodsData
    {
        /// <summary>
        /// Full parsed list, used only as the source for the filtered views.
        /// </summary>
        VirtualGood[] allVirtualGoods;
         
        public VirtualGood[] DiamondPacks { get; private set; }

        public VirtualGood[] ComboPacks { get; private set; }

        public VirtualGood StarterPack { get; private set; }

        public bool IsRefreshed { get; private set; }

        public void Refresh()
        {
            new ListVirtualGoodsRequest().Send(
                (response) =>
                {
                    if (!response.HasErrors)
                    {
                        // Every good needs a currencyCosts object, but gold, diamond and heroExp
                        // inside it are each optional.
                        allVirtualGoods = response.BaseData.GetGSDataList("virtualGoods").Select(x =>
                       new VirtualGood(
                           Convert.ToString(x.BaseData.ContainsKey("googlePlayProductId") ? x.BaseData["googlePlayProductId"] : string.Empty),
                           Convert.ToString(x.BaseData.ContainsKey("tags") ? x.BaseData["tags"] : string.Empty),
                           Convert.ToInt32(x.GetGSData("currencyCosts").BaseData.ContainsKey("gold") ? x.GetGSData("currencyCosts").BaseData["gold"] : 0),
                           Convert.ToInt32(x.GetGSData("currencyCosts").BaseData.ContainsKey("diamond") ? x.GetGSData("currencyCosts").BaseData["diamond"] : 0),
                           Convert.ToInt32(x.GetGSData("currencyCosts").BaseData.ContainsKey("heroExp") ? x.GetGSData("currencyCosts").BaseData["heroExp"] : 0)
                       )).ToArray();

                        // Matching is exact, case-sensitive equality against the whole converted
                        // tags value, not a search within it.
                        DiamondPacks = allVirtualGoods.Where(x => x.Tag.Equals("diamondpacks")).ToArray();

                        ComboPacks = allVirtualGoods.Where(x => x.Tag.Equals("combopacks")).ToArray();

                        // First throws when no good is tagged starterpacks, which ends the
                        // callback before IsRefreshed is set. By then the diamond and combo arrays
                        // have already been replaced.
                        StarterPack = allVirtualGoods.Where(x => x.Tag.Equals("starterpacks")).First();

                        IsRefreshed = true;
                    }
                    else
                    {
                        // On error the previous goods and IsRefreshed stay as they were, and only
                        // the response JSON is logged.
                        Debug.Log(response.JSONString);
                    }
                });
        }

        public struct VirtualGood
        {
            public VirtualGood(string productId, string tag, int gold, int diamond, int heroExp)
            {
                ProductId = productId;
                Tag = tag;
                Gold = gold;
                Diamond = diamond;
                HeroExp = heroExp;

            }

            public string ProductId { get; private set; }

            public string Tag { get; private set; }

            public int Gold { get; private set; }

            public int Diamond { get; private set; }

            public int HeroExp { get; private set; }
        }
    }
}
