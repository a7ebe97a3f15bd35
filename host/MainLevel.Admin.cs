using System.Reflection;
using PirateKings.Debug.AdminPanel.Common;
using PirateKings.Debug.AdminPanel.MainScene;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The main-scene admin panel's controls, as the scene's inspector wired them: the secret key, the buttons of
    /// MainAdminPanel, the day-night, system-info and preloader panels, the button that hides the admin canvas for a
    /// while, and the button that shows the reset popup.
    /// </summary>
    public static partial class Levels
    {
        #region Constants

        /// <summary>Seconds the admin panel stays hidden (a clear view for a screenshot).</summary>
        private const float AdminHideSeconds = 5f;

        #endregion

        #region Level 1

        static partial void WireAdmin()
        {
            GameObject canvas = GameObject.Find("MainAdminCanvas");
            MainAdminPanel main = canvas.GetComponentInChildren<MainAdminPanel>(true);
            GameObject panel = main.transform.Find("Panel").gameObject;
            OpenPanelButton(main.gameObject, "AdminButton", main.OnOpenAdminPanel);
            Child(panel, "SecretKeyInputField", typeof(RectTransform), typeof(InputField));
            AdminControls(panel, main);

            // The day-night test: a test toggle and the hour slider (the game's own, dragged along its handle).
            DayNightDebugPanel dayNight = Child(panel, "DayNightDebugPanel", typeof(RectTransform), typeof(DayNightDebugPanel)).GetComponent<DayNightDebugPanel>();
            GameObject dayNightPanel = SubPanel(dayNight, "DayNightDebugPanelButton", dayNight.OnChangePanelState);
            Child(dayNightPanel, "SliderTextValueText", typeof(RectTransform), typeof(Text));
            AdminControls(dayNightPanel, dayNight);
            Slider hour = Child(dayNightPanel, "TestHourSlider", typeof(BoxCollider), typeof(Slider)).GetComponent<Slider>();
            Child(hour.gameObject, "Handle", typeof(MeshRenderer), typeof(tk2dSprite));
            hour.OnSliderPercentChange += value => dayNight.SetTestHour(hour);

            // The device's information.
            SystemInfoDebugPanel systemInfo = Child(panel, "SystemInfoDebugPanel", typeof(RectTransform), typeof(SystemInfoDebugPanel)).GetComponent<SystemInfoDebugPanel>();
            Child(SubPanel(systemInfo, "SystemInfoDebugPanelButton", systemInfo.OnChangePanelState), "SystemInfoText", typeof(RectTransform), typeof(Text));

            // The delayed textures of the preloader.
            GameObject preloaderObject = Child(panel, "PreloaderAdminPanel", typeof(RectTransform), typeof(PreloaderAdminPanel));
            PreloaderAdminPanel preloader = preloaderObject.GetComponent<PreloaderAdminPanel>();
            OpenPanelButton(preloaderObject, "PreloaderAdminPanelButton", preloader.OnOpenAdminPanel);
            GameObject preloaderPanel = Child(preloaderObject, "Panel", typeof(RectTransform));
            preloaderPanel.SetActive(false);
            AdminToggle(preloaderPanel, "DelayedTextureUtilsToggle", "Delayed textures", preloader.ChangeTextureUtilsToDelayed);

            // Hiding the panel for a while, from a script on the canvas that stays active meanwhile.
            TemporarilyHide hide = canvas.AddComponent<TemporarilyHide>();
            SetSerializedField(hide, "_objectToHide", main.gameObject);
            SetSerializedField(hide, "_defaultHideTime", AdminHideSeconds);
            AdminButton(panel, "HideButton", "Hide", hide.StartHiding);

            // The reset popup, which also switches the wheel cheat; its confirm resets the player, its cancel closes it.
            AdminButton(panel, "ResetButton", "Reset", () => GUIManager.Instance.ShowResetPopup());
            GameObject messagePopup = GameObject.Find("MessagePopup");
            PopupButton(messagePopup, "ConfirmButton", "ConfirmAction");
            PopupButton(messagePopup, "CancelButton", "CancelClicked");

            // The effect and decoration scripts of the scene.
            BuildEffects();
        }

        #endregion

        #region Admin helpers

        /// <summary>Sets a script's private serialized field, as the scene's saved value would.</summary>
        private static void SetSerializedField(Component script, string field, object value)
        {
            script.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(script, value);
        }

        #endregion
    }
}
