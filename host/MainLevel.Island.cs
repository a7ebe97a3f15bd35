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
            SideMenuButton(sideMenu, "WheelMenuButton", "ButtonClickWheel");
            SideMenuButton(sideMenu, "MyIslandButton", "ButtonClickMyIsland");
            SideMenuButton(sideMenu, "IslandShopButton", "ButtonClickIslandShop");
            SideMenuButton(sideMenu, "DailySlotButton", "ButtonClickDailySlot");
            SideMenuButton(sideMenu, "MapButton", "ButtonClickMap");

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
            // to sail to the next island. The message is hidden until an island is finished.
            GameObject gui = GameObject.Find("GUIManager");
            Button(gui, "WheelNavButton", typeof(NavigationButton), gui, "GoToWheel");
            Button(gui, "IslandNavButton", typeof(NavigationButton), gui, "GoToIsland");
            Button(gui, "SlotNavButton", typeof(NavigationButton), gui, "GoToSlotMachine");
            Button(gui, "MapNavButton", typeof(NavigationButton), gui, "OnMapNavPress");
            GameObject finishedIsland = Part(gui, "FinishedIsland", typeof(GUIFader));
            Button(finishedIsland, "NextIslandButton", typeof(UIButton), gui, "MoveToNextIsland");
            finishedIsland.SetActive(false);
        }

        #endregion
    }
}
