// Stand-in for the game's GameSparks server: answers requests in-process from per-player JSON files (persistentDataPath/gamesparks) and Data/*.json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using GameSparks.Api.Messages;
using UnityEngine;

namespace GameSparks.Core
{
    using Obj = Dictionary<string, object>;

    public static class LocalBackend
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        static readonly string[] Rarities = { "Common", "Rare", "UltraRare", "Legendary" };
        static readonly string[] Factions = { "YELLOW", "RED", "GREEN", "PURPLE", "BLUE", "NEUTRAL" };
        // The caravan's chest: a blocked entry among the hero stats, so that it is drawn like a hero.
        const int ChestId = 999;
        static readonly Dictionary<string, object> dataFiles = new Dictionary<string, object>();
        static readonly List<Obj> messages = new List<Obj>();
        static readonly System.Random random = new System.Random();
        static bool online = true;
        static DateTime bootDate;

        // Test hook: false takes the backend offline (GS unavailable, requests answer an error); true brings it back.
        public static bool Online
        {
            get { return online; }
            set
            {
                if (online == value)
                {
                    return;
                }
                online = value;
                if (value)
                {
                    GS.Connect();
                }
                else
                {
                    GS.Disconnect();
                }
            }
        }

        // Test hook: when set, GENERAL_METADATA reports this gameVersion (above 69 makes the client outdated).
        public static int? GameVersionOverride { get; set; }

        // The user of the current session (set by device authentication), null before it.
        public static string CurrentUserId { get; private set; }

        // The file that holds a player's state.
        public static string AccountFile(string userId)
        {
            return Path.Combine(StateDir, userId + ".json");
        }

        [ModuleInitializer]
        internal static void Init()
        {
            Host.Resetting += Reset;
        }

        // AchievementEarnedMessage.Listener is left alone: the game's static data subscribes to it once per process.
        static void Reset()
        {
            online = true;
            GameVersionOverride = null;
            CurrentUserId = null;
            bootDate = DateTime.UtcNow;
            dataFiles.Clear();
            messages.Clear();
            GS.Clear();
            GameSparksSettings.ApiKey = GameSparksSettings.DefaultApiKey;
        }

        class BackendError : Exception
        {
            public readonly string Key;

            public BackendError(string key, string code) : base(code)
            {
                Key = key;
            }
        }

        internal static Obj Error(string key, string code)
        {
            return new Obj { ["error"] = new Obj { [key] = code }, ["scriptData"] = new Obj() };
        }

        static Obj Response(string cls, Obj scriptData)
        {
            return new Obj { ["@class"] = cls, ["scriptData"] = scriptData ?? new Obj() };
        }

        internal static Obj Handle(IDictionary<string, object> request)
        {
            Obj response;
            try
            {
                response = Dispatch(request);
            }
            catch (BackendError e)
            {
                response = Error(e.Key, e.Message);
            }
            catch (Exception e)
            {
                Debug.LogWarning("LocalBackend: " + e);
                response = Error("scriptError", e.Message);
            }
            return (Obj)GSJson.Copy(response);
        }

        // Messages raised by the last request (achievements), delivered after its response.
        internal static void SendMessages()
        {
            var pending = messages.ToArray();
            messages.Clear();
            foreach (var m in pending)
            {
                if (AchievementEarnedMessage.Listener != null)
                {
                    AchievementEarnedMessage.Listener(new AchievementEarnedMessage(new GSData(m)));
                }
            }
        }

        static Obj Dispatch(IDictionary<string, object> r)
        {
            var cls = Str(r, "@class");
            if (cls == ".DeviceAuthenticationRequest")
            {
                return DeviceAuthentication(Str(r, "deviceId"));
            }
            if (cls == ".FacebookConnectRequest")
            {
                return Error("accessToken", "NOTRECOGNISED");
            }
            if (CurrentUserId == null)
            {
                return Error("authentication", "NOTAUTHORIZED");
            }
            switch (cls)
            {
                case ".LogEventRequest":
                    return LogEvent(r);
                case ".ChangeUserDetailsRequest":
                    var a = ReadFile(AccountFile(CurrentUserId));
                    a["displayName"] = Str(r, "displayName");
                    // The nickname is the tutorial's last step: the game's server ends the first play with it.
                    Sec(a, "general")["firstPlay"] = false;
                    WriteFile(AccountFile(CurrentUserId), a);
                    return Response(".ChangeUserDetailsResponse", null);
                case ".GetPropertyRequest":
                    var code = Str(r, "propertyShortCode");
                    Obj property = null;
                    if (code == "GENERAL_METADATA")
                    {
                        property = Meta();
                    }
                    else if (code == "LOCALIZATION")
                    {
                        property = O(Data("localization.json"));
                    }
                    if (property == null)
                    {
                        return Error("propertyShortCode", "INVALID");
                    }
                    var response = Response(".GetPropertyResponse", null);
                    response["property"] = property;
                    return response;
                case ".GetPropertySetRequest":
                    if (Str(r, "propertySetShortCode") != "HP_MP_UI")
                    {
                        return Error("propertySetShortCode", "INVALID");
                    }
                    var setResponse = Response(".GetPropertySetResponse", null);
                    setResponse["propertySet"] = O(Data("metadata.json"))["HP_MP_UI"];
                    return setResponse;
                case ".ListAchievementsRequest":
                    var earned = L(ReadFile(AccountFile(CurrentUserId)).GetValueOrDefault("earned") ?? new List<object>());
                    var list = L(O(Data("catalog.json"))["achievements"]);
                    foreach (Obj x in list)
                    {
                        x["earned"] = earned.Contains(x["shortCode"]);
                    }
                    var achievements = Response(".ListAchievementsResponse", new Obj { ["achievements"] = list });
                    achievements["achievements"] = list;
                    return achievements;
                case ".ListVirtualGoodsRequest":
                    var goods = Response(".ListVirtualGoodsResponse", null);
                    goods["virtualGoods"] = O(Data("catalog.json"))["virtualGoods"];
                    return goods;
                case ".GooglePlayBuyGoodsRequest":
                    return Error("verificationError", "NOT_VERIFIED");
                default:
                    return Error("@class", "UNSUPPORTED");
            }
        }

        static Obj DeviceAuthentication(string deviceId)
        {
            if (string.IsNullOrEmpty(deviceId))
            {
                return Error("deviceId", "REQUIRED");
            }
            var devices = ReadFile(DevicesFile) ?? new Obj();
            object userId;
            Obj a = devices.TryGetValue(deviceId, out userId) ? ReadFile(AccountFile((string)userId)) : null;
            bool isNew = a == null;
            if (isNew)
            {
                var id = Guid.NewGuid().ToString("N").Substring(0, 24);
                a = new Obj { ["userId"] = id, ["displayName"] = null, ["deviceId"] = deviceId, ["hasPlayerData"] = false };
                WriteFile(AccountFile(id), a);
                devices[deviceId] = id;
                WriteFile(DevicesFile, devices);
            }
            CurrentUserId = (string)a["userId"];
            GS.Authenticated = true;
            var response = Response(".AuthenticationResponse", new Obj { ["hasPlayerData"] = a["hasPlayerData"] });
            response["authToken"] = Guid.NewGuid().ToString();
            response["userId"] = a["userId"];
            response["displayName"] = a["displayName"];
            response["newPlayer"] = isNew;
            return response;
        }

        static Obj LogEvent(IDictionary<string, object> r)
        {
            var key = Str(r, "eventKey");
            var a = ReadFile(AccountFile(CurrentUserId));
            Obj sd;
            switch (key)
            {
                case "NEW_PLAYER_CREATE": sd = NewPlayer(a, Str(r, "deviceId")); break;
                case "REQUEST_PLAYER_DATA": sd = PlayerData(a, Str(r, "adress")); break;
                case "REQUEST_HERO_STATS": sd = new Obj { ["heroStats"] = Stats("heroes", Int(r, "heroID")) }; break;
                case "REQUEST_CARD_STATS": sd = new Obj { ["cardModel"] = Stats("cards", Int(r, "cardID")) }; break;
                case "SEARCH_PLAYER": sd = SearchPlayer(Str(r, "userId")); break;
                case "CHANGE_TEAM": sd = ChangeTeam(a, L(r["selected"]), Str(r, "faction")); break;
                case "ADD_HERO": AddHero(a, Int(r, "heroId")); sd = Pick(a, "heroes", "caravan"); break;
                case "IMPROVE_HERO": sd = ImproveHero(a, Int(r, "heroId")); break;
                case "IMPROVE_CARDS": sd = ImproveCards(a, Int(r, "cardId")); break;
                case "PURCHASE_CARDS": sd = PurchaseCards(a, Int(r, "slotIndex"), Int(r, "quantity")); break;
                case "PURCHASE_FORGE_BOOSTER": sd = PurchaseForgeBooster(a, Int(r, "forgeIndex"), Int(r, "boosterType"), Str(r, "video") == "true"); break;
                case "COLLECT_FORGE_BOOSTER": sd = CollectForgeBooster(a, Int(r, "forgeIndex")); break;
                case "RUSH_FORGE": sd = RushForge(a, Int(r, "forgeIndex")); break;
                case "UNLOCK_FORGE": sd = UnlockForge(a, Int(r, "forgeIndex")); break;
                case "PURCHASE_CARAVAN_SLOT": sd = PurchaseCaravanSlot(a, Int(r, "slotIndex")); break;
                case "RUSH_CARAVAN": sd = RushCaravan(a, Str(r, "video") == "true"); break;
                case "SET_DECK_NAME": Deck(a, Int(r, "deckIndex"))["name"] = Str(r, "name"); sd = Pick(a, "deck"); break;
                case "UPDATE_DECK_INDEXES": Deck(a, Int(r, "deckIndex"))["cardData"] = L(r["newCards"]); sd = Pick(a, "deck"); break;
                case "UPDATE_SELECTED_DECK": Deck(a, Int(r, "deckIndex")); Sec(a, "deck")["selectedDeck"] = Int(r, "deckIndex"); sd = Pick(a, "deck"); break;
                case "SEND_BATTLE_RESULT": sd = BattleResult(a, Str(r, "result") == "victory", L(r["usedCards"])); break;
                case "COLLECT_BATTLE_REWARD": sd = CollectBattleReward(a); break;
                case "COLLECT_QUEST": sd = CollectQuest(a, Str(r, "questCode"), Str(r, "isDaily") == "true"); break;
                case "SEND_EVENT_RESULT": sd = EventResult(a, Int(r, "score"), Str(r, "isDuplicating") == "true"); break;
                case "COLLECT_EVENT_REWARD": sd = CollectEventReward(a); break;
                case "RUSH_EVENT": sd = RushEvent(a); break;
                case "PURCHASE_STARTERPACK": AddHero(a, Int(r, "heroId")); AddCards(a, Int(r, "cardId"), 1); sd = Pick(a, "heroes", "caravan", "deck"); break;
                case "STORE_PURCHASE": sd = new Obj(); break;
                case "GIVE_CURRENCY": Give(a, Opt(r, "gold"), Opt(r, "diamond"), Opt(r, "heroExp"), 0); sd = O(a["balance"]); break;
                case "DEBIT_CURRENCY": Pay(a, Opt(r, "gold"), Opt(r, "diamond")); sd = O(a["balance"]); break;
                default: throw new BackendError("eventKey", "UNKNOWN");
            }
            WriteFile(AccountFile(CurrentUserId), a);
            ForgeTimesOnRealClock(a);
            return Response(".LogEventResponse", sd);
        }

        // ---- events ----

        static Obj NewPlayer(Obj a, string deviceId)
        {
            var p = O(Data("player.json"));
            foreach (var key in new[] { "balance", "data", "ranking" })
            {
                a[key] = p[key];
            }
            a["earned"] = new List<object>();
            a["hasPlayerData"] = true;
            Sec(a, "caravan")["refreshedTime"] = Now();
            Sec(a, "store")["cardsLastRefresh"] = Now();
            Sec(a, "general")["rewardsLastRefresh"] = Now();
            Sec(a, "general")["missionsDay"] = Today();
            if (!string.IsNullOrEmpty(deviceId))
            {
                var devices = ReadFile(DevicesFile) ?? new Obj();
                devices[deviceId] = CurrentUserId;
                WriteFile(DevicesFile, devices);
                a["deviceId"] = deviceId;
            }
            return new Obj { ["balance"] = a["balance"], ["data"] = a["data"] };
        }

        static Obj PlayerData(Obj a, string adress)
        {
            if (!(bool)a["hasPlayerData"])
            {
                throw new BackendError("player", "NO_PLAYER_DATA");
            }
            Rollover(a);
            var data = O(a["data"]);
            if (adress == "all")
            {
                return new Obj { ["data"] = data, ["ranking"] = a["ranking"], ["balance"] = a["balance"] };
            }
            if (adress == "balance")
            {
                return new Obj { ["data"] = a["balance"] };
            }
            if (!data.ContainsKey(adress ?? ""))
            {
                throw new BackendError("adress", "INVALID");
            }
            return new Obj { ["data"] = data[adress] };
        }

        // Expired caravan, store, battle-reward periods and the daily missions start again.
        static void Rollover(Obj a)
        {
            var m = Meta();
            var now = DateTime.UtcNow;
            var caravan = Sec(a, "caravan");
            if (Time(caravan["refreshedTime"]).AddSeconds(D(m["caravanRefreshInterval"])) <= now)
            {
                NewCaravan(a);
                caravan["canUseVideo"] = true;
            }
            var store = Sec(a, "store");
            if (Time(store["cardsLastRefresh"]).AddSeconds(D(m["storeCardsRefreshInterval"])) <= now)
            {
                var cards = Draw(StatIds("cards"), 3);
                store["slots"] = Enumerable.Range(0, 3).Select(i => (object)new Obj { ["cardID"] = cards[i], ["isActive"] = true, ["isGold"] = i < 2 }).ToList();
                store["cardsLastRefresh"] = Now();
            }
            var general = Sec(a, "general");
            if (Time(general["rewardsLastRefresh"]).AddDays(D(m["battleRewardsRefreshInterval"])) <= now)
            {
                general["rewardsWin"] = 0;
                general["rewardsLastRefresh"] = Now();
            }
            if (!Equals(general.GetValueOrDefault("missionsDay"), Today()))
            {
                general["missions"] = O(O(O(Data("player.json"))["data"])["general"])["missions"];
                general["missionsDay"] = Today();
            }
        }

        static void NewCaravan(Obj a)
        {
            var owned = HeroIds(a);
            var pool = StatIds("heroes").Where(id => !owned.Contains(id)).ToList();
            if (pool.Count == 0)
            {
                pool = StatIds("heroes");
            }
            var caravan = Sec(a, "caravan");
            caravan["slots"] = Draw(pool, 3).Select(id => (object)new Obj { ["heroID"] = id, ["isActive"] = true }).ToList();
            caravan["refreshedTime"] = Now();
        }

        // count ids drawn at random, all different while the pool lasts.
        static List<int> Draw(List<int> pool, int count)
        {
            var picked = new List<int>();
            while (picked.Count < count)
            {
                picked.AddRange(pool.OrderBy(x => random.Next()).Take(count - picked.Count));
            }
            return picked;
        }

        static Obj SearchPlayer(string userId)
        {
            var found = !string.IsNullOrEmpty(userId) && userId.All(char.IsLetterOrDigit) ? ReadFile(AccountFile(userId)) : null;
            return new Obj { ["deviceId"] = found == null ? "" : found["deviceId"] };
        }

        static Obj ChangeTeam(Obj a, List<object> selected, string faction)
        {
            var heroes = Sec(a, "heroes");
            heroes["selectedIndexes"] = selected;
            heroes["chosenFaction"] = faction;
            return new Obj { ["data"] = heroes };
        }

        static Obj ImproveHero(Obj a, int heroId)
        {
            var entry = LevelEntry(Sec(a, "heroes"), "heroID", heroId);
            int level = I(entry["level"]);
            if (level >= 29)
            {
                throw new BackendError("level", "MAX");
            }
            var cost = O(L(Meta()["heroLevels"])[level]);
            bool diamond = level == 8 || level == 18 || level == 28;
            Pay(a, diamond ? 0 : I(cost["gold"]), diamond ? I(cost["diamond"]) : 0, I(cost["heroExp"]));
            entry["level"] = level + 1;
            Give(a, 0, 0, 0, cost.ContainsKey("playerExp") ? I(cost["playerExp"]) : 2);
            return Pick(a, "heroes", "balance");
        }

        static Obj ImproveCards(Obj a, int cardId)
        {
            var deck = Sec(a, "deck");
            var card = CardEntry(a, cardId);
            var entry = LevelEntry(deck, "cardID", cardId);
            int level = I(entry["level"]);
            if (card == null || level >= 29)
            {
                throw new BackendError("cardId", "INVALID");
            }
            var cost = O(L(Meta()["cardLevels"])[level]);
            int divider = I(L(Meta()["cardAmountDividerByRarity"])[Rarity("cards", cardId)]);
            int copies = Math.Max(1, I(cost["cardAmount"]) / Math.Max(1, divider));
            if (I(card["amount"]) < copies)
            {
                throw new BackendError("cardId", "NOT_ENOUGH_CARDS");
            }
            bool diamond = level == 8 || level == 18 || level == 28;
            Pay(a, diamond ? 0 : I(cost["gold"]), diamond ? I(cost["diamond"]) : 0);
            card["amount"] = I(card["amount"]) - copies;
            entry["level"] = level + 1;
            Give(a, 0, 0, 0, 1);
            return Pick(a, "deck", "balance");
        }

        static Obj PurchaseCards(Obj a, int slotIndex, int quantity)
        {
            var slot = O(L(Sec(a, "store")["slots"])[slotIndex]);
            if (!(bool)slot["isActive"])
            {
                throw new BackendError("slotIndex", "SOLD");
            }
            int cardId = I(slot["cardID"]);
            bool gold = (bool)slot["isGold"];
            var costs = O(Meta()["cardsStoreCostsByRarity"]);
            int price = I(L(costs[gold ? "goldCosts" : "diamondCosts"])[Rarity("cards", cardId)]);
            Pay(a, gold ? price : 0, gold ? 0 : price);
            AddCards(a, cardId, Math.Max(1, quantity));
            slot["isActive"] = false;
            return Pick(a, "store", "deck", "balance");
        }

        static Obj PurchaseForgeBooster(Obj a, int forgeIndex, int boosterType, bool video)
        {
            var forge = Forge(a, forgeIndex);
            if (!(bool)forge["isUnlocked"] || (boosterType == 1 && !video))
            {
                throw new BackendError("forgeIndex", "NOT_AVAILABLE");
            }
            var price = O(O(L(Meta()["forgeBoosters"])[boosterType])["price"]);
            Pay(a, I(price["gold"]), I(price["diamond"]));
            forge["boosterType"] = boosterType;
            forge["boosterPurchaseTime"] = Stamp(GameNow);
            forge["canCollect"] = false;
            return Pick(a, "blacksmith", "balance");
        }

        static Obj CollectForgeBooster(Obj a, int forgeIndex)
        {
            var forge = Forge(a, forgeIndex);
            int type = I(forge["boosterType"]);
            if (type < 0 || !((bool)forge["canCollect"] || GameNow >= ForgeEnd(forge)))
            {
                throw new BackendError("forgeIndex", "NOT_READY");
            }
            var ids = StatIds("cards");
            var rolled = Enumerable.Range(0, type == 0 ? 3 : 5).Select(i => ids[random.Next(ids.Count)]).ToList();
            // Boosters 1 and 2 guarantee a rare card, booster 3 an ultra rare one.
            int minRarity = type == 3 ? 2 : type > 0 ? 1 : 0;
            var good = ids.Where(id => Rarity("cards", id) >= minRarity).ToList();
            if (minRarity > 0 && !rolled.Any(id => Rarity("cards", id) >= minRarity))
            {
                rolled[0] = good[random.Next(good.Count)];
            }
            foreach (var id in rolled)
            {
                AddCards(a, id, 1);
            }
            forge["boosterType"] = -1;
            forge["canCollect"] = false;
            var blacksmith = Sec(a, "blacksmith");
            blacksmith["forgeCount"] = I(blacksmith.GetValueOrDefault("forgeCount") ?? 0) + 1;
            var sd = Pick(a, "balance", "blacksmith", "deck");
            sd["cards"] = rolled.Select(id => (object)new Obj { ["cardID"] = id }).ToList();
            return sd;
        }

        static Obj RushForge(Obj a, int forgeIndex)
        {
            var forge = Forge(a, forgeIndex);
            if (I(forge["boosterType"]) < 0)
            {
                throw new BackendError("forgeIndex", "IDLE");
            }
            var left = ForgeEnd(forge) - GameNow;
            Pay(a, 0, Math.Max(1, (int)Math.Floor(left.TotalHours * D(Meta()["forgeRushHourPrice"]))));
            forge["canCollect"] = true;
            return Pick(a, "balance", "blacksmith");
        }

        // Forge 1 costs 1000 gold and forge 2 500 diamonds, as the client shows; forges 3 and 4 come free with the rank.
        static Obj UnlockForge(Obj a, int forgeIndex)
        {
            var forge = Forge(a, forgeIndex);
            Pay(a, forgeIndex == 1 ? 1000 : 0, forgeIndex == 2 ? 500 : 0);
            forge["isUnlocked"] = true;
            forge["boosterType"] = -1;
            forge["canCollect"] = false;
            return Pick(a, "blacksmith", "balance");
        }

        static Obj PurchaseCaravanSlot(Obj a, int slotIndex)
        {
            var slot = O(L(Sec(a, "caravan")["slots"])[slotIndex]);
            if (!(bool)slot["isActive"])
            {
                throw new BackendError("slotIndex", "SOLD");
            }
            int heroId = I(slot["heroID"]);
            slot["isActive"] = false;
            // A chest holds gold; a hero is paid for and joins the player.
            if (heroId == ChestId)
            {
                Give(a, I(Meta()["caravanChestGold"]), 0, 0, 0);
                var chest = Pick(a, "caravan", "balance");
                chest["result"] = "chest";
                return chest;
            }
            Pay(a, I(Stats("heroes", heroId)["price"]), 0);
            AddHero(a, heroId);
            var sd = Pick(a, "caravan", "heroes", "balance");
            sd["result"] = "hero";
            return sd;
        }

        static Obj RushCaravan(Obj a, bool video)
        {
            var caravan = Sec(a, "caravan");
            if (video)
            {
                caravan["canUseVideo"] = false;
                caravan["videoWatchedAt"] = Now();
            }
            else
            {
                var left = Time(caravan["refreshedTime"]).AddSeconds(D(Meta()["caravanRefreshInterval"])) - DateTime.UtcNow;
                Pay(a, 0, Math.Max(1, (int)Math.Floor(left.TotalHours * D(Meta()["caravanRushHourPrice"]))));
            }
            NewCaravan(a);
            return Pick(a, "caravan", "balance");
        }

        static Obj BattleResult(Obj a, bool victory, List<object> usedCards)
        {
            var ranking = O(a["ranking"]);
            ranking["playerBattles"] = I(ranking["playerBattles"]) + 1;
            ranking["lastWin"] = victory;
            if (victory)
            {
                ranking["matchesWon"] = I(ranking["matchesWon"]) + 1;
                ranking["stars"] = I(ranking["stars"]) + 1;
            }
            else
            {
                ranking["matchesLost"] = I(ranking["matchesLost"]) + 1;
            }
            if (!a.ContainsKey("cardUses"))
            {
                a["cardUses"] = new Obj();
            }
            var uses = O(a["cardUses"]);
            foreach (var id in usedCards.Select(I))
            {
                uses[id.ToString(Inv)] = I(uses.GetValueOrDefault(id.ToString(Inv)) ?? 0) + 1;
            }
            if (uses.Count > 0)
            {
                ranking["favoriteCardId"] = int.Parse(uses.OrderByDescending(x => D(x.Value)).First().Key, Inv);
            }
            var heroes = Sec(a, "heroes");
            var allHeroes = L(heroes["allHeroes"]);
            var team = L(heroes["selectedIndexes"]).Select(i => I(O(allHeroes[I(i)])["heroID"])).ToList();
            int faction = Array.IndexOf(Factions, heroes["chosenFaction"] as string);
            foreach (Obj m in L(Sec(a, "general")["missions"]))
            {
                var type = (string)m["type"];
                int parameter = I(m.GetValueOrDefault("parameter") ?? 0);
                bool counts = type.StartsWith("battle") && (!type.EndsWith("faction") || faction == parameter)
                    || type.StartsWith("useHero") && team.Contains(parameter);
                if (counts && !(bool)(m.GetValueOrDefault("hasEarned") ?? false))
                {
                    m["progress"] = Math.Min(1.0, D(m["progress"]) + 1.0 / (type.Contains("5") ? 5 : 3));
                }
            }
            return Pick(a, "general", "ranking");
        }

        static Obj CollectBattleReward(Obj a)
        {
            var general = Sec(a, "general");
            var rewards = L(general["rewards"]);
            int won = I(general["rewardsWin"]);
            if (won >= rewards.Count)
            {
                throw new BackendError("rewards", "NONE_LEFT");
            }
            var reward = O(rewards[won]);
            Give(a, Opt(reward, "gold"), Opt(reward, "diamond"), Opt(reward, "heroExp"), Opt(reward, "playerExp"));
            general["rewardsWin"] = won + 1;
            foreach (Obj mission in L(general["missions"]).Where(x => (string)O(x)["type"] == "completeRewards"))
            {
                mission["progress"] = (double)(won + 1) / rewards.Count;
            }
            return Pick(a, "general", "balance");
        }

        static Obj CollectQuest(Obj a, string questCode, bool isDaily)
        {
            if (isDaily)
            {
                var mission = L(Sec(a, "general")["missions"]).Select(O)
                    .FirstOrDefault(m => (string)m["type"] == questCode && !(bool)(m.GetValueOrDefault("hasEarned") ?? false));
                if (mission == null)
                {
                    throw new BackendError("questCode", "INVALID");
                }
                Give(a, Bonus(a, Opt(mission, "gold")), Bonus(a, Opt(mission, "diamond")), Bonus(a, Opt(mission, "heroExp")), 0);
                mission["hasEarned"] = true;
                return new Obj();
            }
            var achievement = L(O(Data("catalog.json"))["achievements"]).Select(O).FirstOrDefault(x => (string)x["shortCode"] == questCode);
            if (!a.ContainsKey("earned"))
            {
                a["earned"] = new List<object>();
            }
            var earned = L(a["earned"]);
            if (achievement == null || earned.Contains(questCode))
            {
                throw new BackendError("questCode", "INVALID");
            }
            var award = O(achievement["currencyAwards"]);
            Give(a, Bonus(a, Opt(award, "gold")), Bonus(a, Opt(award, "diamond")), Bonus(a, Opt(award, "heroExp")), 0);
            earned.Add(questCode);
            messages.Add(new Obj { ["@class"] = ".AchievementEarnedMessage", ["achievementShortCode"] = questCode, ["achievementName"] = achievement["name"] });
            return new Obj();
        }

        static Obj EventResult(Obj a, int score, bool isDuplicating)
        {
            var e = Sec(a, "specialEvent");
            e["score"] = I(e["score"]) + score;
            e["highestScore"] = Math.Max(I(e["highestScore"]), score);
            if (!isDuplicating)
            {
                e["playedCount"] = I(e["playedCount"]) + 1;
                e["lastPlayed"] = Now();
            }
            return Pick(a, "specialEvent");
        }

        static Obj CollectEventReward(Obj a)
        {
            var e = Sec(a, "specialEvent");
            var reward = O(e["reward"]);
            if (reward.ContainsKey("isLastReward"))
            {
                throw new BackendError("reward", "NONE_LEFT");
            }
            Give(a, Opt(reward, "gold"), Opt(reward, "diamond"), 0, 0);
            if (I(reward["heroID"]) > 0)
            {
                AddHero(a, I(reward["heroID"]));
            }
            if (I(reward["cardID"]) > 0)
            {
                AddCards(a, I(reward["cardID"]), 1);
            }
            e["score"] = Math.Max(0, I(e["score"]) - I(reward["scoreRequired"]));
            int next = I(e["rewardProgress"]) + 1;
            e["rewardProgress"] = next;
            var all = L(O(Data("player.json"))["eventRewards"]);
            if (next < all.Count)
            {
                e["reward"] = all[next];
            }
            else
            {
                reward["isLastReward"] = true;
            }
            return Pick(a, "specialEvent", "balance", "deck", "heroes");
        }

        static Obj RushEvent(Obj a)
        {
            Pay(a, 0, I(Meta()["halloweenRushPrice"]));
            Sec(a, "specialEvent")["lastPlayed"] = "2000-01-01T00:00:00.000Z";
            return Pick(a, "specialEvent", "balance");
        }

        // ---- player state helpers ----

        static Obj Sec(Obj a, string name)
        {
            return O(O(a["data"])[name]);
        }

        // The named sections (or "balance"/"ranking") at the top of the script data.
        static Obj Pick(Obj a, params string[] names)
        {
            var sd = new Obj();
            foreach (var name in names)
            {
                sd[name] = name == "balance" || name == "ranking" ? a[name] : Sec(a, name);
            }
            return sd;
        }

        static void Give(Obj a, int gold, int diamond, int heroExp, int playerExp)
        {
            var b = O(a["balance"]);
            b["gold"] = I(b["gold"]) + gold;
            b["diamond"] = I(b["diamond"]) + diamond;
            b["heroExp"] = I(b.GetValueOrDefault("heroExp") ?? 0) + heroExp;
            b["playerExp"] = I(b.GetValueOrDefault("playerExp") ?? 0) + playerExp;
        }

        static void Pay(Obj a, int gold, int diamond, int heroExp = 0)
        {
            var b = O(a["balance"]);
            if (I(b["gold"]) < gold || I(b["diamond"]) < diamond || I(b.GetValueOrDefault("heroExp") ?? 0) < heroExp)
            {
                throw new BackendError("balance", "INSUFFICIENT_FUNDS");
            }
            Give(a, -gold, -diamond, -heroExp, 0);
        }

        // The client's player bonus: +5 % for every 5 player experience.
        static int Bonus(Obj a, int value)
        {
            int bonus = I(O(a["balance"]).GetValueOrDefault("playerExp") ?? 0) / 5 * 5;
            return value + (int)Math.Floor(value * bonus / 100.0);
        }

        static List<int> HeroIds(Obj a)
        {
            return L(Sec(a, "heroes")["allHeroes"]).Select(h => I(O(h)["heroID"])).ToList();
        }

        static void AddHero(Obj a, int heroId)
        {
            if (HeroIds(a).Contains(heroId))
            {
                return;
            }
            var heroes = Sec(a, "heroes");
            L(heroes["allHeroes"]).Add(new Obj { ["heroID"] = heroId });
            LevelEntry(heroes, "heroID", heroId);
        }

        static Obj CardEntry(Obj a, int cardId)
        {
            return L(Sec(a, "deck")["allCards"]).Select(O).FirstOrDefault(x => I(x["cardID"]) == cardId);
        }

        static void AddCards(Obj a, int cardId, int count)
        {
            var card = CardEntry(a, cardId);
            if (card == null)
            {
                card = new Obj { ["cardID"] = cardId, ["amount"] = 0 };
                L(Sec(a, "deck")["allCards"]).Add(card);
                LevelEntry(Sec(a, "deck"), "cardID", cardId);
            }
            card["amount"] = I(card["amount"]) + count;
        }

        // The {idKey, level} entry of a section's "levels" list, added at level 0 when missing.
        static Obj LevelEntry(Obj section, string idKey, int id)
        {
            if (!section.ContainsKey("levels"))
            {
                section["levels"] = new List<object>();
            }
            var levels = L(section["levels"]);
            var entry = levels.Select(O).FirstOrDefault(x => I(x[idKey]) == id);
            if (entry == null)
            {
                entry = new Obj { [idKey] = id, ["level"] = 0 };
                levels.Add(entry);
            }
            return entry;
        }

        static Obj Deck(Obj a, int deckIndex)
        {
            return O(L(Sec(a, "deck")["decks"])[deckIndex]);
        }

        static Obj Forge(Obj a, int forgeIndex)
        {
            return O(L(Sec(a, "blacksmith")["forges"])[forgeIndex]);
        }

        // The forges' jobs run on the game clock, as the client's countdown does: their times are kept on the game
        // clock's date (the real date at boot plus the game time since), and sent on the real clock that the client
        // compares them with, as long before its now as they are before the game clock's.
        static DateTime GameNow
        {
            get { return bootDate.AddSeconds(Engine.unscaledTime); }
        }

        static void ForgeTimesOnRealClock(Obj a)
        {
            if (!a.ContainsKey("data"))
            {
                return;
            }
            var shift = DateTime.UtcNow - GameNow;
            foreach (Obj forge in L(Sec(a, "blacksmith")["forges"]))
            {
                forge["boosterPurchaseTime"] = Stamp(Time(forge["boosterPurchaseTime"]) + shift);
            }
        }

        static DateTime ForgeEnd(Obj forge)
        {
            var booster = O(L(Meta()["forgeBoosters"])[I(forge["boosterType"])]);
            return Time(forge["boosterPurchaseTime"]).AddSeconds(D(booster["interval"]));
        }

        // ---- game data ----

        static Obj Meta()
        {
            var meta = O(O(Data("metadata.json"))["GENERAL_METADATA"]);
            if (GameVersionOverride.HasValue)
            {
                meta["gameVersion"] = GameVersionOverride.Value;
            }
            return meta;
        }

        static Obj Stats(string kind, int id)
        {
            object stats;
            if (!O(O(Data("stats.json"))[kind]).TryGetValue(id.ToString(Inv), out stats))
            {
                throw new BackendError("id", "NOT_FOUND");
            }
            return O(stats);
        }

        static List<int> StatIds(string kind)
        {
            return O(O(Data("stats.json"))[kind]).Keys.Select(k => int.Parse(k, Inv)).ToList();
        }

        static int Rarity(string kind, int id)
        {
            return Math.Max(0, Array.IndexOf(Rarities, Stats(kind, id)["rarity"] as string));
        }

        // A fresh copy of a data file's contents.
        static object Data(string file)
        {
            object value;
            if (!dataFiles.TryGetValue(file, out value))
            {
                value = GSJson.Parse(File.ReadAllText(Path.Combine(DataDir(), file)));
                dataFiles[file] = value;
            }
            return GSJson.Copy(value);
        }

        // Data files are copied beside the assembly (GameSparks/Data); otherwise read from the source tree.
        static string DataDir()
        {
            var copied = Path.Combine(AppContext.BaseDirectory, "GameSparks", "Data");
            return Directory.Exists(copied) ? copied : Path.Combine(Path.GetDirectoryName(SourceFile()), "Data");
        }

        static string SourceFile([CallerFilePath] string path = "")
        {
            return path;
        }

        // ---- files and values ----

        static string StateDir { get { return Path.Combine(Application.persistentDataPath, "gamesparks"); } }

        static string DevicesFile { get { return Path.Combine(StateDir, "devices.json"); } }

        static Obj ReadFile(string path)
        {
            return File.Exists(path) ? O(GSJson.Parse(File.ReadAllText(path))) : null;
        }

        static void WriteFile(string path, object value)
        {
            Directory.CreateDirectory(StateDir);
            File.WriteAllText(path, GSJson.Write(value, true));
        }

        static Obj O(object value)
        {
            return (Obj)value;
        }

        static List<object> L(object value)
        {
            return (List<object>)value;
        }

        static double D(object value)
        {
            return Convert.ToDouble(value, Inv);
        }

        static int I(object value)
        {
            return (int)D(value);
        }

        static string Str(IDictionary<string, object> r, string key)
        {
            object value;
            return r.TryGetValue(key, out value) ? value as string : null;
        }

        static int Int(IDictionary<string, object> r, string key)
        {
            object value;
            if (!r.TryGetValue(key, out value) || value == null)
            {
                throw new BackendError(key, "REQUIRED");
            }
            return I(value);
        }

        static int Opt(IDictionary<string, object> r, string key)
        {
            object value;
            return r.TryGetValue(key, out value) && value != null ? I(value) : 0;
        }

        static string Now()
        {
            return Stamp(DateTime.UtcNow);
        }

        static string Stamp(DateTime time)
        {
            return time.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", Inv);
        }

        static string Today()
        {
            return DateTime.UtcNow.ToString("yyyy-MM-dd", Inv);
        }

        static DateTime Time(object value)
        {
            return DateTime.Parse((string)value, Inv, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
        }
    }
}
