using UnityEngine;

namespace Host
{
    /// <summary>
    /// Level 1's completed islands: the pirate shop's five pirates (each sends its press to
    /// itself, as the scene's button does), the claim menu's button, and the locked bucket's button that tells where the feature unlocks.
    /// The map, its pirate shop and the locked-feature notice start hidden, as in the scene, until the game shows them;
    /// the prefab of the map's scrollable island stays switched off.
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
            GameObject popup = GameObject.Find("GUIManager/IslandMapPopup");
            Child(popup, "MapTitle", typeof(exSpriteFont), typeof(GUIFader), typeof(MapTitle));
            Button(popup, "BucketLockButton", typeof(DynamicButton), popup, "ShowLockedFeaturePopup");
            Child(popup, "LockedPopup", typeof(GUIFader)).SetActive(false);
            GameObject shop = GameObject.Find("GUIManager/IslandMapPopup/IslandMap/PirateShop");
            shop.AddComponent<GUIFader>();
            Child(shop, "PirateSlot", typeof(MeshRenderer), typeof(tk2dSprite), typeof(PirateSlot));
            shop.SetActive(false);
            PirateShop pirateShop = shop.GetComponent<PirateShop>();
            for (int i = 0; i < PirateButtonCount; i++)
            {
                GameObject pirate = Button(shop, "PirateButton" + (i + 1), typeof(UIButton), null, "OnPressed");
                pirate.GetComponent<UIButton>().Target = pirate;
                pirateShop.Buttons.Add(pirate.AddComponent<PirateShopItem>());
            }

            // The prefab of the map's scrollable island, switched off as the scene's prefabs are: its sprite, its name
            // and daily rate (each with its fader), its lock, its line and the places of its pirates. Its parts bear
            // names of their own, so that no other script's field of the same name is joined to them.
            GameObject tile = Prefab(GameObject.Find("CompletedIslandGUIManager"), "IslandMapScrollableItemPrefab",
                typeof(BoxCollider), typeof(MeshRenderer), typeof(tk2dSprite), typeof(IslandMapScrollableItem));
            IslandMapScrollableItem item = tile.GetComponent<IslandMapScrollableItem>();
            item.Name = Child(tile, "IslandName", typeof(exSpriteFont), typeof(GUIFader)).GetComponent<exSpriteFont>();
            item.CashRateText = Child(tile, "IslandCashRate", typeof(exSpriteFont), typeof(GUIFader)).GetComponent<exSpriteFont>();
            item.Lock = Child(tile, "IslandLock", typeof(MeshRenderer), typeof(tk2dSprite));
            item.Line = Child(tile, "IslandLine", typeof(MapLine)).GetComponent<MapLine>();
            for (int i = 0; i < PirateButtonCount; i++)
            {
                item.PiratePositions.Add(Child(tile, "PiratePosition" + (i + 1)).transform);
            }

            GameObject claimMenu = GameObject.Find("ClaimMenu");
            Button(claimMenu, "ClaimButton", typeof(DynamicButton), claimMenu, "OnPressClaimButton").AddComponent<ScaleAnimation>();
            popup.SetActive(false);
        }

        #endregion
    }
}
