// Stand-in for the game's web service: the rules of the player's own island (build, repair, finish) and of viewing
// another player's island.
#region Using Directives

using System;
using System.Linq;

using Assets.Scripts.Web_Service.ServerObjects;
using Newtonsoft.Json.Linq;
#endregion

namespace GameServer
{
    public partial class PlayerStore
    {
        #region Constants

        /// <summary>
        /// The top level of an island item (the client's IslandManager.ITEM_MAX_LEVEL).
        /// </summary>
        public const int ItemMaxLevel = 5;

        /// <summary>
        /// The number of islands in the world (the client's Island.MaxIslandLevel).
        /// </summary>
        public const int MaxIslandLevel = 50;

        /// <summary>
        /// A repair costs this part of the item's price.
        /// </summary>
        public const float RepairPriceFactor = 0.5f;

        /// <summary>
        /// The spins the treasure chest of a finished island holds (the login's finish_island_reward_amount).
        /// </summary>
        public const int FinishIslandRewardSpins = 50;

        #endregion

        #region Public Functions

        /// <summary>
        /// What an item costs at that level on an island of that level: the shop's base price for the item, raised by
        /// its step for each level above the first (the client's IslandManager.GetItemPrice).
        /// </summary>
        public static int GetItemPrice(int islandLevel, IslandItemType type, int itemLevel)
        {
            IslandShopPrices prices = NewShopPrices(islandLevel);
            return (int)Math.Round(prices.BasePrices[(int)type] * (1 + prices.PriceSteps[(int)type] * (itemLevel - 1)));
        }

        /// <summary>
        /// True when every item of the island stands at the top level, undamaged.
        /// </summary>
        public static bool IsIslandComplete(PlayerIsland island)
        {
            foreach (IslandItem item in island)
            {
                if (item.Level < ItemMaxLevel || item.IsDamaged)
                {
                    return false;
                }
            }
            return true;
        }

        #endregion

        #region Private Functions

        partial void AddIslandRules()
        {
            AddRule("v3.2/island/upgrade", (request, path) => BuildItem(request, false));
            AddRule("v3.2/island/repair", (request, path) => BuildItem(request, true));
            AddRule("v3.3/island/finish", FinishIsland);
            AddRule("v3.2/island/view/friend", ViewFriendIsland);
            AddRule("v3.2/island/view/top", ViewTopIsland);
        }

        /// <summary>
        /// "v3.2/island/upgrade" raises an undamaged item one level for its price; "v3.2/island/repair" mends a
        /// damaged item for part of the price of its level. Each level built gives the player that many stars.
        /// </summary>
        private BaseServerResponse BuildItem(JObject request, bool isRepair)
        {
            ErrorCodeType error;
            PlayerRecord record = Authenticate(request, out error);
            var response = new BuildResponse { ErrorCode = error };
            IslandItemType type;
            if (record == null || !Enum.TryParse(GetString(request, "ItemType"), out type))
            {
                response.ErrorCode = record == null ? error : ErrorCodeType.InvalidRequest;
                return response;
            }

            IslandItem item = record.Island[type];
            int itemLevel = isRepair ? item.Level : item.Level + 1;
            int price = GetItemPrice(record.Island.Level, type, itemLevel);
            if (isRepair)
            {
                price = (int)(price * RepairPriceFactor);
            }

            if (isRepair ? !item.IsDamaged : item.IsDamaged || itemLevel > ItemMaxLevel)
            {
                response.ErrorCode = ErrorCodeType.InvalidRequest;
            }
            else if (record.State.Cash < price)
            {
                response.ErrorCode = ErrorCodeType.NotEnoughCash;
            }
            else
            {
                record.State.Cash -= price;
                response.CashSpent = price;
                if (isRepair)
                {
                    item.IsDamaged = false;
                }
                else
                {
                    item.Level = itemLevel;
                    record.Meta.RankPoints += itemLevel;
                    record.Statistics.ItemsBuilt++;
                }
            }
            FillState(response, record);
            return response;
        }

        /// <summary>
        /// "v3.3/island/finish": a complete island is left for the next one, with no items, its wheel and shop
        /// prices, and the treasure chest's spins; the island left behind becomes a completed island. The last
        /// island, or one not complete, can't be left.
        /// </summary>
        private BaseServerResponse FinishIsland(JObject request, string path)
        {
            ErrorCodeType error;
            PlayerRecord record = Authenticate(request, out error);
            var response = new FinishIslandResponse { ErrorCode = error };
            if (record == null)
            {
                return response;
            }

            int level = record.Island.Level;
            if (!IsIslandComplete(record.Island))
            {
                response.ErrorCode = ErrorCodeType.InvalidRequest;
            }
            else if (level >= MaxIslandLevel)
            {
                response.ErrorCode = ErrorCodeType.IslandAtHighestLevel;
            }
            else
            {
                record.Island = NewIsland(level + 1, 0);
                record.State.Spins += FinishIslandRewardSpins;
                response.PreviousCompletedIslandEconomy = CompleteIsland(record, level);
                response.WheelEconomy = NewWheelEconomy(level + 1);
                response.NewIslandShopPrice = NewShopPrices(level + 1);
            }
            FillState(response, record);
            return response;
        }

        /// <summary>
        /// "v3.2/island/view/friend": the island of the player with that Facebook id.
        /// </summary>
        private BaseServerResponse ViewFriendIsland(JObject request, string path)
        {
            string fbid = GetString(request, "FriendScopedId");
            return ViewIsland(request, _otherPlayers.Concat(_byUid.Values).FirstOrDefault(p => p.Meta.FBID.ToString() == fbid));
        }

        /// <summary>
        /// "v3.2/island/view/top": the island of the player at that place of the global high scores (the login's
        /// list, by rank points).
        /// </summary>
        private BaseServerResponse ViewTopIsland(JObject request, string path)
        {
            ErrorCodeType error;
            PlayerRecord record = Authenticate(request, out error);
            PlayerRecord[] top = record == null ? new PlayerRecord[0]
                : _otherPlayers.Concat(new[] { record }).OrderByDescending(p => p.Meta.RankPoints).ToArray();
            int index = GetInt(request, "TopPlayerIndex");
            return ViewIsland(request, index >= 0 && index < top.Length ? top[index] : null);
        }

        private BaseServerResponse ViewIsland(JObject request, PlayerRecord owner)
        {
            ErrorCodeType error;
            PlayerRecord record = Authenticate(request, out error);
            var response = new ViewIslandResponse { ErrorCode = error };
            if (record == null)
            {
                return response;
            }
            if (owner == null)
            {
                response.ErrorCode = ErrorCodeType.InvalidRequest;
            }
            else
            {
                response.WantedIsland = owner.Island;
                response.PlayerRankPoints = owner.Meta.RankPoints;
            }
            FillState(response, record);
            return response;
        }

        #endregion
    }
}
