/*
 * Tests the wheel's spin end to end. A tap on the button sends the spin to the local server, and
 * the answer lands in the button's LastSpinResponse. The HUD, spin bar, shields and wheel angle
 * then follow that answer. Cheat colliders tapped before a spin make the development server draw a
 * chosen slot, for example Cheat4 for the shield slot at index 4. Other tests cover the spin bar's
 * refill timer, refused presses and auto spin. The auto spin helpers must run in order:
 * PlayerWithAutoSpinOn, then StartAutoSpin, which relies on the first hold opening the explanation
 * popup.
 */
using System;
using System.Linq;
using PirateKings.Game.AutoSpin;
using PirateKings.GUI.Darkbackground;
using MideRel;
using UnityEngine;
using UnityStandIn;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The wheel and its cheat: the spin through the wheel's button and the server stand-in,
    /// the spin timer, auto spin and the cheat colliders, and the rules they rest on.
    /// </summary>
    public class WheelTests : IDisposable
    {
        public WheelTests()
        {
            Phone.StartServer();
        }

        public void Dispose()
        {
            Engine.Reset();
        }

        internal static Button SpinButton
        {
            get { return Wheel.Instance.WheelButton; }
        }

        /// <summary>Taps the spin button and runs until the server's answer has landed; answers it.</summary>
        internal static SpinWheelResponse Spin()
        {
            // A new answer is spotted by reference, and the wait also needs the wheel to have
            // stopped before the answer is returned.
            SpinWheelResponse before = SpinButton.LastSpinResponse;
            Phone.Tap("Button");
            Assert.True(Phone.RunUntil(() => SpinButton.LastSpinResponse != before && !Wheel.Instance.IsSpinning, 10f), Phone.Screen());
            return SpinButton.LastSpinResponse;
        }

        [Fact]
        public void ANewPlayersTapOnTheFirstTimeMessageSpinsAndTheHudShowsTheServersAnswer()
        {
            int spins = Phone.NewGuestAtTheFirstTimeMessage();
            // At the first-time message the spin button is hidden; the spin comes from the tap on
            // the message.
            Assert.False(SpinButton.gameObject.activeInHierarchy);

            // A cash slot, as the cheat collider sets it: an attack or steal slot would leave the wheel.
            SpinWheelResponse answer = Phone.FirstSpin();
            WheelSegmentEconomy segment = CKMClient.Instance.LatestWheelEconomy.GetEconomyForSlot(answer.SlotId);
            // The expected spins are one spent plus the slot's amount only for a spin slot; for
            // example, 50 spins and a cash slot give 49.
            Assert.Equal(spins - 1 + (segment.EconomyType == WheelEconomyType.Spins ? segment.Amount : 0), answer.PlayerState.Spins);
            Assert.Equal(answer.PlayerState.Spins, GameManager.Instance.Spins);
            // During the tutorial the bar shows min(spins, FAKE_SPINS)/FAKE_SPINS; for example, if
            // FAKE_SPINS were 10, 49 spins would show "10/10".
            Assert.Equal(string.Format("{0}/{1}", Math.Min(answer.PlayerState.Spins, SpinBar.FAKE_SPINS), SpinBar.FAKE_SPINS), Phone.TextOf("SpinBar/SpinsText"));
            Assert.True(Phone.RunUntil(() => Phone.TextOf("Hud/TopMenuCash") == answer.PlayerState.Cash.ToString("N0"), 5f), Phone.Screen());
            // Slots sit 30 degrees apart, so slot 3 leaves the mesh at 90 degrees around z,
            // checked to one decimal place.
            Assert.Equal(answer.SlotId * 30f, Wheel.Instance.WheelMesh.localEulerAngles.z, 1);
            Assert.Equal(TutorialManager.TutorialState.BasicGame, TutorialManager.Instance.CurrentState);
            Assert.True(SpinButton.gameObject.activeInHierarchy);
        }

        [Fact]
        public void ACheatColliderOnADevelopmentServerChoosesTheSlotTheServerDraws()
        {
            Phone.PlayerPastTheTutorial(true);
            int cash = CKMClient.Instance.LatestPlayerImage.Cash;
            WheelSegmentEconomy shieldSlot = CKMClient.Instance.LatestWheelEconomy.GetEconomyForSlot(4);
            Assert.Equal(WheelEconomyType.Shield, shieldSlot.EconomyType);

            Phone.Tap("Cheat4");
            SpinWheelResponse answer = Spin();

            Assert.Equal(4, answer.SlotId);
            // The shield slot leaves cash unchanged, raises shields to 2 and shows two active
            // shield icons.
            Assert.Equal(cash.ToString("N0"), Phone.TextOf("Hud/TopMenuCash"));
            Assert.Equal(2, GameManager.Instance.Shields);
            Assert.Equal(2, GUIManager.Instance.Shields.Count(shield => shield.gameObject.activeSelf));
            // After the tutorial the bar shows the real spins out of MaxSpins.
            Assert.Equal(string.Format("{0}/{1}", answer.PlayerState.Spins, SpinBar.Instance.MaxSpins), Phone.TextOf("SpinBar/SpinsText"));
        }

        [Fact]
        public void AShieldSlotAtFullShieldsAddsNoneAndItsShieldFallsIntoTheSea()
        {
            Phone.PlayerPastTheTutorial(true);
            Transform shield = ((WheelAnimationManager)WheelAnimationManager.Instance).ShieldAnimation.ShieldObject;
            // Lands on the shield slot again and again until a spin adds no shield, first waiting
            // each round for the wheel animations to stop.
            do
            {
                Assert.True(Phone.RunUntil(() => !WheelAnimationManager.Instance.IsPlaying(), 10f), Phone.Screen());
                Phone.Tap("Cheat4");
                Spin();
            }
            while (Wheel.Instance.AddedShield);

            // The shield that was not added has its object switched off once its fall ends, and
            // the count stays at MaxShields.
            Assert.True(Phone.RunUntil(() => !shield.gameObject.activeSelf, 10f), Phone.Screen());
            Assert.Equal(GameServer.PlayerStore.MaxShields, GameManager.Instance.Shields);
        }

        [Fact]
        public void PastTheTutorialATapOnTheSpinBarOpensTheSpinStore()
        {
            Phone.PlayerPastTheTutorial(true);

            Phone.Tap("SpinBar");

            // The spin store's first row must show the login's first package as "n SPINS".
            string firstPackage = LoginResponseContainer.LoginResponse.SpinStorePremiumPackage.Items[0].Amount.ToString("N0") + " SPINS";
            Assert.True(Phone.RunUntil(() => Phone.TextOf("PremiumStore/Spins/PremiumStoreItemPrefab(Clone)/Amount") == firstPackage, 5f), Phone.Screen());
        }

        [Fact]
        public void APressIsRefusedWhileTheWheelSpinsOrAwayFromTheWheel()
        {
            Phone.PlayerPastTheTutorial(true);
            int spins = GameManager.Instance.Spins;

            Phone.Tap("Cheat0");
            Phone.Tap("Button");
            // The wheel spins right after the tap, so the second tap lands mid-spin; only one spin
            // is charged.
            Assert.True(Wheel.Instance.IsSpinning);
            Phone.Tap("Button");
            Assert.True(Phone.RunUntil(() => SpinButton.LastSpinResponse != null && !Wheel.Instance.IsSpinning, 10f));
            Assert.Equal(spins - 1, GameManager.Instance.Spins);

            Engine.Run(1f, true);
            // Moves to the island view through the transition coroutine; a press and release there
            // must not start a spin.
            GameManager.Instance.StartCoroutine(TransitionManager.Instance.TransitionTo(TransitionManager.TransitionState.MyIslandView));
            Phone.RunUntil(() => !TransitionManager.Instance.IsTransitioning, 5f);
            SpinButton.Press();
            SpinButton.OnRelease();
            Engine.Run(1f, true);
            Assert.False(Wheel.Instance.IsSpinning);
            Assert.Equal(spins - 1, GameManager.Instance.Spins);
        }

        [Fact]
        public void TheSpinBarCountsDownToTheNextSpinsAddsThemWhenTheTimeComesAndIsFullAtTheTop()
        {
            Phone.PlayerPastTheTutorial(true);
            int spins = GameManager.Instance.Spins;
            Assert.True(Phone.RunUntil(() => Phone.TextOf("SpinBar/RightTextBox") != null, 3f), Phone.Screen());
            // A new refill timer starts under one hour, so its text begins with "59:".
            Assert.StartsWith("59:", Phone.TextOf("SpinBar/RightTextBox").Trim());
            Assert.Equal(SpinBar.Instance.ExtraSpinsAmount + " SPINS", Phone.TextOf("SpinBar/LeftTextBox"));

            // Moving the next claim one second ahead makes the refill happen within the 4-second
            // wait.
            GameManager.Instance.UpdateNextSpinClaimTime(1);
            Assert.True(Phone.RunUntil(() => GameManager.Instance.Spins == spins + SpinBar.Instance.ExtraSpinsAmount, 4f));
            Assert.Equal(string.Format("{0}/{0}", SpinBar.Instance.MaxSpins), Phone.TextOf("SpinBar/SpinsText"));
            // Above MaxSpins the bar reads full and shows the surplus as "+n  EXTRA"; for example,
            // 48 spins, 10 extra and a maximum of 50 give "+8  EXTRA".
            Assert.True(Phone.RunUntil(() => Phone.TextOf("SpinBar/CenterTextBox") == string.Format("+{0}  EXTRA", spins + SpinBar.Instance.ExtraSpinsAmount - SpinBar.Instance.MaxSpins), 3f), Phone.Screen());
        }

        /// <summary>Holds the spin button past auto spin's ignition time; answers whether auto spin runs.</summary>
        private static bool HoldForAutoSpin(IAutoSpinController autoSpin)
        {
            // Holds half a second past the ignition time, then polls up to five seconds more for
            // auto spin to run.
            Engine.Hold(Engine.FindActive("Button"), autoSpin.FullIgnitionTimeSecs + 0.5f);
            return Phone.RunUntil(() => autoSpin.IsAutoSpinRunning, autoSpin.FullIgnitionTimeSecs + 5f);
        }

        /// <summary>Flips the settings menu's auto spin switch: the side menu opened, the settings, the switch, closed again.</summary>
        private static void FlipAutoSpinSwitch()
        {
            Phone.Tap("SideMenu");
            // A slide progress of 1 means the menu is fully open and 0 fully closed, and each tap
            // waits for its end.
            Assert.True(Phone.RunUntil(() => SideMenu.Instance.DraggbleUI.CurrentSlideProgress >= 1, 3f));
            Phone.Tap("SettingsButton");
            Assert.True(Phone.RunUntil(() => Engine.FindActive("AutoSpinToggle") != null, 3f), Phone.Screen());
            Phone.Tap("AutoSpinToggle");
            Phone.Tap("SideMenu");
            Assert.True(Phone.RunUntil(() => SideMenu.Instance.DraggbleUI.CurrentSlideProgress <= 0, 3f));
        }

        /// <summary>
        /// A player past the tutorial who switched auto spin on in the settings where the tutorial left it off;
        /// answers auto spin's controller.
        /// </summary>
        private static IAutoSpinController PlayerWithAutoSpinOn()
        {
            Phone.PlayerPastTheTutorial(true);
            IAutoSpinController autoSpin = JellyServiceLocator.AutoSpinController;
            // The switch toggles, so it is flipped only when auto spin is off; flipping it while
            // on would turn it off.
            if (!autoSpin.IsAutoSpinActive)
            {
                FlipAutoSpinSwitch();
            }
            Assert.True(autoSpin.IsAutoSpinActive);
            return autoSpin;
        }

        /// <summary>
        /// Auto spin started as a player first does it: the hold spins once and opens auto spin's popup, whose OK
        /// starts auto spin.
        /// </summary>
        private static void StartAutoSpin(IAutoSpinController autoSpin)
        {
            Phone.Tap("Cheat0");
            // The first hold does not start auto spin: it spins once and opens the AUTO SPIN
            // popup.
            Assert.False(HoldForAutoSpin(autoSpin));
            Assert.True(Phone.RunUntil(() => Engine.FindActive("OkButton") != null, 10f), Phone.Screen());
            Assert.Equal("AUTO SPIN", Phone.TextOf("TitleText"));
            Phone.Tap("OkButton");
            Assert.True(Phone.RunUntil(() => autoSpin.IsAutoSpinRunning, 5f), Phone.Screen());
        }

        [Fact]
        public void TheFirstHoldPastTheIgnitionExplainsAutoSpinThenItRunsUntilTheDarkBackgroundIsTapped()
        {
            IAutoSpinController autoSpin = PlayerWithAutoSpinOn();
            StartAutoSpin(autoSpin);
            int spins = GameManager.Instance.Spins;
            // Three or more spins used show that auto spin keeps repeating.
            Assert.True(Phone.RunUntil(() => GameManager.Instance.Spins <= spins - 3, 15f));

            Phone.Tap("AutoSpinVignette");
            // The vignette tap stops auto spin at once. The spin already under way may still
            // finish, so the test waits for it and then checks that no spin is used over 2
            // seconds.
            Assert.False(autoSpin.IsAutoSpinRunning);
            Phone.RunUntil(() => !Wheel.Instance.IsSpinning, 5f);
            int stopped = GameManager.Instance.Spins;
            Engine.Run(2f, true);
            Assert.Equal(stopped, GameManager.Instance.Spins);
        }

        [Fact]
        public void TheSettingsSwitchTurnsAutoSpinOff()
        {
            IAutoSpinController autoSpin = PlayerWithAutoSpinOn();
            FlipAutoSpinSwitch();
            Assert.False(autoSpin.IsAutoSpinActive);

            Phone.Tap("Cheat0");
            Assert.False(HoldForAutoSpin(autoSpin));
            Assert.Null(Engine.FindActive("OkButton"));
        }

        [Fact]
        public void AutoSpinStopsWhenTheSpinsRunOutAndThenATapShowsTheOutOfSpinsOffer()
        {
            IAutoSpinController autoSpin = PlayerWithAutoSpinOn();
            StartAutoSpin(autoSpin);
            // Auto spin runs until the spins are gone, which may take up to 120 seconds.
            Assert.True(Phone.RunUntil(() => !autoSpin.IsAutoSpinRunning, 120f), Phone.Screen());

            Assert.Equal(0, GameManager.Instance.Spins);
            Assert.Equal(string.Format("0/{0}", SpinBar.Instance.MaxSpins), Phone.TextOf("SpinBar/SpinsText"));
            // Running out during auto spin opens no popup; only a tap after a one-second pause
            // opens the out-of-spins offer and turns the spins text red.
            Assert.False(GUIManager.Instance.MessagePopup.IsOpen);

            Phone.RunUntil(() => false, 1f);
            Phone.Tap("Button");
            Assert.True(Phone.RunUntil(() => GUIManager.Instance.MessagePopup.IsOpen, 5f), Phone.Screen());
            Assert.Equal(Color.red, (Color)SpinBar.Instance.SpinsText.topColor);
            Assert.Equal(MessagePopup.PopupType.OutOfSpins, GUIManager.Instance.MessagePopup.CurrentPopupType);
        }
    }
}
