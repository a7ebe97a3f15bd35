// Stand-in for the game's web service: the player's completed islands, their pirates and the gold bucket they fill.
#region Using Directives

using System;
using System.Collections.Generic;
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
        /// Pirates a completed island can hold (the client's CompletedIslandsDataManager.MAX_UPGRADE_LEVEL).
        /// </summary>
        public const int MaxPirates = 5;

        /// <summary>
        /// Cash an hour that one pirate on the first island produces; later islands produce more.
        /// </summary>
        public const int PirateCashPerHour = 100;

        /// <summary>
        /// Hours of production the bucket holds.
        /// </summary>
        public const int BucketHours = 8;

        /// <summary>
        /// Days a pirate takes to pay back its price.
        /// </summary>
        public const float RoiDays = 1f;

        /// <summary>
        /// The environment variable that names the island a new player starts on (a number; 1 when unset).
        /// </summary>
        public const string StartIslandVariable = "GAME_SERVER_START_ISLAND";

        #endregion

        #region Nested Types

        /// <summary>
        /// A player's completed islands: the pirates on each (by island level) and the bucket as of its last count.
        /// </summary>
        public class CompletedIslands
        {
            public readonly SortedDictionary<int, int> Pirates = new SortedDictionary<int, int>();
            public double BucketCash;
            public DateTime BucketTime = DateTime.Now;
        }

        #endregion

        #region Variables

        /// <summary>
        /// The island a new player starts on, the islands before it completed with no pirates (from
        /// GAME_SERVER_START_ISLAND; a test may set it).
        /// </summary>
        public static int StartIslandLevel = 1;

        private readonly Dictionary<PlayerRecord, CompletedIslands> _completedIslands = new Dictionary<PlayerRecord, CompletedIslands>();

        #endregion

        #region Public Functions

        /// <summary>
        /// The economy of a completed island: cash an hour, the price of each pirate and the bucket's cap, by the
        /// number of pirates (index 0 is the island with none).
        /// </summary>
        public static CompletedIslandEconomy NewCompletedIslandEconomy(int islandLevel)
        {
            var economy = new CompletedIslandEconomy
            {
                ProductionRates = new int[MaxPirates + 1],
                UpgradePrices = new int[MaxPirates + 1],
                BucketCaps = new int[MaxPirates + 1]
            };
            for (int pirates = 0; pirates <= MaxPirates; pirates++)
            {
                economy.ProductionRates[pirates] = PirateCashPerHour * islandLevel * pirates;
                economy.UpgradePrices[pirates] = (int)(PirateCashPerHour * islandLevel * 24 * RoiDays) * Math.Min(pirates, 1);
                economy.BucketCaps[pirates] = economy.ProductionRates[pirates] * BucketHours;
            }
            return economy;
        }

        /// <summary>
        /// The player's completed islands (none at first).
        /// </summary>
        public CompletedIslands GetCompletedIslands(PlayerRecord record)
        {
            CompletedIslands islands;
            if (!_completedIslands.TryGetValue(record, out islands))
            {
                islands = new CompletedIslands();
                _completedIslands[record] = islands;
            }
            return islands;
        }

        #endregion

        #region Private Functions

        partial void AddCompletedIslandRules()
        {
            AddRule("v3.2/island/completed/claim", ClaimBucket);
            AddRule("v3.2/island/completed/upgrade", BuyPirate);
            int level;
            if (int.TryParse(Environment.GetEnvironmentVariable(StartIslandVariable), out level))
            {
                StartIslandLevel = level;
            }
        }

        /// <summary>
        /// A new player starts on the island of StartIslandLevel, each island before it completed, with the spins of
        /// a player there on record (a starting stock of spins for each island left behind).
        /// </summary>
        partial void StartOnIsland(PlayerRecord record)
        {
            int level = Math.Max(1, Math.Min(StartIslandLevel, MaxIslandLevel));
            record.State.TotalSpins = record.Statistics.TotalSpins = (level - 1) * StartingSpins;
            for (int completed = 1; completed < level; completed++)
            {
                CompleteIsland(record, completed);
            }
            record.Island = NewIsland(level, 0);
        }

        /// <summary>
        /// The login's completed islands: the feature is on and unlocks past the first island; the economy of each
        /// island left behind, its pirates, and the bucket as of now.
        /// </summary>
        partial void FillCompletedIslandsLogin(LoginResponse response, PlayerRecord record)
        {
            CompletedIslands islands = GetCompletedIslands(record);
            response.DynamicParameters = response.DynamicParameters.Concat(new[]
            {
                new DynamicParameter { Name = DynamicParameterStrings.IS_COMPLETED_ISLANDS_ENABLED, Value = "1" },
                new DynamicParameter { Name = DynamicParameterStrings.COMPLETED_ISLAND_UNLOCK_LEVEL, Value = "1" }
            }).ToArray();
            response.CompletedIslandEconomies = Enumerable.Range(1, record.Island.Level - 1).Select(NewCompletedIslandEconomy).ToArray();
            response.CompletedIslandsData = islands.Pirates.Select(p => new CompletedIslandData((byte)p.Key, (byte)p.Value)).ToArray();
            response.CompletedIslandsROIDays = RoiDays;
            response.CurrentBucketCashAmount = CountBucket(islands);
        }

        /// <summary>
        /// "v3.2/island/completed/claim": the bucket's cash goes to the player, and the bucket starts again empty.
        /// </summary>
        private BaseServerResponse ClaimBucket(JObject request, string path)
        {
            ErrorCodeType error;
            PlayerRecord record = Authenticate(request, out error);
            var response = new ClaimCompleteIslandsBucketResponse { ErrorCode = error };
            if (record == null)
            {
                return response;
            }
            CompletedIslands islands = GetCompletedIslands(record);
            response.ClaimAmount = CountBucket(islands);
            record.State.Cash += response.ClaimAmount;
            islands.BucketCash = 0;
            response.NewBucketAmount = 0;
            FillState(response, record);
            return response;
        }

        /// <summary>
        /// "v3.2/island/completed/upgrade": one more pirate on a completed island, for the price of that pirate (the
        /// first pirate free, with a full bucket); the bucket keeps what it held at the old rate.
        /// </summary>
        private BaseServerResponse BuyPirate(JObject request, string path)
        {
            ErrorCodeType error;
            PlayerRecord record = Authenticate(request, out error);
            var response = new UpgradeCompleteIslandResponse { ErrorCode = error };
            if (record == null)
            {
                return response;
            }
            CompletedIslands islands = GetCompletedIslands(record);
            int island = GetInt(request, "islandIndex");
            int pirates;
            if (!islands.Pirates.TryGetValue(island, out pirates) || pirates >= MaxPirates)
            {
                response.ErrorCode = ErrorCodeType.InvalidRequest;
            }
            else
            {
                // The player's first pirate is the completed-islands tutorial's, which shows it free and the bucket
                // full, to be claimed.
                bool isFirstPirate = islands.Pirates.Values.Sum() == 0;
                int price = isFirstPirate ? 0 : NewCompletedIslandEconomy(island).UpgradePrices[pirates + 1];
                if (record.State.Cash < price)
                {
                    response.ErrorCode = ErrorCodeType.NotEnoughCash;
                }
                else
                {
                    CountBucket(islands);
                    record.State.Cash -= price;
                    islands.Pirates[island] = pirates + 1;
                    if (isFirstPirate)
                    {
                        islands.BucketCash = NewCompletedIslandEconomy(island).BucketCaps[1];
                    }
                }
            }
            response.CurrentBucketCashAmount = CountBucket(islands);
            FillState(response, record);
            return response;
        }

        /// <summary>
        /// What the bucket holds now: its last count plus what the pirates produced since, never above its cap. The
        /// count is kept as of now.
        /// </summary>
        private static int CountBucket(CompletedIslands islands)
        {
            int rate = islands.Pirates.Sum(p => NewCompletedIslandEconomy(p.Key).ProductionRates[p.Value]);
            int cap = islands.Pirates.Sum(p => NewCompletedIslandEconomy(p.Key).BucketCaps[p.Value]);
            DateTime now = DateTime.Now;
            islands.BucketCash = Math.Min(cap, islands.BucketCash + rate * (now - islands.BucketTime).TotalHours);
            islands.BucketTime = now;
            return (int)islands.BucketCash;
        }

        /// <summary>
        /// The island of that level is completed: it joins the player's completed islands with no pirates.
        /// </summary>
        private CompletedIslandEconomy CompleteIsland(PlayerRecord record, int islandLevel)
        {
            GetCompletedIslands(record).Pirates[islandLevel] = 0;
            record.Statistics.IslandsCompleted++;
            return NewCompletedIslandEconomy(islandLevel);
        }

        #endregion
    }
}
