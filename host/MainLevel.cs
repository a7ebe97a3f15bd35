using PirateKings.Debug.AdminPanel.MainScene;
using PirateKings.GUI.Darkbackground;
using PirateKings.Input;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Level 1, the main scene: the cameras, the preloader overlay that fades out once the game is in, the HUD
    /// (cash, stars, the player's name, spins and shields), the game's managers and menus, and the singletons of
    /// the wheel, the islands and the effects. The server client and the other services of level 0 that outlive
    /// their scene are not made again.
    /// </summary>
    public static partial class Levels
    {
        #region Constants

        /// <summary>Shield icons on the HUD and in the profile (GUIManager.UpdateShields shows one per shield).</summary>
        private const int ShieldIconCount = 3;

        /// <summary>The islands the player may steal from after a steal result.</summary>
        private const int StealIslandCount = 3;

        /// <summary>Every layer: the input manager's taps may hit any collider.</summary>
        private const int AllLayers = ~0;

        #endregion

        #region Level 1

        private static void BuildMainLevel()
        {
            BuildMainCameras();
            BuildPreloaderOverlay();
            BuildHud();

            // The services of level 0 that are not kept across levels, and those that are (made again only when
            // missing).
            Singletons(Services);

            // Input: the legacy manager turns taps into OnTouch/OnRelease on the object under the pointer.
            GameObject input = Singleton(typeof(LegacyInputManager));
            input.GetComponent<LegacyInputManager>().TouchLayers = AllLayers;
            Singletons(
                typeof(AndroidInputManager),
                typeof(SwipeManager),
                typeof(TouchKeyboardManager));

            // The game's managers.
            Singletons(
                typeof(GameManager),
                typeof(GUIManager),
                typeof(TransitionManager),
                typeof(TutorialManager),
                typeof(NewsManager),
                typeof(IslandManager),
                typeof(OtherPlayerIslandManager),
                typeof(AttackManager),
                typeof(ShopManager),
                typeof(AudioManager),
                typeof(CameraManager),
                typeof(CameraResolutionManager),
                typeof(AtlasManager),
                typeof(CompletedIslandGUIManager),
                typeof(CompletedIslandsTutorial));

            // The wheel and the slot machine.
            Singletons(
                typeof(Wheel),
                typeof(WheelAnimationManager),
                typeof(SlotMachine),
                typeof(AttackButtons));

            // Menus and popups.
            Singletons(
                typeof(SideMenu),
                typeof(TopMenu),
                typeof(TopRightMenu),
                typeof(InnerMenu),
                typeof(SettingsMenu),
                typeof(Profile),
                typeof(AvatarFlagSelector),
                typeof(AttackMenu),
                typeof(IslandShop),
                typeof(IslandCashCollector),
                typeof(PremiumStore),
                typeof(Leaderboards),
                typeof(NewsMenu),
                typeof(StealMenu),
                typeof(InvitePopup),
                typeof(EnterPirateNamePopup),
                typeof(SpinPromotionPopup),
                typeof(FloatingSpinBottle),
                typeof(ExitPopup),
                typeof(ActionPopup),
                typeof(SpinBar),
                typeof(TokenCountdown),
                typeof(DailySpin),
                typeof(CashKingBar),
                typeof(ClaimMenu),
                typeof(GoldBucket),
                typeof(FinishIslandTreasure),
                typeof(IslandNameView),
                typeof(TopFacebookDisplay),
                typeof(LoadingIcon),
                typeof(DarkBackgrounds),
                typeof(UguiDarkBackgrounds));

            // GUIManager's popups, the flying star and the shield icons (HUD and profile).
            GameObject gui = GameObject.Find("GUIManager");
            Part(gui, "MessagePopup", typeof(MessagePopup));
            Part(gui, "SimpleTextPopup", typeof(SimpleTextPopup));
            Part(gui, "FacebookConnectPopup", typeof(FacebookConnect));
            Part(gui, "PaytablePopup", typeof(PaytablePopup));
            Part(gui, "FlyingStar", typeof(FlyingStar));
            IslandMapWithShop(Part(gui, "IslandMapPopup", typeof(IslandMapPopup)), "IslandMap");
            GameObject nextMap = Part(gui, "NextIslandMapPopupPrefab", typeof(NextIslandMapPopup));
            nextMap.SetActive(false);
            IslandMapWithShop(nextMap, "NextIslandMap");
            GUIManager guiManager = gui.GetComponent<GUIManager>();
            guiManager.Shields = ShieldIcons(GameObject.Find("Hud"));
            GameObject profile = GameObject.Find("Profile");
            profile.GetComponent<Profile>().Shields = ShieldIcons(profile);
            Child(profile, "Scroll", typeof(BoxCollider), typeof(MoveTween));
            Child(profile, "EditorBackground", typeof(ScaleTween));
            GameObject topMenu = GameObject.Find("TopMenu");
            Child(topMenu, "WoodBackground", typeof(MeshRenderer), typeof(tk2dSprite));
            Child(topMenu, "ScrollFold", typeof(BoxCollider), typeof(MeshRenderer), typeof(tk2dSprite), typeof(Resizable3Slice));

            // Parts that their scripts' own code looks into.
            Child(GameObject.Find("LoadingIcon"), "Icon", typeof(MeshRenderer));
            Child(GameObject.Find("EnterPirateNamePopup"), "ErrorTxtBox", typeof(exSpriteFont));
            GameObject claimBar = Part(GameObject.Find("ClaimMenu"), "ClaimBar", typeof(ClaimBar));
            Child(claimBar, "CurrentAmountText", typeof(exSpriteFont), typeof(ValueToTween));
            GameObject islands = GameObject.Find("IslandManager");
            Child(islands, "AttackIslandShallowWater", typeof(MeshRenderer), typeof(ValueToTween));
            IslandManager islandManager = islands.GetComponent<IslandManager>();
            islandManager.PlayerIsland = IslandObject(Child(islands, "PlayerIslandContainer"), "PlayerIsland");
            islandManager.AttackIsland = IslandObject(Child(islands, "ViewIslandContainer"), "AttackIsland");
            GameObject stealIslands = Child(islands, "StealIslandContainer");
            islandManager.StealIslands = new Island[StealIslandCount];
            for (int i = 0; i < StealIslandCount; i++)
            {
                islandManager.StealIslands[i] = IslandObject(stealIslands, "StealIsland" + (i + 1));
            }

            // The players' avatars and the attack list's row.
            Avatar(GameObject.Find("SideMenu"), "PlayerAvatar");
            GameObject attackMenu = GameObject.Find("AttackMenu");
            Avatar(attackMenu, "Avatar");
            GameObject attackItem = Prefab(attackMenu, "AttackItemPrefab", typeof(BoxCollider), typeof(AttackItem));
            Avatar(attackItem, "Avatar");
            Avatar(GameObject.Find("IslandNameView"), "Avatar");
            // The Cash King's avatar moves aside for the steal particles.
            Avatar(GameObject.Find("CashKingBar"), "Avatar").AddComponent<MoveTween>();

            // The world and its effects.
            Singletons(
                typeof(Clouds),
                typeof(CannonAnimations),
                typeof(MapPiratePool),
                typeof(CameraShake),
                typeof(WaterSplash),
                typeof(ConfettiEffect),
                typeof(FXManager),
                typeof(FireworksAudioManager),
                typeof(TreasureChestSequence),
                typeof(StealCashKingAvatar),
                typeof(PremiumStoreFxManager),
                typeof(FinishIslandFxObject),
                typeof(GeneralFxContainer),
                typeof(IslandAvatars),
                typeof(AvatarMaterialContainer),
                typeof(SlotMachineButton));
            GameObject clouds = GameObject.Find("Clouds");
            foreach (string part in new[] { "BackClouds", "FrontClouds", "Ship" })
            {
                Child(Child(clouds, part, typeof(ValueToTween)), "Sprite", typeof(MeshRenderer));
            }
            Root("DayNightManager", typeof(DayNightManager)).GetComponent<DayNightManager>().GradientAmbient = new Gradient();
            GameObject tutorialAssets = Root("TutorialAssets", typeof(TutorialAssets));
            Child(tutorialAssets, "Hand", typeof(MeshRenderer), typeof(GUIFader), typeof(MoveTween));

            // The statistics camera renders the profile's statistics; it switches itself off until needed.
            Root("StatisticsCamera", typeof(Camera), typeof(StatisticsCamera));

            // The main-scene admin panel (development servers only).
            GameObject admin = Root("MainAdminCanvas", typeof(RectTransform), typeof(Canvas));
            GameObject adminPanel = Child(admin, "MainAdminPanel", typeof(RectTransform), typeof(MainAdminPanel));
            Child(adminPanel, "OpenPanelButtonText", typeof(RectTransform), typeof(UnityEngine.UI.Text));
            Child(adminPanel, "Panel", typeof(RectTransform)).SetActive(false);

            // What each part of the game needs of the scene, each in a file of its own (MainLevel.Wheel.cs, ...).
            WireWheel();
            WireAttack();
            WireIsland();
            WireSocial();
            WireCompletedIslands();
            WireSlotMachine();
            WireStore();
            WireProfile();
            WireServices();
            WireAdmin();

            // The message popup waits hidden until its Show switches it on (the wiring above finds it while active).
            GameObject.Find("GUIManager/MessagePopup").SetActive(false);
        }

        static partial void WireWheel();
        static partial void WireAttack();
        static partial void WireIsland();
        static partial void WireSocial();
        static partial void WireCompletedIslands();
        static partial void WireSlotMachine();
        static partial void WireStore();
        static partial void WireProfile();
        static partial void WireServices();
        static partial void WireAdmin();

        /// <summary>
        /// An island map with its collider (it takes the drags), its ship, its pirate bar (its own button, hidden
        /// until the map shows it), its pirate shop and the shop's price text.
        /// </summary>
        private static void IslandMapWithShop(GameObject parent, string name)
        {
            GameObject map = Part(parent, name, typeof(IslandMap));
            map.AddComponent<BoxCollider>();
            Child(map, "Ship", typeof(Animation));
            GameObject pirateBar = Child(map, "PirateBar", typeof(BoxCollider), typeof(PirateBar));
            pirateBar.GetComponent<PirateBar>().Button = pirateBar;
            pirateBar.SetActive(false);
            GameObject shop = Part(map, "PirateShop", typeof(PirateShop));
            Child(shop, "PriceText", typeof(exSpriteFont));
        }

        /// <summary>
        /// An island: the script, its shield with the shield's mesh and cracks, the cash text popped over it
        /// (hidden until a steal shows it) and its ground, which takes the island's skin.
        /// </summary>
        private static Island IslandObject(GameObject parent, string name)
        {
            GameObject island = Part(parent, name, typeof(Island));
            GameObject shield = Child(island, "Shield", typeof(Shield));
            Child(shield, "ShieldObject", typeof(MeshRenderer));
            Child(shield, "Cracks", typeof(MeshRenderer));
            GameObject cash = Child(island, "Cash", typeof(IslandCashText));
            Child(cash, "Text", typeof(exSpriteFont));
            cash.SetActive(false);
            Child(island, "Ground", typeof(MeshRenderer));
            return island.GetComponent<Island>();
        }

        /// <summary>The shield icons under a parent, all hidden until the player's shields are known.</summary>
        private static tk2dSprite[] ShieldIcons(GameObject parent)
        {
            tk2dSprite[] icons = new tk2dSprite[ShieldIconCount];
            for (int i = 0; i < icons.Length; i++)
            {
                GameObject icon = Child(parent, "Shield" + (i + 1), typeof(MeshRenderer), typeof(tk2dSprite));
                icon.SetActive(false);
                icons[i] = icon.GetComponent<tk2dSprite>();
            }
            return icons;
        }

        /// <summary>The world camera (Camera.main, moved by CameraManager) and the tk2d camera of the HUD.</summary>
        private static void BuildMainCameras()
        {
            CameraObject("MainCamera", true).AddComponent<MoveTween>();
            CameraObject("GUICamera", false).AddComponent<tk2dCamera>();
        }

        /// <summary>
        /// The preloader's look, kept over the main scene until GameMidLoad.Show fades it out and removes it: its
        /// canvas and cameras. The Preloader it refers to stays switched off here.
        /// </summary>
        private static void BuildPreloaderOverlay()
        {
            CameraObject("PreloaderCamera", false);
            CameraObject("LoadingCamera", false);
            GameObject canvas = Root("PreloaderCanvas", typeof(RectTransform), typeof(Canvas), typeof(CanvasGroup));
            Child(canvas, "PreloaderViewNoButtons", typeof(RectTransform));
            Child(canvas, "PreloaderViewWithButtons", typeof(RectTransform)).SetActive(false);
            Root("Preloader", typeof(Preloader)).SetActive(false);
            Root("GameMidLoad", typeof(GameMidLoad));
            Root("PopupCanvas", typeof(RectTransform), typeof(Canvas));
            Root("TemplatePopupManager", typeof(TemplatePopupManager));
        }

        /// <summary>The HUD texts the login fills: the cash counter, the stars and the shield icons.</summary>
        private static void BuildHud()
        {
            GameObject hud = Root("Hud");
            Child(hud, "TopMenuCash", typeof(exSpriteFont), typeof(Shaker), typeof(TopBarCash));
            Child(hud, "TopMenuStars", typeof(exSpriteFont));
        }

        #endregion
    }
}
