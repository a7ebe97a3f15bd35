/*
 * Exercises the player's island against the server: a new player past the tutorial opens the shop,
 * builds or repairs items, and the tests check level, stars and HUD cash, with raids timed through
 * PlayerStore. Every build goes through OpenShop and TapShopItem, which wait for the drawer, for
 * input to be taken and for any web call to end, so taps are neither dropped nor overlapped.
 * Further tests move between the views, visit a leaderboard player's island and queue transitions;
 * the last ones set prices and islands on a bare IslandManager to check the price formula and the
 * completion rule.
 */
using System;
using GameServer;
using PirateKings.Input;
using UnityEngine;
using UnityStandIn;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The player's own island, against the server stand-in: build and repair an item, finish the island,
    /// move between the views, view another player's island; and the rules they rest on (item prices, the completion
    /// check, the transition guards).
    /// </summary>
    public class IslandTests : IDisposable
    {
        public IslandTests()
        {
            Phone.StartServer();
        }

        public void Dispose()
        {
            // The repair test moves the first raid; this puts it back to 120 seconds for the next
            // test.
            PlayerStore.FirstRaidSeconds = 120;
            Engine.Reset();
        }

        private static Island PlayerIsland
        {
            get { return IslandManager.Instance.PlayerIsland; }
        }

        /// <summary>Opens the island shop from the side menu, on the island view.</summary>
        internal static void OpenShop()
        {
            Phone.TapWhenIdle("IslandShopButton");
            // Done only when the island view is reached, the drawer is open and the transition is
            // over.
            Assert.True(Phone.RunUntil(() => TransitionManager.Instance.CurrentState == TransitionManager.TransitionState.MyIslandView
                && IslandShop.Instance.DraggbleUI.IsOpen && !TransitionManager.Instance.IsTransitioning, 5f), Phone.Screen());
        }

        /// <summary>
        /// Taps the shop's item of that type and level, and waits for the server's answer; the shop's tab first opens
        /// the drawer, which each build closes.
        /// </summary>
        internal static void TapShopItem(IslandItemType type, int level)
        {
            // The drawer starts closed and each build closes it, so it is opened on demand and
            // fully slid out before the tap.
            if (!IslandShop.Instance.DraggbleUI.IsOpen)
            {
                Phone.TapWhenIdle("IslandShop");
                Assert.True(Phone.RunUntil(() => IslandShop.Instance.DraggbleUI.CurrentSlideProgress >= 1, 5f), Phone.Screen());
            }
            LegacyInputManager input = LegacyInputManager.Instance;
            // Waits for input to be accepted and for the last request to finish, so the tap isn't
            // ignored or sent mid-call.
            Assert.True(Phone.RunUntil(() => input.CurrentInputMode != InputMode.None && !CKMClient.Instance.IsCallingWebService, 5f), Phone.Screen());
            // ReturnItem counts levels from 0, hence level − 1.
            Engine.Tap(IslandShop.Instance.ReturnItem(type, level - 1).gameObject);
            // The helper returns only once the server has answered.
            Assert.True(Phone.RunUntil(() => !CKMClient.Instance.IsCallingWebService, 5f), Phone.Screen());
        }

        /// <summary>A new player past the tutorial who has built the first level of that item.</summary>
        private static void NewPlayerWithAnItem(IslandItemType type)
        {
            Phone.PlayerPastTheTutorial();
            OpenShop();
            TapShopItem(type, 1);
            Assert.True(Phone.RunUntil(() => ItemLevel(type) == 1, 5f), Phone.Screen());
        }

        private static int ItemLevel(IslandItemType type)
        {
            return PlayerIsland.IslandObject[type].Level;
        }

        [Fact]
        public void BuildingAnItemTakesItsPriceAndRaisesItsLevel()
        {
            Phone.PlayerPastTheTutorial();
            OpenShop();
            // The price of a level 1 ship on island 1, read before the build.
            int price = IslandManager.GetItemPrice(1, IslandItemType.Ships, 1);

            TapShopItem(IslandItemType.Ships, 1);

            Assert.True(Phone.RunUntil(() => ItemLevel(IslandItemType.Ships) == 1, 5f), Phone.Screen());
            // The HUD must show the starting cash less that price, and one star for the one build.
            string cash = (PlayerStore.StartingCash - price).ToString("N0");
            Assert.True(Phone.RunUntil(() => Phone.TextOf("Hud/TopMenuCash") == cash, 5f), Phone.Screen());
            Assert.True(Phone.RunUntil(() => Phone.TextOf("Hud/TopMenuStars") == "1", 5f), Phone.Screen());
        }

        [Fact]
        public void BuildingWithoutTheCashKeepsTheItemAndOffersCash()
        {
            NewPlayerWithAnItem(IslandItemType.Animals);
            int cash = CKMClient.Instance.LatestPlayerImage.Cash;
            // After the Animals build the player can't afford a Building, which is checked before
            // the attempt.
            Assert.True(IslandManager.GetItemPrice(1, IslandItemType.Building, 1) > cash);

            OpenShop();
            TapShopItem(IslandItemType.Building, 1);

            // Either popup counts as the offer of cash.
            Assert.True(Phone.RunUntil(() => GUIManager.Instance.MessagePopup.CurrentPopupType == MessagePopup.PopupType.OutOfCash
                || GUIManager.Instance.SimpleTextPopup.gameObject.activeInHierarchy, 5f), Phone.Screen());
            // The refused build changes neither the item nor the cash.
            Assert.Equal(0, ItemLevel(IslandItemType.Building));
            Assert.Equal(cash, CKMClient.Instance.LatestPlayerImage.Cash);
        }

        [Fact]
        public void RepairingADamagedItemTakesHalfItsPrice()
        {
            NewPlayerWithAnItem(IslandItemType.Ships);

            // Four raids while the player was away: two steals, an attack on his shield, and one on his ship.
            PlayerStore.FirstRaidSeconds = -3 * PlayerStore.RaidIntervalSeconds;
            Phone.Boot(false);
            Assert.True(Phone.RunUntil(Phone.InMainLevel, Phone.LoginSeconds), Phone.Screen());
            // Restored right after login, so no further raids arrive during the repair.
            PlayerStore.FirstRaidSeconds = 120;
            Assert.True(Phone.RunUntil(() => PlayerIsland.IslandObject != null && PlayerIsland.IslandObject.Ship.IsDamaged
                && IslandShop.Instance.NotificationCount > 0, 5f), Phone.Screen());
            ShopItem ship = IslandShop.Instance.ReturnItem(IslandItemType.Ships, 0);
            // A repair costs half the level 1 price, by integer division: a price of 75 gives 37.
            int price = IslandManager.GetItemPrice(1, IslandItemType.Ships, 1) / 2;
            Assert.True(Phone.RunUntil(() => ship.Price.text == price.ToString("N0") && ship.SpecialText.text == "FIX", 5f), Phone.Screen());
            int cash = CKMClient.Instance.LatestPlayerImage.Cash;

            // The shop item's release, as the tap on FIX sends it.
            ship.OnRelease();

            Assert.True(Phone.RunUntil(() => !PlayerIsland.IslandObject.Ship.IsDamaged, 5f), Phone.Screen());
            Assert.Equal(1, ItemLevel(IslandItemType.Ships));
            // The ship is whole again at level 1 and the cash fell by the repair price.
            Assert.Equal(cash - price, CKMClient.Instance.LatestPlayerImage.Cash);
        }

        [Fact]
        public void BuildingTheLastItemFinishesTheIslandAndTheNextIslandFollows()
        {
            Phone.PlayerPastTheTutorial();
            // The slot machine's free coin, on the paytable's top cash win, pays for the island's 25 builds.
            Assert.True(Phone.RunUntil(() => Phone.TextOf("TokenCountdown/TimeText") == "00:00:00", 5f), Phone.Screen());
            Phone.TapWhenIdle("DailySlotButton");
            Assert.True(Phone.RunUntil(() => TransitionManager.Instance.CurrentState == TransitionManager.TransitionState.SlotMachine, 10f), Phone.Screen());
            Phone.TapWhenIdle("Paytable");
            Assert.True(Phone.RunUntil(() => GUIManager.Instance.PaytablePopup.IsOpen, 5f), Phone.Screen());
            // CheatWin6 picks the paytable's top cash win for the free coin's spin, which must
            // bring the cash over 100,000.
            Phone.Tap("CheatWin6");
            Phone.Tap("GUIManager/PaytablePopup/CloseButton");
            Phone.Tap("FreeCoin");
            Assert.True(Phone.RunUntil(() => CKMClient.Instance.LatestPlayerImage.Cash > 100000, 15f), Phone.Screen());
            OpenShop();
            Phone.CloseThePromotionIfShown();

            // Builds every type from level 1 upward, each build waiting for its level before the
            // next tap.
            foreach (IslandItemType type in Enum.GetValues(typeof(IslandItemType)))
            {
                for (int level = 1; level <= IslandManager.ITEM_MAX_LEVEL; level++)
                {
                    TapShopItem(type, level);
                    Assert.True(Phone.RunUntil(() => ItemLevel(type) == level, 5f), type + " " + level + ": " + Phone.Screen());
                }
            }
            // The last build closes the shop's drawer, and the finished island's message shows.
            Assert.True(Phone.RunUntil(() => Engine.FindActive("NextIslandButton") != null, 10f), Phone.Screen());
            Phone.TapWhenIdle("NextIslandButton");

            // The server's island image moves to level 2 first; then the island shown reaches
            // level 2 with its items back at 0.
            Assert.True(Phone.RunUntil(() => CKMClient.Instance.LatestPlayerIslandImage.Level == 2, 10f), Phone.Screen());
            Assert.True(Phone.RunUntil(() => PlayerIsland.IslandObject.Level == 2 && ItemLevel(IslandItemType.Ships) == 0, 30f), Phone.Screen());
            // Island 2's first-level ship costs the base price PlayerStore serves for that island.
            Assert.Equal(PlayerStore.NewShopPrices(2).BasePrices[(int)IslandItemType.Ships], IslandManager.GetItemPrice(2, IslandItemType.Ships, 1));
        }

        [Fact]
        public void TheSideMenuAndTheNavigationButtonsMoveBetweenTheViews()
        {
            Phone.PlayerPastTheTutorial();
            // Each button paired with the state it must lead to; the steps use the side menu and
            // the navigation buttons in both directions.
            foreach (var step in new[]
            {
                Tuple.Create("DailySlotButton", TransitionManager.TransitionState.SlotMachine),
                Tuple.Create("MyIslandButton", TransitionManager.TransitionState.MyIslandView),
                Tuple.Create("SlotNavButton", TransitionManager.TransitionState.SlotMachine),
                Tuple.Create("WheelNavButton", TransitionManager.TransitionState.Wheel),
                Tuple.Create("IslandNavButton", TransitionManager.TransitionState.MyIslandView),
                Tuple.Create("WheelMenuButton", TransitionManager.TransitionState.Wheel)
            })
            {
                Phone.TapWhenIdle(step.Item1);
                Assert.True(Phone.RunUntil(() => TransitionManager.Instance.CurrentState == step.Item2
                    && !TransitionManager.Instance.IsTransitioning, 10f), step.Item1 + ": " + Phone.Screen());
                if (step.Item2 == TransitionManager.TransitionState.MyIslandView)
                {
                    // A promotion may cover the island view and block the next tap.
                    Phone.CloseThePromotionIfShown();
                }
            }
        }

        [Fact]
        public void ALeaderboardRowShowsThatPlayersIslandUntilTheBoardCloses()
        {
            Phone.PlayerPastTheTutorial();
            Phone.TapWhenIdle("ButtonLeaderboards");
            // The first row is read once it has a name.
            Assert.True(Phone.RunUntil(() => Phone.TextOf("Global/ScoreItemPrefab(Clone)#1/NameLabel") != null, 5f), Phone.Screen());
            string name = Phone.TextOf("Global/ScoreItemPrefab(Clone)#1/NameLabel");

            Phone.TapWhenIdle("ScoreItemPrefab(Clone)#1");

            Assert.True(Phone.RunUntil(() => TransitionManager.Instance.CurrentState == TransitionManager.TransitionState.ViewIsland
                && OtherPlayerIslandManager.Instance.ViewIslandLoaded && Phone.TextOf("IslandNameView/Name") == name, 10f), Phone.Screen());
            PlayerIsland viewed = IslandManager.Instance.AttackIsland.IslandObject;
            // The viewed island is loaded into AttackIsland; this leaderboard player must have a
            // level above 1 and a built ship.
            Assert.True(viewed.Level > 1 && viewed.Ship.Level > 0);
            Phone.TapWhenIdle("FooterCloseButton");
            Assert.True(Phone.RunUntil(() => TransitionManager.Instance.CurrentState == TransitionManager.TransitionState.Wheel, 5f), Phone.Screen());
        }

        [Fact]
        public void ATransitionAskedForDuringAnotherWaitsForItsEnd()
        {
            Phone.PlayerPastTheTutorial();
            TransitionManager transitions = TransitionManager.Instance;
            var order = new System.Collections.Generic.List<TransitionManager.TransitionState>();
            // Three transitions asked for at once; each callback records the state at its end.
            GameManager.Instance.StartCoroutine(transitions.TransitionTo(TransitionManager.TransitionState.MyIslandView,
                TransitionManager.TransitionTrigger.None, () => order.Add(transitions.CurrentState)));
            GameManager.Instance.StartCoroutine(transitions.TransitionTo(TransitionManager.TransitionState.SlotMachine,
                TransitionManager.TransitionTrigger.None, () => order.Add(transitions.CurrentState)));
            GameManager.Instance.StartCoroutine(transitions.TransitionTo(TransitionManager.TransitionState.SlotMachine,
                TransitionManager.TransitionTrigger.None, () => order.Add(transitions.CurrentState)));

            Assert.True(Phone.RunUntil(() => order.Count == 3, 10f), Phone.Screen());
            // The order shows each later request waited for the one before; a repeat to the state
            // already reached still completes.
            Assert.Equal(new[]
            {
                TransitionManager.TransitionState.MyIslandView, TransitionManager.TransitionState.SlotMachine,
                TransitionManager.TransitionState.SlotMachine
            }, order);
            Assert.False(transitions.IsTransitioning);
        }

        [Fact]
        public void ItemPricesRiseByTheirStepFromTheServersBasePrice()
        {
            // Sets the prices on a bare IslandManager with no server; GetItemPrice then reads them
            // statically.
            new GameObject("IslandManager").AddComponent<IslandManager>().UpdateShopPrices(new Assets.Scripts.Web_Service.ServerObjects.IslandShopPrices
            {
                BasePrices = new[] { 100, 200, 300, 400, 500 },
                PriceSteps = new[] { 0.5f, 0.25f, 0f, 1f, 0.5f }
            });

            // Each case fits base × (1 + step × (level − 1)): Artifacts at level 5 is 100 × (1 +
            // 0.5 × 4) = 300, Building at level 3 is 400 × (1 + 1 × 2) = 1200.
            Assert.Equal(100, IslandManager.GetItemPrice(1, IslandItemType.Artifacts, 1));
            Assert.Equal(300, IslandManager.GetItemPrice(1, IslandItemType.Artifacts, 5));
            // The island number doesn't change the price here: on island 7, Nature at level 5 is
            // 200 × (1 + 0.25 × 4) = 400.
            Assert.Equal(400, IslandManager.GetItemPrice(7, IslandItemType.Nature, 5));
            // A step of 0 keeps the base price at any level.
            Assert.Equal(300, IslandManager.GetItemPrice(1, IslandItemType.Ships, 4));
            Assert.Equal(1200, IslandManager.GetItemPrice(1, IslandItemType.Building, 3));
        }

        [Fact]
        public void AnIslandIsCompleteOnlyWithEveryItemAtTheTopUndamaged()
        {
            IslandManager manager = new GameObject("IslandManager").AddComponent<IslandManager>();
            // Four items whole at level 5 and the ship given by the arguments, on island 1.
            Func<int, bool, PlayerIsland> island = (shipLevel, shipDamaged) => new PlayerIsland(new IslandItem(false, 5),
                new IslandItem(false, 5), new IslandItem(false, 5), new IslandItem(false, 5), new IslandItem(shipDamaged, shipLevel), 1);

            // Complete only when the ship too is at level 5 and undamaged.
            Assert.True(manager.CheckIslandCompletion(island(5, false)));
            Assert.False(manager.CheckIslandCompletion(island(4, false)));
            Assert.False(manager.CheckIslandCompletion(island(5, true)));
        }
    }
}
