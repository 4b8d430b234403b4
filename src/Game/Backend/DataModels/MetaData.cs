/*
 * Loads game-wide configuration from two GameSparks sources. A property set supplies the UI
 * orientation flag, and the GENERAL_METADATA property holds prices, refresh intervals, the game
 * version, and lookup tables for forge boosters, card upgrades, hero levels and store costs.
 * Refresh sends both requests independently, and onRefresh fires only once the metadata property
 * has been parsed, so IsHorizontalUI may still be unset at that moment. Other models index into
 * these tables; BlacksmithData uses a forge's BoosterType to pick its ForgeBooster.
 */
using UnityEngine;
using System;
using GameSparks.Api.Requests;
using GameSparks.Core;
using GameSparks.Api.Responses;
using System.Linq;

namespace Game.Backend.DataModels
{
    public class MetaData
    {
        public MetaData()
        {
        }

        /// <summary>
        /// Indexed by a forge's booster type. Each entry holds the job duration and its gold and
        /// diamond price.
        /// </summary>
        public ForgeBooster[] ForgeBoostersMetadata { get; private set; }
        
        /// <summary>
        /// One Currency entry per hero level, in the order the server lists them.
        /// </summary>
        public Currency[] HeroLevels { get; private set; }

        public CardUpgrade[] CardUpgrades { get; private set; }

        public GameNews GameNewsMetadata { get; private set; }

        public TimeSpan CaravanRefreshInterval { get; private set; }

        public TimeSpan BattleRewardsRefreshInterval { get; private set; }

        public TimeSpan StoreCardsRefreshInterval { get; private set; }

        public TimeSpan EventRefreshInterval { get; private set; }

        /// <summary>
        /// One divisor per card rarity, in server order.
        /// </summary>
        public int[] CardAmountDivider { get; private set; }

        /// <summary>
        /// Gold and diamond costs for store cards, each listed per rarity in matching arrays.
        /// </summary>
        public int[] CardsStoreGoldCosts { get; private set; }

        public int[] CardsStoreDiamondCosts { get; private set; }

        public float CaravanRushPricePerHour { get; private set; }

        public float ForgeRushPricePerHour { get; private set; }

        public int HalloweenRushPrice { get; private set; }

        public int GameVersion { get; private set; }

        public bool IsHorizontalUI { get; private set; }

        /// <summary>
        /// Each entry keeps min in x and max in y, stored as floats. The array stays null until a
        /// payload includes rankRange.
        /// </summary>
        public Vector2[] RankRange { get; private set; }

        public void Refresh(Action onRefresh = null)
        {
            // This request and the metadata request below complete independently and in either
            // order. A failure here leaves IsHorizontalUI at its previous value.
            new GetPropertySetRequest().SetPropertySetShortCode("HP_MP_UI").Send((response) =>
            {
                if (!response.HasErrors)
                    IsHorizontalUI = response.PropertySet.GetGSData("UI").GetBoolean("isHorizontal").Value;
            });

            new GetPropertyRequest().SetPropertyShortCode("GENERAL_METADATA").Send((response) =>
            {
                if (!response.HasErrors)
                {
                    // Rush prices are per hour and kept as floats. halloweenRushPrice is read
                    // through a nullable int, and its Value throws if the key is missing.
                    CaravanRushPricePerHour = Convert.ToSingle(response.Property.BaseData["caravanRushHourPrice"]);
                    ForgeRushPricePerHour = Convert.ToSingle(response.Property.BaseData["forgeRushHourPrice"]);
                    HalloweenRushPrice = response.Property.GetInt("halloweenRushPrice").Value;
                    // The intervals use different units. Caravan, store card and event intervals
                    // are in seconds, and battle rewards are in days, so 3600 gives one hour for
                    // the caravan and 1 gives one day for battle rewards.
                    CaravanRefreshInterval = TimeSpan.FromSeconds(Convert.ToDouble(response.Property.BaseData["caravanRefreshInterval"]));
                    BattleRewardsRefreshInterval = TimeSpan.FromDays(Convert.ToDouble(response.Property.BaseData["battleRewardsRefreshInterval"]));
                    StoreCardsRefreshInterval = TimeSpan.FromSeconds(Convert.ToDouble(response.Property.BaseData["storeCardsRefreshInterval"]));
                    EventRefreshInterval = TimeSpan.FromSeconds(Convert.ToDouble(response.Property.BaseData["eventRefreshInterval"]));
                    GameVersion = Convert.ToInt32(response.Property.BaseData["gameVersion"]);
                    // Each booster's interval is in whole seconds, and its price object must
                    // contain gold and diamond.
                    ForgeBoostersMetadata = response.Property.GetGSDataList("forgeBoosters").Select(x => 
                        new ForgeBooster(
                            Convert.ToInt32(x.BaseData["interval"]), 
                            Convert.ToInt32(x.GetGSData("price").BaseData["gold"]),
                            Convert.ToInt32(x.GetGSData("price").BaseData["diamond"]))
                        ).ToArray();
                    CardUpgrades = response.Property.GetGSDataList("cardLevels").Select(x => new CardUpgrade 
                        (
                            Convert.ToInt32(x.BaseData["gold"]),
                            Convert.ToInt32(x.BaseData["diamond"]),
                            Convert.ToInt32(x.BaseData["cardAmount"])
                       )).ToArray();
                    // In hero levels only playerExp is optional, and it defaults to 0.
                    HeroLevels = response.Property.GetGSDataList("heroLevels").Select(x => new Currency 
                        (
                            Convert.ToInt32(x.BaseData["gold"]),
                            Convert.ToInt32(x.BaseData["diamond"]),
                            Convert.ToInt32(x.BaseData["heroExp"]),
                            Convert.ToInt32(x.BaseData.ContainsKey("playerExp") ? x.BaseData["playerExp"] : 0)
                        )).ToArray();
                    CardAmountDivider = response.Property.GetIntList("cardAmountDividerByRarity").ToArray();
                    CardsStoreGoldCosts = response.Property.GetGSData("cardsStoreCostsByRarity").GetIntList("goldCosts").ToArray();
                    CardsStoreDiamondCosts = response.Property.GetGSData("cardsStoreCostsByRarity").GetIntList("diamondCosts").ToArray();

                    // news and rankRange are optional; when either is absent, GameNewsMetadata or
                    // RankRange keeps its previous value.
                    if (response.Property.ContainsKey("news"))
                    {
                        GameNewsMetadata = new GameNews
                        (
                        Convert.ToString(response.Property.GetGSData("news").BaseData["version"]),
                        response.Property.GetGSData("news").GetStringList("descriptions").ToArray()
                        );
                    }
                    if (response.Property.ContainsKey("rankRange"))
                    {
                        RankRange = response.Property.GetGSDataList("rankRange").Select(x =>
                         new Vector2(x.GetInt("min").Value, x.GetInt("max").Value)
                       ).ToArray();
                    }
                        // Runs only after every field of the metadata property has been parsed, so
                        // an exception in any conversion above skips it.
                        if (onRefresh != null)
                        onRefresh();
                }
            });
        }

        public struct CardUpgrade
        {
            public CardUpgrade(int gold, int diamond, int cardAmount)
            {
                Gold = gold;
                Diamond = diamond;
                AmountNeeded = cardAmount;
            }

            public int Gold { get; private set; }
            public int Diamond { get; private set; }
            public int AmountNeeded { get; private set; }
        }

        /// <summary>
        /// Bundle of the four resource amounts, used here for hero level costs and booster prices,
        /// and in GeneralData for reward bundles.
        /// </summary>
        public struct Currency
        {
            public Currency(int gold, int diamond, int heroExp, int playerExp)
            {
                Gold = gold;
                Diamond = diamond;
                HeroExp = heroExp;
                PlayerExp = playerExp;
            }

            public int Gold { get; private set; }
            public int Diamond { get; private set; }
            public int HeroExp { get; private set; }
            public int PlayerExp { get; private set; }
        }

        /// <summary>
        /// Converts the interval from seconds to a TimeSpan and wraps the price in a Currency with
        /// zero hero and player experience. For example, (600, 50, 2) gives ten minutes costing 50
        /// gold and 2 diamonds.
        /// </summary>
        public struct ForgeBooster
        {
           public ForgeBooster(int intervalInSeconds, int gold, int diamond) {
                Interval = TimeSpan.FromSeconds(intervalInSeconds);
                Price = new Currency(gold, diamond, 0, 0);
            }

            public TimeSpan Interval { get; private set; }

            public Currency Price { get; private set; }
        }

        public struct GameNews
        {
            public GameNews(string version, string[] descriptions)
            {
                Version = version;
                Descriptions = descriptions;
            }

            public string Version { get; private set; }

            public string[] Descriptions { get; private set; }
        }
    }
}
