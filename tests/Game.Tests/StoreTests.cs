using System;
using System.Linq;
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
        public StoreTests()
        {
            Phone.StartServer();
        }

        public void Dispose()
        {
            GooglePlayBilling.IsPaid = false;
            Engine.Reset();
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

        #endregion

        #region Helpers

        /// <summary>
        /// A player past the tutorial (a new guest who bought the tutorial's item on this phone, started again),
        /// once the main level is his to tap.
        /// </summary>
        private static void PlayerPastTheTutorial()
        {
            Phone.NewGuestInMainLevel();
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
