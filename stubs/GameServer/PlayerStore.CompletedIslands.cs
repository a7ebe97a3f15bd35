// Stand-in for the game's web service: the player's completed islands, their pirates and the gold bucket they fill.
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;

using Assets.Scripts.Web_Service.ServerObjects;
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
        public const int PirateCashPerHour = 500;

        /// <summary>
        /// Hours of production the bucket holds.
        /// </summary>
        public const int BucketHours = 8;

        /// <summary>
        /// Days a pirate takes to pay back its price.
        /// </summary>
        public const float RoiDays = 1f;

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

        /// <summary>
        /// The island of that level is completed: it joins the player's completed islands with no pirates.
        /// </summary>
        private CompletedIslandEconomy CompleteIsland(PlayerRecord record, int islandLevel)
        {
            GetCompletedIslands(record).Pirates[islandLevel] = 0;
            return NewCompletedIslandEconomy(islandLevel);
        }

        #endregion
    }
}
