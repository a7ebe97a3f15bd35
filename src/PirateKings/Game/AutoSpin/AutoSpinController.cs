/*
 * Holds the auto-spin settings delivered in the login response and decides whether auto spin may
 * run. SetupController must be called first. It subscribes to island changes, stores the user key
 * under which the toggle and popup preferences are saved, copies flags and timings (converted from
 * milliseconds to seconds), and raises SetupCompleteEvent. IsAutoSpinActive requires the platform
 * feature flag, the saved user toggle, no tutorial in progress and the minimum island level.
 * IsAutoSpinRunning also requires the running flag, which StartAutoSpin sets and StopAutoSpin
 * clears. Each start increments a session id and zeroes the spin counter, and both are sent to
 * analytics at start and at end.
 */
using MideRel.Extensions;
using PirateKings.Input;
using PirateKings.Managers.Helpers;
using System;
using UnityEngine;

namespace PirateKings.Game.AutoSpin
{
    /// <summary>
    /// Founds usefull information about auto spin config and user setup
    /// </summary>
	public class AutoSpinController : IAutoSpinController
    {
        public event Action SetupCompleteEvent;
		public bool AutoSpinFeatureFlagEnabled { get; private set; }

        public bool IsZeroSpinContinue { get; private set; }

        public float PreIgnitionTimeSecs { get; private set; }

        public float IgnitionTimeSecs { get; private set; }

        public float FullIgnitionTimeSecs { get; private set; }

        public int AutospinMinIsland { get; private set; }

        private int _currentIslandLevel;
        /// <summary>
        /// Reset to 0 by SetupController and incremented on every start, so the first start after
        /// login reports id 1.
        /// </summary>
        private int _autoSpinId;

        /// <summary>
        /// Written by callers while auto spin runs. It is zeroed at each start and reported at the
        /// end.
        /// </summary>
        public int TotalAutoSpinUsed { get; set; }

        public bool IsMinIslandLevelAchieved
        {
            // Example: with AutospinMinIsland 5, level 5 qualifies and level 4 does not.
            get { return _currentIslandLevel >= AutospinMinIsland; }
        }

        public bool HasShownTutorialPopup
        {
            // Stored per user key, which is only set by SetupController.
            get { return SaveManager.GetShowAutoSpinTutorialPopup(_userSecretKey); }
            set { SaveManager.SetShowAutoSpinTutorialPopup(_userSecretKey, value); }
        }

        public bool IsAutoSpinActiveUserCtrl
        {
            get { return SaveManager.GetAutoSpinActiveUserCtrl(_userSecretKey); }
			set {
				SaveManager.SetAutoSpinActiveUserCtrl (_userSecretKey, value);
			}
        }

		public bool IsAutoSpinActive
		{
			get {
				// Every condition is re-read on each access, so entering a tutorial or losing the
				// saved toggle turns auto spin off at once.
				return AutoSpinFeatureFlagEnabled && IsAutoSpinActiveUserCtrl && !TutorialManager.Instance.InTutorial && IsMinIslandLevelAchieved;
			}
		}

        /// <summary>
        /// if auto spin (keep pulling handle automatically) is running.
        /// </summary>
        public bool IsAutoSpinRunning
        {
            // The running flag alone is not enough. The result turns false as soon as
            // IsAutoSpinActive does, even while the flag stays set.
            get { return _isAutoSpinRunning && IsAutoSpinActive; }
			private set { 
				_isAutoSpinRunning = value; 

				// Any assignment of true starts a new session, even if auto spin was already
				// running.
				if(_isAutoSpinRunning)
				{
					_autoSpinId++;
					TotalAutoSpinUsed = 0;
				}
			}
        }

        public bool IsShowTutorialPopupFlag { get; private set; }

        private bool _isAutoSpinRunning;
        private string _userSecretKey;

        public void SetupController(LoginResponse loginResponse)
        {
            // Removing before adding keeps a single subscription when setup runs again, for
            // example after another login.
            JellySingletonHolder<ICKMClient, CKMClient>.Instance.OnPlayerIslandChanged -= OnPlayerIslandChanged;
            JellySingletonHolder<ICKMClient, CKMClient>.Instance.OnPlayerIslandChanged += OnPlayerIslandChanged;

            _autoSpinId = 0;
            _userSecretKey = loginResponse.Key;

            IsShowTutorialPopupFlag = loginResponse.Variables.autospin_show_tutorial_popup;

            // is auto spin feature enabled and what is possible .
            // case feature flags of particular platforms are disabled.
            AutoSpinFeatureFlagEnabled = IsAutoSpinFeatureEnabled(loginResponse);

            IsZeroSpinContinue = loginResponse.Variables.autospin_auto_continue;

            // Example: 1500 ms becomes 1.5 s.
            PreIgnitionTimeSecs = loginResponse.Variables.autospin_pre_ignition_time_ms / 1000.0f;

            IgnitionTimeSecs = loginResponse.Variables.autospin_ignition_time_ms / 1000.0f;

            AutospinMinIsland = loginResponse.Variables.autospin_min_island;

            // The level and minimum must be set before the write-back below, because
            // IsAutoSpinActive reads them.
            _currentIslandLevel = loginResponse.Island.Level;

            // Example: 1.5 s pre-ignition plus 2 s ignition gives 3.5 s, which the tutorial popup
            // rounds up to 4.
            FullIgnitionTimeSecs = PreIgnitionTimeSecs + IgnitionTimeSecs;

            // IsAutoSpinActive includes the saved toggle itself. Writing it back therefore clears
            // the saved preference whenever the flag is off, a tutorial is running or the island
            // is too low.
            IsAutoSpinActiveUserCtrl = IsAutoSpinActive;

            if (!AutoSpinFeatureFlagEnabled)
            {
                // With the feature off, the settings entry for auto spin is removed.
                JellySingleton<SettingsMenu>.Instance.DestroyAutoSpinElement();
            }

            // Raised after every value above is set, so listeners can read them right away.
            SetupCompleteEvent.SafeInvoke();

            LogVariableData(loginResponse);
        }

        private bool IsAutoSpinFeatureEnabled(LoginResponse loginResponse)
        {
            bool isActive;

            // Editors always allow the feature. Platforms other than Android and iOS allow it only
            // when running as web and the web flag is set.
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    isActive = loginResponse.Variables.autospin_featureflag_android;
                    break;
                case RuntimePlatform.IPhonePlayer:
                    isActive = loginResponse.Variables.autospin_featureflag_ios;
                    break;
                case RuntimePlatform.WindowsEditor:
                case RuntimePlatform.OSXEditor:
                    isActive = true;
                    break;
                default:
                    isActive = RuntimePlatformHelper.IsWeb && loginResponse.Variables.autospin_featureflag_web;
                    break;
            }

            // The general auto_spin_enabled flag must also be true, whatever the platform flag
            // says.
            return loginResponse.Variables.auto_spin_enabled && isActive;
        }

        private void LogVariableData(LoginResponse loginResponse)
        {
            Debugger.Log("autospin_show_tutorial_popup: " + loginResponse.Variables.autospin_show_tutorial_popup);
            Debugger.Log("auto_spin_enabled: " + loginResponse.Variables.auto_spin_enabled);
            Debugger.Log("autospin_auto_continue: " + loginResponse.Variables.autospin_auto_continue);
            Debugger.Log("autospin_pre_ignition_time_ms: " + loginResponse.Variables.autospin_pre_ignition_time_ms);
            Debugger.Log("autospin_ignition_time_ms: " + loginResponse.Variables.autospin_ignition_time_ms);
            Debugger.Log("autospin_min_island: " + loginResponse.Variables.autospin_min_island);
        }

        public void StartAutoSpin()
        {
            // hit analytics.
            IsAutoSpinRunning = true;
            ReportAutoSpinStart();
        }

        public void StopAutoSpin(bool isStoppedByUser)
        {
            // analytics hit.
            IsAutoSpinRunning = false;
            // The session id is left unchanged here, so the end report pairs with the id of the
            // matching start.
            ReportAutoSpinEnd(isStoppedByUser);
        }

        private void OnPlayerIslandChanged(PlayerIsland playerIsland)
        {
            _currentIslandLevel = playerIsland.Level;
        }

        public void ShowAutoSpinTutorialPopup(bool isLocked, Action onClose = null)
        {
            // Input is turned off while the popup is open, and the close callback restores the
            // mode that was active before.
            InputMode lastInputMode = JellySingleton<LegacyInputManager>.Instance.CurrentInputMode;
            JellySingleton<LegacyInputManager>.Instance.SetInputMode(InputMode.None, false);

            TemplatePopupManager templatePopup = GameObject.FindObjectOfType<TemplatePopupManager>();
            TemplatePopupTemplate template = templatePopup.LoadPopupTemplate( TemplatePopupManager.PopupTemplateType.AutoSpinTutorial, () =>
            {
                JellySingleton<LegacyInputManager>.Instance.SetInputMode(lastInputMode, false);
                onClose.SafeInvoke();
            } );

            template.IsCloseByBackButton = true;
            template.IsOpenWithFadeIn = true;
            template.IsCloseWithFadeOut = true;

            TemplatePopup.TemplatePopupConfig templateConfig = TemplateConfigPresets.AutoSpinTutorialPopup(
                isLocked, AutospinMinIsland, Mathf.CeilToInt(FullIgnitionTimeSecs));
            templateConfig.ApplyToPopup(template);
        }

        private void ReportAutoSpinStart()
        {
            AnalyticsManager.LogAutoSpinStart(_autoSpinId);
        }

        private void ReportAutoSpinEnd(bool isStoppedByUser)
        {
            AnalyticsManager.LogAutoSpinEnd(_autoSpinId, TotalAutoSpinUsed, isStoppedByUser);
        }
    }
}
