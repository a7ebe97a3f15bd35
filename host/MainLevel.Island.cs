using UnityEngine;

namespace Host
{
    /// <summary>
    /// Level 1, the player's own island: the side menu's buttons to the views, the island shop's row and item
    /// prefabs, and the finished-island message with its button to the next island.
    /// </summary>
    public static partial class Levels
    {
        #region Level 1: island

        static partial void WireIsland()
        {
            // The side menu's buttons send their function to the side menu.
            GameObject sideMenu = GameObject.Find("SideMenu");
            MenuButton(sideMenu, "WheelMenuButton", "ButtonClickWheel");
            MenuButton(sideMenu, "MyIslandButton", "ButtonClickMyIsland");
            MenuButton(sideMenu, "IslandShopButton", "ButtonClickIslandShop");
            MenuButton(sideMenu, "DailySlotButton", "ButtonClickDailySlot");
            MenuButton(sideMenu, "MapButton", "ButtonClickMap");

            // The shop's prefabs lie under a switched-off holder, so that their copies are on once the shop
            // places them in its rows.
            GameObject prefabs = Child(GameObject.Find("IslandShop"), "Prefabs");
            prefabs.SetActive(false);
            Child(prefabs, "ShopLinePrefab", typeof(ShopLine));
            GameObject shopItem = Child(prefabs, "ShopItemPrefab", typeof(BoxCollider), typeof(ValueToTween), typeof(ShopItem));
            Child(shopItem, "Item", typeof(MeshRenderer), typeof(tk2dSprite));
            ShopItem item = shopItem.GetComponent<ShopItem>();
            item.DefaultTextColor = Color.white;
            item.SpecialTextColor = Color.yellow;
            item.DisabledColor = Color.gray;

            // The star of a built item flies to the counter along its curve.
            GameObject.Find("FlyingStar").GetComponent<FlyingStar>().TweenEffect = AnimationCurve.Linear(0f, 0f, 1f, 1f);

            // The navigation buttons ask GUIManager for their view; the finished-island message's button asks it
            // to sail to the next island.
            GameObject gui = GameObject.Find("GUIManager");
            NavButton(gui, "WheelNavButton", "GoToWheel");
            NavButton(gui, "IslandNavButton", "GoToIsland");
            NavButton(gui, "SlotNavButton", "GoToSlotMachine");
            NavButton(gui, "MapNavButton", "OnMapNavPress");
            GameObject finished = Part(gui, "FinishedIsland", typeof(GUIFader));
            GameObject nextIsland = Child(finished, "NextIslandButton", typeof(BoxCollider), typeof(UIButton));
            Target(nextIsland.GetComponent<UIButton>(), gui, "MoveToNextIsland");
        }

        /// <summary>A button of the side menu that sends that function to the menu.</summary>
        private static void MenuButton(GameObject sideMenu, string name, string function)
        {
            GameObject go = Child(sideMenu, name, typeof(BoxCollider), typeof(MeshRenderer), typeof(tk2dSprite),
                typeof(ValueToTween), typeof(SideMenuButton));
            SideMenuButton button = go.GetComponent<SideMenuButton>();
            button.Receiver = sideMenu;
            button.Function = function;
        }

        /// <summary>A navigation button of GUIManager that sends that function to it.</summary>
        private static void NavButton(GameObject gui, string name, string function)
        {
            GameObject go = Child(gui, name, typeof(BoxCollider), typeof(NavigationButton));
            Target(go.GetComponent<NavigationButton>(), gui, function);
        }

        /// <summary>A button that sends that function to the target.</summary>
        private static void Target(UIButton button, GameObject target, string function)
        {
            button.Target = target;
            button.Function = function;
        }

        #endregion
    }
}
