using System;
using System.Linq;
using Assets.Scripts.Web_Service.ServerObjects;
using GameServer;
using Newtonsoft.Json.Linq;
using PirateKings.Input;
using UnityEngine;
using UnityStandIn;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Job 29: the slot machine, from the side menu's daily-slot button through the coins, the paytable and its
    /// cheat, and the chest; and the server stand-in's slot rules (tokens, the free token, the draw's reward, the
    /// chest).
    /// </summary>
    public class SlotMachineTests : IDisposable
    {
        public SlotMachineTests()
        {
            Phone.StartServer();
        }

        public void Dispose()
        {
            Engine.Reset();
        }

        /// <summary>
        /// A new guest back after the tutorial, moved to the slot machine by the side menu's daily-slot button once
        /// the countdown to his free coin ended and asked the server (taps wait for its answer).
        /// </summary>
        private static void NewPlayerAtTheSlotMachine()
        {
            Phone.NewGuestInMainLevel();
            SaveManager.FinishedTutorial();
            Phone.Boot(false);
            Assert.True(Phone.RunUntil(() => Phone.InMainLevel() && LegacyInputManager.Instance.CurrentInputMode == InputMode.All
                && Phone.TextOf("TokenCountdown/TimeText") == "00:00:00" && !CKMClient.Instance.IsCallingWebService, Phone.LoginSeconds), Phone.Screen());
            Phone.Tap("DailySlotButton");
            Assert.True(Phone.RunUntil(() => TransitionManager.Instance.CurrentState == TransitionManager.TransitionState.SlotMachine, 10f),
                Phone.Screen());
        }

        [Fact]
        public void TheFreeCoinSpinsTheResultThePaytableCheatAsksAndPaysItToTheHud()
        {
            NewPlayerAtTheSlotMachine();
            Phone.Tap("Paytable");
            Assert.True(Phone.RunUntil(() => GUIManager.Instance.PaytablePopup.IsOpen, 5f), Phone.Screen());
            Assert.Equal("$5,000,000", Phone.TextOf("PaytablePopup/Text1"));
            Phone.Tap("CheatWin3");
            Phone.Tap("GUIManager/PaytablePopup/CloseButton");
            Assert.False(GUIManager.Instance.PaytablePopup.IsOpen);

            Phone.Tap("FreeCoin");
            Assert.True(Phone.RunUntil(() => !SlotMachine.Instance.HasFreeCoin, 10f), Phone.Screen());
            // A second tap while the reels turn.
            Phone.Tap("FreeCoin");
            Assert.Equal("A coin is already\nin the slot", Phone.TextOf("SimpleTextPopup/Text"));
            Assert.True(Phone.RunUntil(() => Phone.TextOf("SlotMachine/ResultText") != null, 15f), Phone.Screen());

            Assert.Equal("Win3: +10,000 Cash", Phone.TextOf("SlotMachine/ResultText"));
            string cash = (PlayerStore.StartingCash + 10000).ToString("N0");
            Assert.True(Phone.RunUntil(() => Phone.TextOf("Hud/TopMenuCash") == cash, 5f), Phone.Screen());
            Assert.False(SlotMachine.Instance.HasFreeCoin);
            Assert.Equal(PlayerStore.StartingSlotTokens, SlotMachine.Instance.CoinCount);
        }

        [Fact]
        public void TheBuyTokensButtonBuysThroughTheStoreWhereAnUnpaidPurchaseAddsNoTokens()
        {
            NewPlayerAtTheSlotMachine();
            int tokens = SlotMachine.Instance.CoinCount;
            Phone.Tap("Paytable");
            Assert.True(Phone.RunUntil(() => GUIManager.Instance.PaytablePopup.IsOpen, 5f), Phone.Screen());
            Phone.Tap("GUIManager/PaytablePopup/CloseButton");
            Assert.True(Phone.RunUntil(() => GUIManager.Instance.BuySlotTokensButton.IsVisible, 5f), Phone.Screen());

            Phone.Tap("BuySlotTokensButton");

            Assert.True(Phone.RunUntil(() => Phone.TextOf("SimpleTextPopup/Text") != null, 5f), Phone.Screen());
            Assert.Equal("The purchase\ndid not go through", Phone.TextOf("SimpleTextPopup/Text"));
            Assert.Equal(tokens, SlotMachine.Instance.CoinCount);
        }

        [Fact]
        public void AfterTheFreeCoinTheCountdownRunsToTheServersNextFreeTokenAndTheQuitsNotificationIsDueThen()
        {
            NewPlayerAtTheSlotMachine();
            Phone.Tap("FreeCoin");
            Assert.True(Phone.RunUntil(() => (Phone.TextOf("TokenCountdown/TimeText") ?? string.Empty).StartsWith("23:59:"), 15f), Phone.Screen());

            Engine.Quit();
            JArray scheduled = JArray.Parse(PlayerPrefs.GetString(ELANManager.PrefsKey, "[]"));
            long delay = scheduled.Where(n => (string)n["Id"] == "LocalDailycoin").Select(n => (long)n["DelaySeconds"]).Single();
            Assert.InRange(delay, PlayerStore.FreeSlotTokenSeconds - 20, PlayerStore.FreeSlotTokenSeconds);
        }

        /// <summary>A new player on a server stand-in of the test's own, and his secret key.</summary>
        private static PlayerStore.PlayerRecord NewPlayer(PlayerStore store)
        {
            LoginResponse login = store.Login(new JObject { { "UDID", Guid.NewGuid().ToString("N") }, { "GameVersion", 250 } });
            return store.FindByKey(login.Key);
        }

        private static T Call<T>(PlayerStore store, PlayerStore.PlayerRecord player, string path, object expectedResult = null)
            where T : BaseServerResponse
        {
            var request = new JObject { { "secretKey", player.Key } };
            if (expectedResult != null)
            {
                request["ExpectedResult"] = JToken.FromObject(expectedResult);
            }
            return (T)store.FindRule(path)(request, path);
        }

        [Fact]
        public void TheFreeTokenGoesFirstThenTheBoughtOnesAndComesBackADayLater()
        {
            var store = new PlayerStore();
            PlayerStore.PlayerRecord player = NewPlayer(store);

            var spin = Call<SlotSpinResponse>(store, player, "v3.2/spin/slot");
            Assert.False(spin.HasFreeSpin);
            Assert.Equal(PlayerStore.StartingSlotTokens, spin.SlotSpinTokens);
            LoginResponse login = store.Login(new JObject { { "UDID", player.Uid }, { "GameVersion", 250 } });
            Assert.False(login.HasFreeSlotSpin);
            Assert.InRange(login.NextFreeSlotSpinSeconds, PlayerStore.FreeSlotTokenSeconds - 5, PlayerStore.FreeSlotTokenSeconds);

            for (int left = PlayerStore.StartingSlotTokens - 1; left >= 0; left--)
            {
                Assert.Equal(left, Call<SlotSpinResponse>(store, player, "v3.2/spin/slot").SlotSpinTokens);
            }
            Assert.Equal(ErrorCodeType.OutOfSpins, Call<SlotSpinResponse>(store, player, "v3.2/spin/slot").ErrorCode);

            store.Slot(player).FreeTokenTime = DateTime.Now;
            Assert.True(Call<GetSlotSpinsAmountResponse>(store, player, "v3.2/spin/slot/get").HasFreeSpin);
        }

        [Fact]
        public void AResultPaysItsCashAndARaidResultTakesAShareOfAPiratesCash()
        {
            var store = new PlayerStore();
            PlayerStore.PlayerRecord player = NewPlayer(store);
            int pirateCash = store.OtherPlayers.Sum(o => o.State.Cash);

            var spin = Call<SlotSpinResponse>(store, player, "v3.2/spin/slot", SlotMachineResultType.Win5);
            Assert.Equal(SlotMachineResultType.Win5, spin.Result);
            Assert.Equal(InAppType.Cash, spin.RewardType);
            Assert.Equal(50000, spin.RewardAmount);
            Assert.Equal(PlayerStore.StartingCash + 50000, spin.PlayerState.Cash);

            var raid = Call<SlotSpinResponse>(store, player, "v3.2/spin/slot", SlotMachineResultType.Win8);
            Assert.Equal(pirateCash - raid.RewardAmount, store.OtherPlayers.Sum(o => o.State.Cash));
            Assert.Contains(store.OtherPlayers, o => raid.RewardAmount == (int)((o.State.Cash + raid.RewardAmount) * PlayerStore.SlotRaidShare));
            Assert.Equal(PlayerStore.StartingCash + 50000 + raid.RewardAmount, raid.PlayerState.Cash);
        }

        [Fact]
        public void TheChestStaysLockedUntilEnoughFreeTokensWereSpun()
        {
            var store = new PlayerStore();
            PlayerStore.PlayerRecord player = NewPlayer(store);
            int needed = store.FreeSpinsToOpenChest(player);

            var locked = Call<OpenChestResponse>(store, player, "v3.2/slot/chest");
            Assert.Equal(ErrorCodeType.InvalidRequest, locked.ErrorCode);
            Assert.Equal(PlayerStore.StartingCash, player.State.Cash);

            for (int i = 0; i < needed; i++)
            {
                store.Slot(player).FreeTokenTime = DateTime.Now;
                Assert.Equal(needed - i - 1, Call<SlotSpinResponse>(store, player, "v3.2/spin/slot", SlotMachineResultType.Win1).FreeSpinsToOpenChest);
            }
            var chest = Call<OpenChestResponse>(store, player, "v3.2/slot/chest");
            Assert.True(chest.IsValid);
            Assert.Equal(PlayerStore.SlotChestCash, chest.RewardAmount);
            Assert.Equal(PlayerStore.StartingCash + needed * 1000 + PlayerStore.SlotChestCash, chest.PlayerState.Cash);
            Assert.Equal(needed, chest.FreeSpinsToOpenChest);
        }

        [Fact]
        public void ALockedChestTellsHowManyFreeSpinsOpenIt()
        {
            NewPlayerAtTheSlotMachine();
            Phone.Tap("TreasureChest");

            Assert.Equal("Win 10 free spins\nto open the treasure chest", Phone.TextOf("SimpleTextPopup/Text"));
        }
    }
}