/*
 * Drives the completed-islands features end to end through the Phone helpers: logging in, tapping
 * the map, the pirate shop and the claim bar, then reading on-screen texts and
 * CompletedIslandsDataManager to check prices, levels and cash. The last three tests skip the UI
 * and call CompletedIslandsDataManager.Init directly with hand-built economies, then check its
 * arithmetic. Each economy array is indexed by upgrade level, with index 0 for no pirates.
 * PlayerStore.StartIslandLevel and the manager's data are static and shared between tests, so
 * Dispose puts both back.
 */
using System;
using Assets.Scripts.Web_Service.ServerObjects;
using GameServer;
using UnityStandIn;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The completed islands, their pirates and the gold bucket; and the rules of
    /// CompletedIslandsDataManager they rest on (production rates, the bucket's cap, the pirates' prices).
    /// </summary>
    public class CompletedIslandsTests : IDisposable
    {
        /// <summary>
        /// Runs after every test. It undoes the static state a test may have changed, so the next
        /// test starts a new player on island 1 with an empty manager and a reset engine.
        /// </summary>
        public void Dispose()
        {
            PlayerStore.StartIslandLevel = 1;
            CompletedIslandsDataManager.Init(null, 0f, null, 0);
            Engine.Reset();
        }

        [Fact]
        public void OnTheFirstIslandTheMapsBucketIsLockedUntilTheSecond()
        {
            Phone.StartServer();
            Phone.PlayerPastTheTutorial();
            IslandMapPopup map = GUIManager.Instance.IslandMapPopup;

            Phone.TapWhenIdle("MapButton");
            // Phone.Screen() is the failure message, so a timeout shows what was on screen.
            Assert.True(Phone.RunUntil(() => map.IsOpen, 5f), Phone.Screen());
            Assert.True(IslandCashCollector.Instance.IsEnabled && IslandCashCollector.Instance.IsLocked);
            Assert.Equal("Unlock on island 2", Phone.TextOf("IslandMapPopup/BucketLockText"));

            Phone.TapWhenIdle("BucketLockButton");
            Assert.True(Phone.RunUntil(() => map.LockedPopup.gameObject.activeSelf && map.LockedPopupText.text == "ISLAND 2", 5f), Phone.Screen());
        }

        /// <summary>
        /// A new player who starts on that island (the second when not given), the ones before it completed: at login
        /// the completed-islands tutorial leads him through the map to the first island's free pirate and the claim of
        /// the full bucket.
        /// </summary>
        private static void PlayerThroughTheIslandsTutorial(int startIsland = 2)
        {
            Phone.StartServer();
            // This must be set before the guest logs in, because the server creates the new player
            // on this island with the earlier ones completed.
            PlayerStore.StartIslandLevel = startIsland;
            Phone.NewGuestInMainLevel();
            IslandMap map = GUIManager.Instance.IslandMapPopup.IslandMap;

            Phone.TapWhenIdle("MapNavButton");
            Assert.True(Phone.RunUntil(() => map.PirateShop.ShowTutorialPrices, 10f), Phone.Screen());
            // While the tutorial runs, the close ribbon stays hidden, so the map can't be left
            // before the claim.
            Assert.False(map.CloseButtonRibbon.activeSelf);
            OpenPirateShop();
            Assert.Equal("FREE", Phone.TextOf("PirateShop/PriceText"));

            Phone.Tap("PirateButton1");
            // The first pirate fills the bucket to its level-1 cap at once. With a cap of 800, the
            // claim bar reads "$800".
            int bucket = PlayerStore.NewCompletedIslandEconomy(1).BucketCaps[1];
            Assert.True(Phone.RunUntil(() => Phone.TextOf("ClaimBar/CurrentAmountText") == "$" + bucket.ToString("N0"), 5f), Phone.Screen());
            Assert.Equal(1, CompletedIslandsDataManager.GetCompletedIslandUpgradeLevel(1));
            // The cash is unchanged because the tutorial's pirate is free.
            Assert.Equal(PlayerStore.StartingCash, CKMClient.Instance.LatestPlayerImage.Cash);

            Phone.Tap("ClaimButton");
            Assert.True(Phone.RunUntil(() => Phone.TextOf("Hud/TopMenuCash") == (PlayerStore.StartingCash + bucket).ToString("N0")
                && Phone.TextOf("ClaimBar/CurrentAmountText") == "$0", 5f), Phone.Screen());
            // The ribbon coming back marks the tutorial as finished.
            Assert.True(map.CloseButtonRibbon.activeSelf);
        }

        /// <summary>Once the pirate shop has faded out, taps the map's pirate bar and waits until the shop has faded in.</summary>
        private static void OpenPirateShop()
        {
            PirateShop shop = GUIManager.Instance.IslandMapPopup.IslandMap.PirateShop;
            // Waiting for the shop to be hidden and done fading first keeps the tap on PirateBar
            // from landing during a fade.
            Assert.True(Phone.RunUntil(() => !shop.IsVisible && !shop.IsFading, 5f), Phone.Screen());
            Phone.TapWhenIdle("PirateBar");
            Assert.True(Phone.RunUntil(() => shop.IsVisible && !shop.IsFading, 5f), Phone.Screen());
        }

        [Fact]
        public void AfterTheFirstIslandTheTutorialGivesAFreePirateAndClaimsTheFullBucket()
        {
            PlayerThroughTheIslandsTutorial();
        }

        [Fact]
        public void APirateCostsItsPriceUntilTheCashRunsOutAndTheOutOfCashPopupOpens()
        {
            PlayerThroughTheIslandsTutorial();
            // This is island 1's price for its second pirate, the first paid one after the
            // tutorial's free pirate.
            int price = PlayerStore.NewCompletedIslandEconomy(1).UpgradePrices[2];
            int cash = CKMClient.Instance.LatestPlayerImage.Cash;

            OpenPirateShop();
            Assert.Equal(price.ToString("N0"), Phone.TextOf("PirateShop/PriceText"));
            Phone.Tap("PirateButton2");
            Assert.True(Phone.RunUntil(() => CompletedIslandsDataManager.GetCompletedIslandUpgradeLevel(1) == 2, 5f), Phone.Screen());
            Assert.Equal(cash - price, CKMClient.Instance.LatestPlayerImage.Cash);

            // The loop keeps buying while the cash left covers another pirate at the same price.
            // With cash 5000 and price 1000, it buys pirates 3 to 6 and stops at 7, because 5000 −
            // 5×1000 < 1000.
            for (int pirate = 3; cash - (pirate - 2) * price >= price; pirate++)
            {
                OpenPirateShop();
                Phone.TapWhenIdle("PirateButton" + pirate);
            }
            OpenPirateShop();
            int pirates = CompletedIslandsDataManager.GetCompletedIslandUpgradeLevel(1);
            // The next button is taken from the level actually reached, not from the loop's count.
            Phone.TapWhenIdle("PirateButton" + (pirates + 1));
            Assert.True(Phone.RunUntil(() => GUIManager.Instance.MessagePopup.CurrentPopupType == MessagePopup.PopupType.OutOfCash
                && GUIManager.Instance.MessagePopup.IsOpen, 5f), Phone.Screen());
            // A refused purchase leaves the level as it was.
            Assert.Equal(pirates, CompletedIslandsDataManager.GetCompletedIslandUpgradeLevel(1));
        }

        [Fact]
        public void TheMapOpensOnTheLastCompletedIslandAndADragChoosesWhosePiratesAreBought()
        {
            // Starting on island 3 completes islands 1 and 2, but the tutorial only buys island
            // 1's pirate.
            PlayerThroughTheIslandsTutorial(3);
            IslandMapPopup popup = GUIManager.Instance.IslandMapPopup;
            Engine.PressKey(UnityEngine.KeyCode.Escape);
            Assert.True(Phone.RunUntil(() => !popup.IsOpen, 5f), Phone.Screen());
            Phone.TapWhenIdle("MapButton");
            Assert.True(Phone.RunUntil(() => popup.IsOpen && popup.IslandMap.PirateBar.gameObject.activeSelf, 5f), Phone.Screen());
            Assert.Equal("ISLAND 1", Phone.TextOf("Content/IslandMapScrollableItemPrefab(Clone)/IslandName"));
            OpenPirateShop();
            // The shop opens on island 2, the last one completed, so it shows the price of that
            // island's first pirate.
            Assert.Equal(PlayerStore.NewCompletedIslandEconomy(2).UpgradePrices[1].ToString("N0"), Phone.TextOf("PirateShop/PriceText"));
            Engine.PressKey(UnityEngine.KeyCode.Escape);

            PirateShop shop = popup.IslandMap.PirateShop;
            Assert.True(Phone.RunUntil(() => !shop.IsVisible && !shop.IsFading && Phone.TakesTaps(), 5f), Phone.Screen());
            // Dragging by 0.8 of the island spacing, then running the drag's frames plus a few
            // more, snaps the map to the neighbouring island 1.
            Engine.Drag(popup.IslandMap.gameObject, popup.IslandMap.IslandSpacing * 0.8f, 0f);
            Engine.Run((Engine.DragFrames + 3) * Engine.DefaultFrameSeconds, true);
            OpenPirateShop();
            CompletedIslandEconomy first = PlayerStore.NewCompletedIslandEconomy(1);
            Assert.Equal(first.UpgradePrices[2].ToString("N0"), Phone.TextOf("PirateShop/PriceText"));
            Phone.Tap("PirateButton2");
            // The map shows the hourly rate times 24. A rate of 200 reads "$4,800/day".
            string rate = "$" + (first.ProductionRates[2] * 24).ToString("N0") + "/day";
            Assert.True(Phone.RunUntil(() => Phone.TextOf("Content/IslandMapScrollableItemPrefab(Clone)/IslandCashRate") == rate, 5f), Phone.Screen());

            // Restarting on the same install checks that the purchase was saved on the server and
            // comes back in the login response.
            Phone.Boot(false);
            Assert.True(Phone.RunUntil(Phone.InMainLevel, Phone.LoginSeconds), Phone.Screen());
            Assert.Contains(LoginResponseContainer.LoginResponse.CompletedIslandsData, d => d.IslandIndex == 1 && d.UpgradeLevel == 2);
        }

        private static CompletedIslandEconomy Economy(int[] rates, int[] prices, int[] caps)
        {
            return new CompletedIslandEconomy { ProductionRates = rates, UpgradePrices = prices, BucketCaps = caps };
        }

        [Fact]
        public void RatesAndCapsFollowEachIslandsPirates()
        {
            // Island 1 is at level 2 and island 2 at level 1. The bucket starts at 0.
            CompletedIslandsDataManager.Init(new[]
            {
                Economy(new[] { 0, 100, 200 }, new[] { 0, 1000, 2000 }, new[] { 0, 800, 1600 }),
                Economy(new[] { 0, 300, 600 }, new[] { 0, 3000, 6000 }, new[] { 0, 2400, 4800 })
            }, 1f, new[] { new CompletedIslandData(1, 2), new CompletedIslandData(2, 1) }, 0);

            Assert.Equal(3, CompletedIslandsDataManager.GetTotalPirateAmount());
            // Each island adds the rate at its own level: 200 from island 1 and 300 from island 2.
            Assert.Equal(200 + 300, CompletedIslandsDataManager.GetTotalCashRate());
            // The expected total is each island's cap at its current level, not at its highest
            // level.
            Assert.Equal(1600 + 2400, CompletedIslandsDataManager.GetAbsoluteMaxBucketCap());
            // The expected 300 equals 600 − 300, the rise from level 1 to level 2 on island 2.
            Assert.Equal(300, CompletedIslandsDataManager.GetRelativeProductionRate(2, 2));
            // A level past the table gives the last rate, and an island with no economy gives 0.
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
            // Level 2 has no price in the economy, so the price comes from what that pirate adds
            // per hour (250 − 100 = 150), times 24 hours, times 2 return days, which is 7200.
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
            // The server's 500 is under the cap of 800, so it is kept as it is.
            Assert.Equal(500, CompletedIslandsDataManager.GetCurrentBucketCashAmount());

            CompletedIslandsDataManager.UpdateServerCashBucketAmount(5000);
            // A larger server amount is clamped to the cap at the island's level.
            Assert.Equal(800, CompletedIslandsDataManager.GetCurrentBucketCashAmount());
        }
    }
}
