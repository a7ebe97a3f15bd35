/*
 * Drives the slot machine screen end to end through the Phone and Engine helpers. The constructor
 * starts the local game server. NewPlayerAtTheSlotMachine then brings a guest who has finished the
 * tutorial to the slot machine. Each test taps named objects and polls the screen with RunUntil
 * until a text or a state appears or the timeout runs out. Every such assertion passes
 * Phone.Screen() as its failure message, so a timeout reports what was showing. Dispose resets the
 * engine, so each test starts from an empty scene.
 */
using System;
using System.Linq;
using GameServer;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityStandIn;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The slot machine, from the side menu's daily-slot button through the coins, the paytable and its
    /// cheat, and the chest.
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
            Phone.PlayerPastTheTutorial();
            // Both conditions must hold together within 10 seconds, so the daily-slot tap lands
            // only once the countdown has finished and input is accepted again.
            Assert.True(Phone.RunUntil(() => Phone.TextOf("TokenCountdown/TimeText") == "00:00:00" && Phone.TakesTaps(), 10f), Phone.Screen());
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
            // The cheat is picked while the paytable is open and before the coin is used, so the
            // free coin's spin lands on Win3.
            Phone.Tap("CheatWin3");
            Phone.Tap("GUIManager/PaytablePopup/CloseButton");
            Assert.False(GUIManager.Instance.PaytablePopup.IsOpen);

            Phone.Tap("FreeCoin");
            // HasFreeCoin turning false means the coin has been used and the spin has begun; the
            // next tap therefore arrives while the reels still turn.
            Assert.True(Phone.RunUntil(() => !SlotMachine.Instance.HasFreeCoin, 10f), Phone.Screen());
            // A second tap while the reels turn.
            Phone.Tap("FreeCoin");
            // The refusal text is read straight after the tap, without polling.
            Assert.Equal("A coin is already\nin the slot", Phone.TextOf("SimpleTextPopup/Text"));
            Assert.True(Phone.RunUntil(() => Phone.TextOf("SlotMachine/ResultText") != null, 15f), Phone.Screen());

            Assert.Equal("Win3: +10,000 Cash", Phone.TextOf("SlotMachine/ResultText"));
            // The expected HUD text is the starting cash plus Win3's 10,000, with thousands
            // separators; for example, a start of 50000 would give "60,000".
            string cash = (PlayerStore.StartingCash + 10000).ToString("N0");
            Assert.True(Phone.RunUntil(() => Phone.TextOf("Hud/TopMenuCash") == cash, 5f), Phone.Screen());
            Assert.False(SlotMachine.Instance.HasFreeCoin);
            // The token count still equals the starting tokens, which shows the spin used the free
            // coin and no token.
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
            // The buy-tokens button is awaited only after the paytable has closed.
            Assert.True(Phone.RunUntil(() => GUIManager.Instance.BuySlotTokensButton.IsVisible, 5f), Phone.Screen());

            Phone.Tap("BuySlotTokensButton");

            Assert.True(Phone.RunUntil(() => Phone.TextOf("SimpleTextPopup/Text") != null, 5f), Phone.Screen());
            Assert.Equal("The purchase\ndid not go through", Phone.TextOf("SimpleTextPopup/Text"));
            // An unpaid purchase shows the failure popup and leaves the count read before the tap
            // unchanged.
            Assert.Equal(tokens, SlotMachine.Instance.CoinCount);
        }

        [Fact]
        public void AfterTheFreeCoinTheCountdownRunsToTheServersNextFreeTokenAndTheQuitsNotificationIsDueThen()
        {
            NewPlayerAtTheSlotMachine();
            Phone.Tap("FreeCoin");
            // Once the free coin is used, the countdown restarts toward the server's next free
            // token and reads 23:59:xx during its first minute. A missing label is turned into an
            // empty string so that StartsWith does not throw while polling.
            Assert.True(Phone.RunUntil(() => (Phone.TextOf("TokenCountdown/TimeText") ?? string.Empty).StartsWith("23:59:"), 15f), Phone.Screen());

            // The quit is what stores the scheduled local notifications in PlayerPrefs as a JSON
            // array; "[]" is used when nothing was stored.
            Engine.Quit();
            JArray scheduled = JArray.Parse(PlayerPrefs.GetString(ELANManager.PrefsKey, "[]"));
            // Single requires exactly one notification with this Id, so having none or a duplicate
            // fails the test.
            long delay = scheduled.Where(n => (string)n["Id"] == "LocalDailycoin").Select(n => (long)n["DelaySeconds"]).Single();
            // The delay may be up to 20 seconds short of the full period, which allows for the
            // time that passed between the spin and the quit.
            Assert.InRange(delay, PlayerStore.FreeSlotTokenSeconds - 20, PlayerStore.FreeSlotTokenSeconds);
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
