/*
 * Exercises the store screens by tapping through a locally running server. It covers the premium
 * spin and cash stores, the out-of-spins quick buy, web purchases through Facebook's canvas
 * payments, the login's promotion popup and icon, and the video bottle. It also checks
 * ShopManager's response check for a cash shortfall. Payment results are forced with the static
 * IsPaid flags of GooglePlayBilling and FB.Canvas, and the web tests change Engine.Platform.
 * Because these are static, Dispose puts all three back before Engine.Reset, so later tests start
 * on Android with unpaid purchases. The helpers at the end open a store, spin onto a cash slot and
 * read store row texts.
 */
using System;
using System.Linq;
using Assets.Scripts.Web_Service.ServerObjects;
using UnityEngine;
using UnityStandIn;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The premium store, the quick-buy popups, Facebook payments, the promotional popup and the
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
            Engine.Platform = RuntimePlatform.Android;
            GooglePlayBilling.IsPaid = false;
            Facebook.Unity.FB.Canvas.IsPaid = false;
            Engine.Reset();
        }

        private static CKMClient Client
        {
            // Casts the registered ICKMClient singleton to the concrete CKMClient so tests can
            // read LatestPlayerImage.
            get { return (CKMClient)JellySingletonHolder<ICKMClient, CKMClient>.Instance; }
        }

        #region Jobs

        [Fact]
        public void TheStoreListsTheLoginsSpinPackagesAndAnUnpaidPurchaseShowsTheFailurePopup()
        {
            OpenStore();

            LoginResponse login = LoginResponseContainer.LoginResponse;
            string[] amounts = StoreTexts("Amount");
            // Each row's Amount label is the package amount with separators plus " SPINS", in the
            // login's order; for example, 1500 becomes "1,500 SPINS".
            Assert.Equal(login.SpinStorePremiumPackage.Items.Select(i => i.Amount.ToString("N0") + " SPINS"), amounts);
            Assert.All(StoreTexts("CurrentPrice"), price => Assert.Equal("0.99", price));

            Phone.Tap("PriceButton");

            Assert.True(Phone.RunUntil(() => Phone.TextOf("SimpleTextPopup/Text") != null, 5f), Phone.Screen());
            Assert.Equal("The purchase\ndid not go through", Phone.TextOf("SimpleTextPopup/Text"));
            // An unpaid purchase leaves the client's latest spins equal to the login's.
            Assert.Equal(login.PlayerState.Spins, Client.LatestPlayerImage.Spins);
        }

        [Fact]
        public void TheStoreClosedByItsFooterOpensAgainAndClosedByTheBackKeyLetsTheWheelSpin()
        {
            OpenStore();
            Phone.Tap("FooterCloseButton");
            // The store is reopened only after the top menu has closed and taps are accepted
            // again.
            Assert.True(Phone.RunUntil(() => !TopMenu.Instance.IsOpen && Phone.TakesTaps(), 5f), Phone.Screen());

            Phone.Tap("StoreButton");
            Assert.True(Phone.RunUntil(() => Engine.FindActive("PriceButton") != null && Phone.TakesTaps(), 5f), Phone.Screen());
            Engine.PressKey(KeyCode.Escape);
            Assert.True(Phone.RunUntil(() => !TopMenu.Instance.IsOpen && Phone.TakesTaps(), 5f), Phone.Screen());

            // A spin at the end shows that closing with the back key left nothing in front of the
            // wheel.
            SpinOnACashSlot();
        }

        [Fact]
        public void APaidPurchaseIsCreditedByTheServerAndShowsTheSuccessPopup()
        {
            OpenStore();
            int spins = Client.LatestPlayerImage.Spins;
            int bought = LoginResponseContainer.LoginResponse.SpinStorePremiumPackage.Items[0].Amount;
            // Payment is switched on after the store is open and before the price tap, so only
            // this purchase is paid.
            GooglePlayBilling.IsPaid = true;

            Phone.Tap("PriceButton");

            Assert.True(Phone.RunUntil(() => Phone.TextOf("SimpleTextPopup/Text") != null, 10f), Phone.Screen());
            Assert.Contains(bought.ToString(), Phone.TextOf("SimpleTextPopup/Text"));
            // The server's credit reaches LatestPlayerImage as the starting spins plus the first
            // package's amount.
            Assert.Equal(spins + bought, Client.LatestPlayerImage.Spins);
        }

        [Fact]
        public void OutOfSpinsThePopupQuickBuysItsPackage()
        {
            Phone.PlayerPastTheTutorial(true);
            // Each cash-slot spin costs one spin, so the loop ends once the server reports zero.
            while (Client.LatestPlayerImage.Spins > 0)
            {
                SpinOnACashSlot();
            }
            GooglePlayBilling.IsPaid = true;

            // A spin tap with no spins left opens the out-of-spins popup instead of spinning.
            Phone.Tap("Button");
            Assert.True(Phone.RunUntil(() => Engine.FindActive("PurchaseButton") != null && Phone.TakesTaps(), 5f), Phone.Screen());
            Assert.Equal("You are out of spins", Phone.TextOf("MessagePopup/Title"));
            Assert.Equal("+100", Phone.TextOf("MessagePopup/Amount"));
            Phone.Tap("PurchaseButton");

            Assert.True(Phone.RunUntil(() => Phone.TextOf("SimpleTextPopup/Text") != null, 10f), Phone.Screen());
            // The quick buy takes the spins from 0 to the package's 100.
            Assert.Equal(100, Client.LatestPlayerImage.Spins);
        }

        [Fact]
        public void OnTheWebTheStoreSellsThroughFacebooksPayDialogWhichAnUnpaidPurchaseFails()
        {
            OpenWebStore();
            // On WebGL the shop's IAP manager is the Facebook one, and prices show as 1.00.
            Assert.IsType<FacebookIAPManager>(ShopManager.Instance.IAPManager);
            Assert.Equal("1.00", StoreTexts("CurrentPrice")[0]);

            Phone.Tap("PriceButton");

            Assert.True(Phone.RunUntil(() => Phone.TextOf("SimpleTextPopup/Text") == "The purchase\ndid not go through", 5f), Phone.Screen());
        }

        [Fact]
        public void OnTheWebAPurchasePaidInFacebooksDialogIsCreditedByTheServer()
        {
            OpenWebStore();
            int spins = Client.LatestPlayerImage.Spins;
            int bought = LoginResponseContainer.LoginResponse.SpinStorePremiumPackage.Items[0].Amount;
            Facebook.Unity.FB.Canvas.IsPaid = true;

            Phone.Tap("PriceButton");

            // The ?? "" lets Contains run while no popup text exists yet.
            Assert.True(Phone.RunUntil(() => (Phone.TextOf("SimpleTextPopup/Text") ?? "").Contains(bought.ToString()), 10f), Phone.Screen());
            Assert.Equal(spins + bought, Client.LatestPlayerImage.Spins);
        }

        [Fact]
        public void TheLoginsPromotionShowsItsPicturesAndItsButtonOpensTheCashStore()
        {
            Phone.PlayerPastTheTutorial(true);
            Phone.Tap("MyIslandButton");
            // Both the promo button and the image texture are awaited, so the picture has loaded
            // before the tap.
            Assert.True(Phone.RunUntil(() => Engine.FindActive("PromoButton") != null && GUIManager.Instance.ImagePopup.Content.texture != null, 10f), Phone.Screen());
            Assert.True(GUIManager.Instance.PromoIcon.gameObject.activeSelf);

            Phone.Tap("PromoButton");

            Assert.True(Phone.RunUntil(() => StoreTexts("Amount").Length > 0, 5f), Phone.Screen());
            // The promo button opens the cash store, whose rows read "$" plus the amount; for
            // example, 25000 gives "$25,000".
            Assert.Equal(LoginResponseContainer.LoginResponse.CashStorePremiumPackage.Items.Select(i => "$" + i.Amount.ToString("N0")), StoreTexts("Amount"));
        }

        [Fact]
        public void TheLoginsPromotionalIconOpensItsStore()
        {
            Phone.PlayerPastTheTutorial(true);
            Phone.Tap("MyIslandButton");
            Assert.True(Phone.RunUntil(() => GUIManager.Instance.ImagePopup.IsOpen, 10f), Phone.Screen());
            // Any open promotion is closed first so the tap reaches the icon.
            Phone.CloseThePromotionIfShown();

            Phone.Tap("PromoIcon");

            Assert.True(Phone.RunUntil(() => StoreTexts("Amount").Length > 0, 5f), Phone.Screen());
            // The icon opens the spin store, unlike the promotion's button, which opens the cash
            // store.
            Assert.Equal(LoginResponseContainer.LoginResponse.SpinStorePremiumPackage.Items.Select(i => i.Amount.ToString("N0") + " SPINS"), StoreTexts("Amount"));
        }

        [Fact]
        public void AfterEnoughSpinsTheBottleOffersAVideoAndTheServerGivesItsBonusSpins()
        {
            Phone.PlayerPastTheTutorial(true);
            while (!Engine.FindActive("FloatingSpinBottle"))
            {
                // Guard: if the bottle never appears, the test fails once TotalSpins reaches 40
                // instead of spinning until the spins run out.
                Assert.True(Client.LatestPlayerImage.TotalSpins < 40, Phone.Screen());
                SpinOnACashSlot();
            }
            int spins = Client.LatestPlayerImage.Spins;

            Phone.Tap("FloatingSpinBottle");
            Assert.True(Phone.RunUntil(() => Phone.TextOf("SpinPromotionPopup/TextLineTwo") != null && Phone.TakesTaps(), 5f), Phone.Screen());
            Assert.Equal("get 10 free spins!", Phone.TextOf("SpinPromotionPopup/TextLineTwo"));
            Assert.Equal("GET SPINS", Phone.TextOf("ConfirmButton/ButtonLabel"));
            Phone.Tap("ConfirmButton");

            // Confirming the video adds 10 spins, which the side menu's count then shows.
            Assert.True(Phone.RunUntil(() => Phone.TextOf("SideMenu/SpinsText") == (spins + 10).ToString(), 5f), Phone.Screen());
        }

        #endregion

        #region Rules

        [Theory]
        [InlineData(false, "Not enough cash!", "+40,000")]
        [InlineData(true, "OH NO!", null)]
        public void NotEnoughCashOffersThePackThatCoversTheShortfallUnlessTheNewsHoldATheftsAndItsCloseButtonCloses(bool theft, string title, string amount)
        {
            Phone.PlayerPastTheTutorial(true);
            // The response reports NotEnoughCash with the current player state and no news; the
            // theft case replaces the empty News with a single steal item of 1,500.
            var response = new BaseServerResponse { ErrorCode = ErrorCodeType.NotEnoughCash, PlayerState = Client.LatestPlayerImage, News = new NewsItem[0] };
            if (theft)
            {
                response.News = new[] { new NewsItem { Type = NewsType.Steal, ByWhom = new SimplePlayer { Name = "Anne Bonny" }, StealData = new StealNewsData { StolenAmount = 1500 } } };
            }

            // CheckPurchaseResponse rejects the response and opens the popup. At a price of 30,000
            // the plain case offers +40,000, while the theft case shows the theft message and no
            // amount.
            Assert.False(ShopManager.Instance.CheckPurchaseResponse(response, 30000));

            Assert.True(Phone.RunUntil(() => Phone.TextOf("MessagePopup/Title") == title, 5f), Phone.Screen());
            Assert.Equal(amount, Phone.TextOf("MessagePopup/Amount"));
            Assert.Equal(theft ? "Anne Bonny just stole\n$1,500 from you!" : null, Phone.TextOf("MessagePopup/MessageText"));

            Phone.Tap("GUIManager/MessagePopup/CloseButton");
            // Closing must both close the popup and clear its title text.
            Assert.True(Phone.RunUntil(() => !GUIManager.Instance.MessagePopup.IsOpen && Phone.TextOf("MessagePopup/Title") == null, 5f), Phone.Screen());
        }

        #endregion

        #region Helpers

        /// <summary>A spin that the wheel's cheat lands on its first slot (cash), run until it is over.</summary>
        private static void SpinOnACashSlot()
        {
            global::Button button = Wheel.Instance.WheelButton;
            // The previous response is kept so that the loop can spot the new answer by reference.
            SpinWheelResponse before = button.LastSpinResponse;
            Wheel.Instance.Cheat = 0;
            Phone.Tap("Button");
            DateTime end = DateTime.UtcNow.AddSeconds(20);
            // Waits on a 20-second wall-clock deadline, running half a second of game time per
            // step, until there is a new answer, the wheel has stopped and taps are accepted.
            while (!(button.LastSpinResponse != before && !Wheel.Instance.IsSpinning && Phone.TakesTaps()) && DateTime.UtcNow < end)
            {
                Engine.Run(0.5f, false);
            }
            // Only the new answer is asserted after the loop; a wheel still spinning at the
            // deadline does not fail the test here.
            Assert.True(button.LastSpinResponse != before, Phone.Screen());
        }

        /// <summary>A player past the tutorial opens the store from the side menu.</summary>
        private static void OpenStore()
        {
            Phone.PlayerPastTheTutorial(true);
            Phone.Tap("StoreButton");
            // The first PriceButton row and accepted taps mark the store as ready.
            Assert.True(Phone.RunUntil(() => Engine.FindActive("PriceButton") != null && Phone.TakesTaps(), 5f), Phone.Screen());
        }

        /// <summary>On the web build, a new Facebook player makes the tutorial's first spin and opens the store.</summary>
        private static void OpenWebStore()
        {
            // The platform is set before the install so that start-up takes the web path; Dispose
            // sets Android back.
            Engine.Platform = RuntimePlatform.WebGLPlayer;
            Phone.FreshInstallUpToTheChoice();
            Phone.Tap("LoginButton");
            // The Facebook login lands in the main level with the tutorial at BeforeBasicGame, so
            // the tutorial's first spin is still to come.
            Assert.True(Phone.RunUntil(() => Phone.InMainLevel() && TutorialManager.Instance.CurrentState == TutorialManager.TutorialState.BeforeBasicGame, Phone.LoginSeconds), Phone.Screen());
            Phone.FirstSpin();
            Assert.True(Phone.RunUntil(Phone.TakesTaps, 10f), Phone.Screen());
            Phone.Tap("StoreButton");
            Assert.True(Phone.RunUntil(() => Engine.FindActive("PriceButton") != null && Phone.TakesTaps(), 5f), Phone.Screen());
        }

        /// <summary>The texts of that part of each row of the open store, top to bottom.</summary>
        private static string[] StoreTexts(string part)
        {
            // Keys are paths of the texts on screen, and a row's part is a key under
            // "PremiumStore/" ending in "/" plus the part, such as
            // "PremiumStore/Spins/PremiumStoreItemPrefab(Clone)/Amount".
            return Engine.ScreenTexts().Where(t => t.Key.StartsWith("PremiumStore/") && t.Key.EndsWith("/" + part)).Select(t => t.Value).ToArray();
        }

        #endregion
    }
}
