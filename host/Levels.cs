using System;
using System.Collections.Generic;
using MideRel.Textures;
using UnityEngine;
using UnityStandIn;
using Object = UnityEngine.Object;

namespace Host
{
    /// <summary>
    /// The game's two scenes, written as code: each builder creates the root objects of its level, as Unity's scene
    /// file would. The engine stand-in fills every serialized field that is left null with the level's object of
    /// that type (or a blank placeholder), so a builder adds the real objects and sets by hand only what the
    /// player's jobs need (a button's target, a list).
    /// </summary>
    public static partial class Levels
    {
        #region Constants

        /// <summary>The preloader scene: loading bar, login choice, login to the game server.</summary>
        public const int PreloaderLevel = 0;

        /// <summary>The main scene: the wheel, the islands, the HUD and the menus.</summary>
        public const int MainLevel = 1;

        public const string MainCameraTag = "MainCamera";

        /// <summary>
        /// The components a script finds with GetComponent on its own object, which the scene put beside it (the
        /// script's Awake or Start reads them).
        /// </summary>
        private static readonly Dictionary<Type, Type[]> Companions = new Dictionary<Type, Type[]>
        {
            { typeof(ActionPopup), new[] { typeof(MoveTween) } },
            { typeof(ClaimBar), new[] { typeof(ValueToTween) } },
            { typeof(FadingPopup), new[] { typeof(GUIFader) } },
            { typeof(FlyingStar), new[] { typeof(ValueToTween) } },
            { typeof(MessagePopup), new[] { typeof(ValueToTween) } },
            { typeof(Popup), new[] { typeof(MeshRenderer), typeof(tk2dSprite) } },
            { typeof(AtlasManager), new[] { typeof(MeshFilter), typeof(JBTextureAtlasMonoHelper) } },
            { typeof(AudioManager), new[] { typeof(AudioSource) } },
            { typeof(CameraManager), new[] { typeof(Animation) } },
            { typeof(CameraResolutionManager), new[] { typeof(Camera) } },
            { typeof(CameraShake), new[] { typeof(Shaker) } },
            { typeof(CannonAnimations), new[] { typeof(Animation), typeof(MoveTween) } },
            { typeof(CashKingBar), new[] { typeof(MoveTween) } },
            { typeof(ClaimMenu), new[] { typeof(ValueToTween) } },
            { typeof(DailySpin), new[] { typeof(Animation) } },
            { typeof(EnterPirateNamePopup), new[] { typeof(GUIFader) } },
            { typeof(ExitPopup), new[] { typeof(GUIFader) } },
            { typeof(FinishIslandFxObject), new[] { typeof(GUIScaler) } },
            { typeof(FireworksAudioManager), new[] { typeof(AudioSource) } },
            { typeof(GUIManager), new[] { typeof(ValueToTween) } },
            { typeof(GoldBucket), new[] { typeof(Animation), typeof(ValueToTween) } },
            { typeof(InvitePopup), new[] { typeof(GUIFader) } },
            { typeof(IslandNameView), new[] { typeof(ScaleTween) } },
            { typeof(IslandShop), new[] { typeof(BoxCollider), typeof(ValueToTween), typeof(DraggbleUI) } },
            { typeof(SideMenu), new[] { typeof(BoxCollider), typeof(ValueToTween), typeof(DraggbleUI), typeof(MoveTween) } },
            { typeof(SpinBar), new[] { typeof(ValueToTween) } },
            { typeof(SpinPromotionPopup), new[] { typeof(GUIFader), typeof(TimeCounter) } },
            { typeof(StealCashKingAvatar), new[] { typeof(MoveTween) } },
            { typeof(TokenCountdown), new[] { typeof(GUIFader) } },
        };

        /// <summary>
        /// The services of level 0. Level 1 holds them too, for those that are not kept across levels (those that
        /// are kept are made again only when missing).
        /// </summary>
        private static readonly Type[] Services =
        {
            typeof(CKMClient),
            typeof(PreloginManager),
            typeof(ResourceManager),
            typeof(IncentiveManager),
            typeof(PirateKings.Managers.GoogleAnalytics.GoogleAnalytics),
            typeof(AppsFlyerTrackerCallbacks),
            typeof(FacebookProxy),
            typeof(MideRel.FacebookConnector.Utils.JellyFacebookSettings),
            typeof(UserTrackingManager),
            typeof(ErrorReportingManager),
            typeof(ClientSideNotifications),
        };

        #endregion

        #region Public Methods

        /// <summary>Registers the builders of the levels with the engine, and the page a web build runs in.</summary>
        public static void Register()
        {
            Engine.RegisterLevel(PreloaderLevel, BuildPreloaderLevel);
            Engine.RegisterLevel(MainLevel, BuildMainLevel);
            Engine.RegisterLevel(StressTestLevel, BuildStressTestLevel);
            Engine.RegisterLevel(PrototypesLevel, BuildPrototypesLevel);
            // A web build runs in its page, whose script talks to Facebook.
            Engine.WebPage = PirateKings.Managers.Helpers.RuntimePlatformHelper.IsWeb ? Facebook.Unity.WebPage.Call : (Action<string, object[]>)null;
        }

        #endregion

        #region Helpers

        /// <summary>A root object holding those components, in that order.</summary>
        private static GameObject Root(string name, params Type[] components)
        {
            GameObject go = new GameObject(name);
            foreach (Type type in components)
            {
                go.AddComponent(type);
            }
            return go;
        }

        /// <summary>A child object holding those components, in that order.</summary>
        private static GameObject Child(GameObject parent, string name, params Type[] components)
        {
            GameObject go = Root(name, components);
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        /// <summary>
        /// A root object named after the singleton type holding it, unless one is alive already (a singleton an
        /// earlier level kept with DontDestroyOnLoad).
        /// </summary>
        private static GameObject Singleton(Type type)
        {
            Object alive = Object.FindObjectOfType(type);
            if (alive != null)
            {
                return ((Component)alive).gameObject;
            }
            GameObject go = Root(type.Name, CompanionsOf(type));
            go.AddComponent(type);
            return go;
        }

        /// <summary>A child holding a script and the components its own code looks for beside it.</summary>
        private static GameObject Part(GameObject parent, string name, Type type)
        {
            GameObject go = Child(parent, name, CompanionsOf(type));
            go.AddComponent(type);
            return go;
        }

        /// <summary>The companions of the type and of its base types, those of the base first.</summary>
        private static Type[] CompanionsOf(Type type)
        {
            List<Type> all = new List<Type>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                Type[] companions;
                if (Companions.TryGetValue(t, out companions))
                {
                    all.InsertRange(0, companions);
                }
            }
            return all.ToArray();
        }

        /// <summary>Each of those singletons, on an object of its own.</summary>
        private static void Singletons(params Type[] types)
        {
            foreach (Type type in types)
            {
                Singleton(type);
            }
        }

        /// <summary>
        /// An object that stands for a prefab the scene refers to: switched off, so that only its copies (made with
        /// Instantiate and switched on by their users) take part in the game.
        /// </summary>
        private static GameObject Prefab(GameObject parent, string name, params Type[] components)
        {
            GameObject go = Child(parent, name, components);
            go.SetActive(false);
            return go;
        }

        /// <summary>
        /// A player's avatar as the scene builds it: the picture and flag are meshes whose UVs the atlas sets (so
        /// each has a MeshFilter beside its renderer), with the frame, rank text, crown and ribbon.
        /// </summary>
        private static GameObject Avatar(GameObject parent, string name)
        {
            GameObject avatar = Child(parent, name, typeof(ScaleTween), typeof(PlayerAvatar));
            Child(avatar, "ProfilePicture", typeof(MeshFilter), typeof(MeshRenderer));
            Child(avatar, "FlagTexture", typeof(MeshFilter), typeof(MeshRenderer));
            Child(avatar, "Frame", typeof(MeshFilter), typeof(MeshRenderer));
            Child(avatar, "Crown", typeof(MeshRenderer), typeof(tk2dSprite));
            return avatar;
        }

        /// <summary>A camera; the one tagged MainCamera is Camera.main.</summary>
        private static GameObject CameraObject(string name, bool isMain)
        {
            GameObject go = Root(name, typeof(Camera));
            if (isMain)
            {
                go.tag = MainCameraTag;
            }
            return go;
        }

        #endregion
    }
}
