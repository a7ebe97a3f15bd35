using PirateKings.Debug.AdminPanel.Common;
using PirateKings.Debug.AdminPanel.PreloginScene;
using PirateKings.Managers.Analytics;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Level 0, the preloader scene: the loading screen (camera, canvas, loading bar, the two preloader views),
    /// Preloader and GameMidLoad, the popup manager, the prelogin admin panel, and the singletons the start-up and
    /// the login read (the server client and the services that outlive the scene among them).
    /// </summary>
    public static partial class Levels
    {
        #region Level 0

        private static void BuildPreloaderLevel()
        {
            // Services first: the server client and the prelogin data outlive the scene (DontDestroyOnLoad). The
            // Facebook proxy shares the client's object (whose copy in a later level CKMClient removes whole), so
            // the login's publish permissions still hold in the main level, for its Open Graph posts.
            Singleton(typeof(CKMClient)).AddComponent<FacebookProxy>();
            Singletons(Services);

            // The preloader's cameras: the tk2d one draws the loading screen, the loading camera is dropped by
            // GameMidLoad once the main scene shows.
            GameObject preloaderCamera = CameraObject("PreloaderCamera", true);
            preloaderCamera.AddComponent<tk2dCamera>();
            CameraObject("LoadingCamera", false);

            // The loading screen: a canvas whose group fades it out, the view with the login buttons, the view
            // without them, and the loading bar with its text.
            GameObject canvas = Root("PreloaderCanvas", typeof(RectTransform), typeof(Canvas), typeof(CanvasGroup));
            Child(canvas, "PreloaderViewNoButtons", typeof(RectTransform));
            GameObject withButtons = Child(canvas, "PreloaderViewWithButtons", typeof(RectTransform));
            GameObject loadingBar = Child(canvas, "LoadingBar", typeof(RectTransform), typeof(UILoadingBar), typeof(ValueToTween));
            Child(loadingBar, "Fill", typeof(RectTransform));
            Child(loadingBar, "Text", typeof(RectTransform), typeof(Text));

            // The update button of an outdated client opens the store page.
            Child(preloaderCamera, "UpdateButton", typeof(tk2dSprite), typeof(PreloaderUpdateButton));

            Root("Preloader", typeof(Preloader));
            GameObject gameMidLoad = Root("GameMidLoad", typeof(GameMidLoad));

            // The view with buttons: play on this device, or log in with Facebook (GameMidLoad does either).
            Button(withButtons, "PreloaderPlayButton", gameMidLoad, "ClickedPlay", preloaderCamera);
            Button(withButtons, "PreloaderFacebookButton", gameMidLoad, "ClickedFB", preloaderCamera);
            Root("TemplatePopupManager", typeof(TemplatePopupManager));
            Root("WebReferralManager", typeof(WebReferralManager));

            // The prelogin admin panel (it removes itself unless the client talks to a development server).
            GameObject admin = Child(canvas, "AdminPanel", typeof(RectTransform), typeof(MasterAdminController));
            Child(admin, "OpenPanelButtonText", typeof(RectTransform), typeof(Text));
            GameObject panel = Child(admin, "Panel", typeof(RectTransform));
            panel.SetActive(false);
            Child(panel, "ChangeServerAdminPanel", typeof(RectTransform), typeof(ChangeServerAdminPanel));
            Child(panel, "ChangeFacebookIdAdminPanel", typeof(RectTransform), typeof(ChangeFacebookIdAdminPanel));
            Child(panel, "FacebookDebugPanel", typeof(RectTransform), typeof(FacebookDebugPanel));
            Child(panel, "ServerDebugAdminPanel", typeof(RectTransform), typeof(ServerDebugAdminPanel));
            Child(panel, "LocalNotificationTestPanel", typeof(RectTransform), typeof(LocalNotificationTestPanel));

            // What the services and the admin panel need of the scene, each in a file of its own.
            WirePreloaderServices();
            WirePreloaderAdmin();
        }

        static partial void WirePreloaderServices();
        static partial void WirePreloaderAdmin();

        /// <summary>A raycast button of the preloader that sends a function to a target when released on it.</summary>
        private static void Button(GameObject parent, string name, GameObject target, string functionName, GameObject raycaster)
        {
            GameObject go = Child(parent, name, typeof(PreloaderButton));
            Child(go, "Sprites", typeof(MeshRenderer), typeof(tk2dSprite));
            PreloaderButton button = go.GetComponent<PreloaderButton>();
            button.Target = target;
            button.FunctionName = functionName;
            button.Raycaster = raycaster.GetComponent<Camera>();
        }

        #endregion
    }
}
