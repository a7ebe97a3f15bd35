using System;
using System.Linq;
using Assets.Scripts.Web_Service.ServerObjects;
using GameServer;
using Newtonsoft.Json.Linq;
using PirateKings.Input;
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

        /// <summary>A new guest, moved to the slot machine by the side menu's daily-slot button.</summary>
        private static void NewGuestAtTheSlotMachine()
        {
            Phone.NewGuestInMainLevel();
            Assert.True(Phone.RunUntil(() => LegacyInputManager.Instance.CurrentInputMode == InputMode.All, 5f), Phone.Screen());
            // The first tap closes the new player's first-time message.
            Phone.Tap("DailySlotButton");
            Phone.Tap("DailySlotButton");
            Assert.True(Phone.RunUntil(() => TransitionManager.Instance.CurrentState == TransitionManager.TransitionState.SlotMachine, 10f),
                TransitionManager.Instance.CurrentState + "\n" + Phone.Screen());
            // The countdown to the free coin ends at once (the new player has it) and asks the server; taps wait for it.
            Assert.True(Phone.RunUntil(() => TokenCountdown.Instance.RemainingSeconds == 0 && !CKMClient.Instance.IsCallingWebService, 5f));
        }

        [Fact]
        public void TheFreeCoinSpinsTheResultThePaytableCheatAsksAndPaysItToTheHud()
        {
            NewGuestAtTheSlotMachine();
            Phone.Tap("Paytable");
            Assert.True(Phone.RunUntil(() => Phone.TextOf("PaytablePopup/Text1") != null, 5f), Phone.Screen());
            Assert.Equal("$5,000,000", Phone.TextOf("PaytablePopup/Text1"));
            Phone.Tap("CheatWin3");
            Phone.Tap("GUIManager/PaytablePopup/CloseButton");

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
    }
}
