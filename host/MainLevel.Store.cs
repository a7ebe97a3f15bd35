using UnityEngine;

namespace Host
{
    /// <summary>
    /// Level 1's store, purchases and offers: the side menu's store button, the spin bar (a button to the spin
    /// store), the premium store's tabs, icons and
    /// the item it lists with its price button, the top menu's fold, the message popup's purchase button, the
    /// promotional popup and icon, the rewarded video's popup, and the first-time message hidden until the tutorial shows it.
    /// </summary>
    public static partial class Levels
    {
        #region Level 1: Store

        /// <summary>Where the top menu's fold sits: the room of five store rows.</summary>
        private const float ScrollFoldY = -560f;

        static partial void WireStore()
        {
            // The side menu's store button opens the spin store.
            GameObject sideMenu = GameObject.Find("SideMenu");
            SideMenuButton storeButton = SideMenuButtonObject(sideMenu, "StoreButton");
            storeButton.Receiver = sideMenu;
            storeButton.Function = "ButtonClickStore";

            // The spin bar is a button too: past the tutorial it opens the spin store.
            GameObject spinBar = GameObject.Find("SpinBar");
            spinBar.AddComponent<BoxCollider>();
            UIButton spinBarButton = spinBar.AddComponent<UIButton>();
            spinBarButton.Target = spinBar;
            spinBarButton.Function = "OpenCashPremiumShop";

            // The store's tabs (each releases the other) switch between the cash and the spin rows; the balance
            // icons (placed beside the balance by their sprite's size), the balance's colours and the listed item:
            // its price button sends Purchase to the item.
            GameObject store = GameObject.Find("PremiumStore");
            TopButton cashTab = TabButton(store, "CashButton", "ShowCashStore");
            TopButton spinsTab = TabButton(store, "SpinsButton", "ShowSpinStore");
            cashTab.ConnectedButtons = new[] { spinsTab };
            spinsTab.ConnectedButtons = new[] { cashTab };
            Child(store, "CashIcon", typeof(MeshRenderer), typeof(tk2dSprite));
            Child(store, "SpinsIcon", typeof(MeshRenderer), typeof(tk2dSprite));
            PremiumStore premiumStore = store.GetComponent<PremiumStore>();
            premiumStore.SpinBalanceTopColor = premiumStore.SpinBalanceBotColor = premiumStore.SpinBalanceOutlineColor = Color.white;
            premiumStore.CashBalanceTopColor = premiumStore.CashBalanceBotColor = premiumStore.CashBalanceOutlineColor = Color.yellow;
            GameObject item = Prefab(store, "PremiumStoreItemPrefab", typeof(PremiumStoreItem));
            Button(item, "PriceButton", item, "Purchase");

            // The top menu that shows the store: its fold sits at the bottom of the list's room (the rows of a
            // list below it are hidden) and holds the footer's button, which closes the menu.
            GameObject topMenu = GameObject.Find("TopMenu");
            GameObject fold = GameObject.Find("TopMenu/ScrollFold");
            fold.transform.localPosition = new Vector3(0f, ScrollFoldY, 0f);
            Button(fold, "FooterCloseButton", topMenu, "Close");

            // The message popup's purchase button (out of spins, out of cash) confirms the popup; its own text (not
            // a button's) and its amount's colours are the scene's.
            GameObject messagePopup = GameObject.Find("GUIManager/MessagePopup");
            Button(Child(messagePopup, "PurchaseContainer"), "PurchaseButton", messagePopup, "ConfirmAction");
            MessagePopup popup = messagePopup.GetComponent<MessagePopup>();
            popup.Text = Child(messagePopup, "MessageText", typeof(exSpriteFont)).GetComponent<exSpriteFont>();
            popup.SpinTextColor = popup.SpinOutlineColor = Color.white;
            popup.CashTextTopColor = popup.CashTextBotColor = popup.CashOutlineColor = Color.yellow;

            // The promotional popup, hidden until a promotion shows: the server's two pictures, the button (which
            // runs the promotion's action) and the close button.
            GameObject imagePopup = Part(GameObject.Find("GUIManager"), "ImagePopup", typeof(ImagePopup));
            imagePopup.SetActive(false);
            ImagePopup promotion = imagePopup.GetComponent<ImagePopup>();
            promotion.Content = Child(imagePopup, "PromoContent", typeof(tk2dSpriteFromTexture)).GetComponent<tk2dSpriteFromTexture>();
            promotion.Button = Button(imagePopup, "PromoButton", imagePopup, "Clicked").AddComponent<tk2dSpriteFromTexture>();
            promotion.CloseButton = Button(imagePopup, "PromoCloseButton", imagePopup, "Close").GetComponent<UIButton>();

            // The promotion's icon, hidden until the login's promotion shows it; a tap opens its store.
            Child(GameObject.Find("GUIManager"), "PromoIcon", typeof(BoxCollider), typeof(PromotionalIcon)).SetActive(false);

            // The tutorial's first-time message waits hidden until the tutorial shows it (until then its check of
            // every tap would take the taps of a player past the tutorial).
            Child(GameObject.Find("TutorialAssets"), "FirstTimeMessage", typeof(BoxCollider), typeof(FirstTimeMessage)).SetActive(false);

            // The rewarded video's popup: its confirm button with its own label (the popup sets its function and
            // text) and its close button.
            GameObject spinPromotion = GameObject.Find("SpinPromotionPopup");
            GameObject confirm = Child(spinPromotion, "ConfirmButton", typeof(BoxCollider), typeof(DynamicButton));
            confirm.GetComponent<DynamicButton>().Target = spinPromotion;
            confirm.GetComponent<DynamicButton>().Text = Child(confirm, "ButtonLabel", typeof(exSpriteFont)).GetComponent<exSpriteFont>();
            Button(spinPromotion, "CloseButton", spinPromotion, "CloseClicked");
        }

        /// <summary>A tab of the store, which sends the function to the store.</summary>
        private static TopButton TabButton(GameObject store, string name, string function)
        {
            TopButton tab = Child(store, name, typeof(BoxCollider), typeof(TopButton)).GetComponent<TopButton>();
            Child(tab.gameObject, "Text", typeof(exSpriteFont));
            tab.Target = store;
            tab.Function = function;
            return tab;
        }

        /// <summary>A side menu button: its sprite shrinks and tints while pressed.</summary>
        private static SideMenuButton SideMenuButtonObject(GameObject parent, string name)
        {
            return Child(parent, name, typeof(BoxCollider), typeof(MeshRenderer), typeof(tk2dSprite), typeof(ValueToTween),
                typeof(SideMenuButton)).GetComponent<SideMenuButton>();
        }

        #endregion
    }
}
