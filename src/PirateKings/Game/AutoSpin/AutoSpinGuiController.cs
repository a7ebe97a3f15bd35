/*
 * Keeps the auto-spin toggle button in step with AutoSpinController. Awake subscribes only to the
 * controller's setup event. Island changes are followed, and the button refreshed, only after
 * setup has filled in the server values. Below the minimum island the button is dimmed and not
 * interactive, and its value always mirrors the saved user toggle. When the feature flag is off,
 * the button is left untouched.
 */
using MideRel;
using UnityEngine;


namespace PirateKings.Game.AutoSpin
{
    /// <summary>
    /// Handles auto spin related gui stuff like toggle '(auto)spin' button, info label etc.
    /// </summary>
    public class AutoSpinGuiController : MonoBehaviour
    {
        private const float ENABLED_BUTTON_ALPHA = 1.0f;
        /// <summary>
        /// Alpha for the button while the island level is still too low.
        /// </summary>
        private const float DISABLED_BUTTON_ALPHA = 0.45f;

        [SerializeField] private ToggleButton _autoSpinToggleButton;

        protected void Awake()
        {
            JellyServiceLocator.AutoSpinController.SetupCompleteEvent += AutoSpinControllerOnSetupCompleteEvent;
        }

        private void AutoSpinControllerOnSetupCompleteEvent()
        {
            // Remove-then-add keeps one subscription if setup completes more than once.
            JellySingletonHolder<ICKMClient, CKMClient>.Instance.OnPlayerIslandChanged -= OnPlayerIslandChanged;
            JellySingletonHolder<ICKMClient, CKMClient>.Instance.OnPlayerIslandChanged += OnPlayerIslandChanged;

            UpdateAutoSpinToggleButton();
        }

        private void OnPlayerIslandChanged(PlayerIsland playerIsland)
        {
            // Equality means only reaching exactly the minimum level turns auto spin on. With a
            // minimum of 4, reaching 4 enables it and reaching 5 does not.
            if (playerIsland.Level == JellyServiceLocator.AutoSpinController.AutospinMinIsland)
            {
                JellyServiceLocator.AutoSpinController.IsAutoSpinActiveUserCtrl = true; // we trigger this if user isn't using it. Even if user toggles it out it will be triggered again if he levels up.
            }

            UpdateAutoSpinToggleButton();
        }

        private void UpdateAutoSpinToggleButton()
        {
            var autoSpinController = JellyServiceLocator.AutoSpinController;

            if (!autoSpinController.AutoSpinFeatureFlagEnabled)
            {
                return;
            }

            // Locked and unlocked differ only in alpha and interactivity. The value always follows
            // the saved toggle.
            var isMinIslandLevelAchieved = autoSpinController.IsMinIslandLevelAchieved;

            _autoSpinToggleButton.DisplaySpriteAlpha = isMinIslandLevelAchieved ? ENABLED_BUTTON_ALPHA : DISABLED_BUTTON_ALPHA;
            _autoSpinToggleButton.IsInteractable = isMinIslandLevelAchieved;

            _autoSpinToggleButton.CurrentValue = autoSpinController.IsAutoSpinActiveUserCtrl;
        }

        // Callbacks

        public void ShowAutoSpinInfo()
        {
            var isLocked = !JellyServiceLocator.AutoSpinController.IsMinIslandLevelAchieved;
            JellyServiceLocator.AutoSpinController.ShowAutoSpinTutorialPopup(isLocked);
        }

        public void OnSwitchToggle(bool isActive)
        {
            JellyServiceLocator.AutoSpinController.IsAutoSpinActiveUserCtrl = isActive;

            // Analytics receives the inverse, that is, whether the player turned auto spin off.
            AnalyticsManager.UpdateAutoSpinPrefs(!isActive);
        }

        protected void OnDestroy()
        {
            JellyServiceLocator.AutoSpinController.SetupCompleteEvent -= AutoSpinControllerOnSetupCompleteEvent;
            // Removing a handler that was never added is a no-op for C# events, so this is fine
            // even if setup never completed.
            JellySingletonHolder<ICKMClient, CKMClient>.Instance.OnPlayerIslandChanged -= OnPlayerIslandChanged;
        }
    }
}
