namespace PirateKings.Game.FastSpin
{
    /// <summary>
    /// Fast-spin settings from the login variables: the feature flag, the spin count from which
    /// spins run fast, and the shortest fast-spin time.
    /// </summary>
    public class FastSpinController : IFastSpinController
    {
        #region Properties

        public bool IsFeatureFlagEnabled { get; private set; }

        public float MinSpinTimeSecs { get; private set; }

        #endregion

        #region Fields

        /// <summary>
        /// Spins run fast only while the player holds at least this many.
        /// </summary>
        private int _minSpinsAmount;

        #endregion

        #region Public Methods

        public void SetupController(LoginResponse loginResponse)
        {
            ClientABVariables variables = loginResponse.Variables;
            IsFeatureFlagEnabled = variables.fast_spin_enabled;
            _minSpinsAmount = variables.fastspin_min_amount;
            // Server times are in milliseconds; e.g. 800 ms becomes 0.8 s.
            MinSpinTimeSecs = variables.fastspin_min_spin_time_ms / 1000.0f;

            Debugger.Log("fast_spin_enabled: " + variables.fast_spin_enabled);
            Debugger.Log("fastspin_min_amount: " + variables.fastspin_min_amount);
            Debugger.Log("fastspin_min_spin_time_ms: " + variables.fastspin_min_spin_time_ms);
        }

        public bool ShouldSpinFast(int currentSpins)
        {
            return IsFeatureFlagEnabled && currentSpins >= _minSpinsAmount;
        }

        #endregion
    }
}
