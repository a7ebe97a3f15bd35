using System;
using Assets.Scripts.Web_Service.ServerObjects;
using UnityStandIn;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Jobs 26-28: the completed islands, their pirates and the gold bucket; and the rules of
    /// CompletedIslandsDataManager they rest on (production rates, the bucket's cap, the pirates' prices).
    /// </summary>
    public class CompletedIslandsTests : IDisposable
    {
        public void Dispose()
        {
            CompletedIslandsDataManager.Init(null, 0f, null, 0);
            Engine.Reset();
        }

        private static CompletedIslandEconomy Economy(int[] rates, int[] prices, int[] caps)
        {
            return new CompletedIslandEconomy { ProductionRates = rates, UpgradePrices = prices, BucketCaps = caps };
        }

        [Fact]
        public void RatesAndCapsFollowEachIslandsPirates()
        {
            CompletedIslandsDataManager.Init(new[]
            {
                Economy(new[] { 0, 100, 200 }, new[] { 0, 1000, 2000 }, new[] { 0, 800, 1600 }),
                Economy(new[] { 0, 300, 600 }, new[] { 0, 3000, 6000 }, new[] { 0, 2400, 4800 })
            }, 1f, new[] { new CompletedIslandData(1, 2), new CompletedIslandData(2, 1) }, 0);

            Assert.Equal(3, CompletedIslandsDataManager.GetTotalPirateAmount());
            Assert.Equal(200 + 300, CompletedIslandsDataManager.GetTotalCashRate());
            Assert.Equal(1600 + 2400, CompletedIslandsDataManager.GetAbsoluteMaxBucketCap());
            Assert.Equal(300, CompletedIslandsDataManager.GetRelativeProductionRate(2, 2));
            Assert.Equal(600, CompletedIslandsDataManager.GetIslandProductionRate(2, 9));
            Assert.Equal(0, CompletedIslandsDataManager.GetIslandProductionRate(3, 1));
        }

        [Fact]
        public void ThePiratesPriceIsTheEconomysElseWhatItAddsOverTheReturnDays()
        {
            CompletedIslandsDataManager.Init(new[]
            {
                Economy(new[] { 0, 100, 250 }, new[] { 0, 1000, 0 }, new[] { 0, 800, 2000 })
            }, 2f, null, 0);

            Assert.Equal(1000, CompletedIslandsDataManager.GetUpgradePrice(1, 1));
            Assert.Equal((int)Math.Round(150 * 24.0 * 2), CompletedIslandsDataManager.GetUpgradePrice(1, 2));
            Assert.Equal(0, CompletedIslandsDataManager.GetUpgradePrice(2, 1));
        }

        [Fact]
        public void TheBucketHoldsTheServersAmountUpToItsCap()
        {
            CompletedIslandsDataManager.Init(new[]
            {
                Economy(new[] { 0, 100 }, new[] { 0, 1000 }, new[] { 0, 800 })
            }, 1f, new[] { new CompletedIslandData(1, 1) }, 500);
            Assert.Equal(500, CompletedIslandsDataManager.GetCurrentBucketCashAmount());

            CompletedIslandsDataManager.UpdateServerCashBucketAmount(5000);
            Assert.Equal(800, CompletedIslandsDataManager.GetCurrentBucketCashAmount());
        }
    }
}
