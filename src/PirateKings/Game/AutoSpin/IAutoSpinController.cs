using System;

namespace PirateKings.Game.AutoSpin
{
    /// <summary>
    /// Auto spin (holding the spin button keeps spinning): its server settings, the player's
    /// choice and its running state.
    /// </summary>
    public interface IAutoSpinController
    {
        /// <summary>
        /// Raised when SetupController has read all settings.
        /// </summary>
        event Action SetupCompleteEvent;

        bool AutoSpinFeatureFlagEnabled { get; }
        bool IsZeroSpinContinue { get; }
        float PreIgnitionTimeSecs { get; }
        float IgnitionTimeSecs { get; }
        float FullIgnitionTimeSecs { get; }
        int AutospinMinIsland { get; }
        int TotalAutoSpinUsed { get; set; }
        bool IsMinIslandLevelAchieved { get; }
        bool HasShownTutorialPopup { get; set; }
        bool IsAutoSpinActiveUserCtrl { get; set; }
        bool IsAutoSpinActive { get; }
        bool IsAutoSpinRunning { get; }
        bool IsShowTutorialPopupFlag { get; }

        void SetupController(LoginResponse loginResponse);
        void StartAutoSpin();
        void StopAutoSpin(bool isStoppedByUser);
        void ShowAutoSpinTutorialPopup(bool isLocked, Action onClose = null);
    }
}
