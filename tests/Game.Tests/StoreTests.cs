using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityStandIn;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Jobs 30 to 34: the premium store, the quick-buy popups, Facebook payments, the promotional popup and the
    /// rewarded video, run as the start runs them against the server stand-in, and the rules they rest on.
    /// </summary>
    public class StoreTests : IDisposable
    {
        /// <summary>The stand-in's device id (the login's UID): each test plays on a phone of its own, as a new player.</summary>
        private static readonly FieldInfo DeviceId = typeof(SystemInfo).GetField("_deviceUniqueIdentifier", BindingFlags.NonPublic | BindingFlags.Static);

        public StoreTests()
        {
            Phone.StartServer();
            DeviceId.SetValue(null, "store-" + Guid.NewGuid().ToString("N"));
        }

        public void Dispose()
        {
            GooglePlayBilling.IsPaid = false;
            Engine.Reset();
            DeviceId.SetValue(null, null);
        }

        private static CKMClient Client
        {
            get { return (CKMClient)JellySingletonHolder<ICKMClient, CKMClient>.Instance; }
        }

        #region Jobs

        [Fact]
        public void TheStoreListsTheLoginsSpinPackagesAndAnUnpaidPurchaseShowsTheFailurePopup()
        {
            OpenStore();

            LoginResponse login = LoginResponseContainer.LoginResponse;
            string[] amounts = StoreTexts("Amount");
            Assert.Equal(login.SpinStorePremiumPackage.Items.Select(i => i.Amount.ToString("N0") + " SPINS"), amounts);
            Assert.All(StoreTexts("CurrentPrice"), price => Assert.Equal("0.99", price));

            Phone.Tap("PriceButton");

            Assert.True(Phone.RunUntil(() => Phone.TextOf("SimpleTextPopup/Text") != null, 5f), Phone.Screen());
            Assert.Equal("The purchase\ndid not go through", Phone.TextOf("SimpleTextPopup/Text"));
            Assert.Equal(login.PlayerState.Spins, Client.LatestPlayerImage.Spins);
        }

        [Fact]
        public void APaidPurchaseIsCreditedByTheServerAndShowsTheSuccessPopup()
        {
            OpenStore();
            int spins = Client.LatestPlayerImage.Spins;
            int bought = LoginResponseContainer.LoginResponse.SpinStorePremiumPackage.Items[0].Amount;
            GooglePlayBilling.IsPaid = true;

            Phone.Tap("PriceButton");

            Assert.True(Phone.RunUntil(() => Phone.TextOf("SimpleTextPopup/Text") != null, 10f), Phone.Screen());
            Assert.Contains(bought.ToString(), Phone.TextOf("SimpleTextPopup/Text"));
            Assert.Equal(spins + bought, Client.LatestPlayerImage.Spins);
        }

        [Fact]
        public void AfterEnoughSpinsTheBottleOffersAVideoAndTheServerGivesItsBonusSpins()
        {
            PlayerPastTheTutorial();
            while (!Engine.FindActive("FloatingSpinBottle"))
            {
                Assert.True(Client.LatestPlayerImage.TotalSpins < 40, Phone.Screen());
                SpinOnACashSlot();
            }
            int spins = Client.LatestPlayerImage.Spins;

            Phone.Tap("FloatingSpinBottle");
            Assert.True(Phone.RunUntil(() => Phone.TextOf("SpinPromotionPopup/TextLineTwo") != null && Idle(), 5f), Phone.Screen());
            Assert.Equal("get 10 free spins!", Phone.TextOf("SpinPromotionPopup/TextLineTwo"));
            Phone.Tap("ConfirmButton");

            Assert.True(Phone.RunUntil(() => Client.LatestPlayerImage.Spins == spins + 10, 5f), Phone.Screen());
        }

        #endregion

        #region Helpers

        /// <summary>A spin that the wheel's cheat lands on its first slot (cash), run until it is over.</summary>
        private static void SpinOnACashSlot()
        {
            global::Button button = Wheel.Instance.WheelButton;
            SpinWheelResponse before = button.LastSpinResponse;
            Wheel.Instance.Cheat = 0;
            Phone.Tap("Button");
            DateTime end = DateTime.UtcNow.AddSeconds(20);
            while (!(button.LastSpinResponse != before && !Wheel.Instance.IsSpinning && Idle()) && DateTime.UtcNow < end)
            {
                Engine.Run(0.5f, false);
            }
            Assert.True(button.LastSpinResponse != before, Phone.Screen());
        }

        /// <summary>
        /// A player past the tutorial: a new guest who made his first spin (closing the first-time message) and
        /// bought the tutorial's item on this phone, started again, once the main level is his to tap.
        /// </summary>
        private static void PlayerPastTheTutorial()
        {
            Phone.NewGuestInMainLevel();
            Assert.True(Phone.RunUntil(() => TutorialManager.Instance.CurrentState == TutorialManager.TutorialState.BeforeBasicGame, 5f), Phone.Screen());
            Wheel.Instance.Cheat = 0;
            Phone.Tap("FirstTimeMessage");
            Assert.True(Phone.RunUntil(() => Wheel.Instance.WheelButton.LastSpinResponse != null && !Wheel.Instance.IsSpinning, 10f), Phone.Screen());
            SaveManager.BoughtTutorialItem = true;
            Phone.Boot(false);
            Assert.True(Phone.RunUntil(() => Phone.InMainLevel() && Idle(), Phone.LoginSeconds), Phone.Screen());
            Assert.False(TutorialManager.Instance.InTutorial);
        }

        /// <summary>True when a tap would reach the game: input on, no transition, no server call on its way.</summary>
        private static bool Idle()
        {
            var input = PirateKings.Input.LegacyInputManager.Instance;
            return input.enabled && input.CurrentInputMode == PirateKings.Input.InputMode.All && !TransitionManager.Instance.IsTransitioning
                && !Client.IsCallingWebService;
        }

        /// <summary>A player past the tutorial opens the store from the side menu.</summary>
        private static void OpenStore()
        {
            PlayerPastTheTutorial();
            Phone.Tap("StoreButton");
            Assert.True(Phone.RunUntil(() => Engine.FindActive("PriceButton") != null && Idle(), 5f), Phone.Screen());
        }

        /// <summary>The texts of that part of each row of the open store, top to bottom.</summary>
        private static string[] StoreTexts(string part)
        {
            return Engine.ScreenTexts().Where(t => t.Key.StartsWith("PremiumStore/") && t.Key.EndsWith("/" + part)).Select(t => t.Value).ToArray();
        }

        #endregion
    }
}
