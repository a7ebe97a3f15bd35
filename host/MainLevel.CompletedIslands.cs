using UnityEngine;

namespace Host
{
    /// <summary>
    /// Level 1's completed islands: the map's pirate bar, the pirate shop's five pirates (each sends its press to
    /// itself, as the scene's button does), and the claim menu's button.
    /// </summary>
    public static partial class Levels
    {
        #region Constants

        /// <summary>Pirates a completed island holds (CompletedIslandsDataManager.MAX_UPGRADE_LEVEL).</summary>
        private const int PirateButtonCount = 5;

        #endregion

        #region Level 1: completed islands

        static partial void WireCompletedIslands()
        {
            GameObject map = GameObject.Find("GUIManager/IslandMapPopup/IslandMap");
            Child(map, "PirateBar", typeof(BoxCollider), typeof(PirateBar));
            GameObject shop = GameObject.Find("GUIManager/IslandMapPopup/IslandMap/PirateShop");
            shop.AddComponent<GUIFader>();
            PirateShop pirateShop = shop.GetComponent<PirateShop>();
            for (int i = 0; i < PirateButtonCount; i++)
            {
                GameObject pirate = Button(shop, "PirateButton" + (i + 1), typeof(UIButton), null, "OnPressed");
                pirate.GetComponent<UIButton>().Target = pirate;
                pirateShop.Buttons.Add(pirate.AddComponent<PirateShopItem>());
            }

            GameObject claimMenu = GameObject.Find("ClaimMenu");
            Button(claimMenu, "ClaimButton", typeof(DynamicButton), claimMenu, "OnPressClaimButton").AddComponent<ScaleAnimation>();
        }

        #endregion
    }
}
