namespace PirateKings.Game.FastSpin
{
    /// <summary>
    /// Decides whether a spin made by auto spin runs as a fast spin (short animation that stops as
    /// soon as the server answered).
    /// </summary>
    public interface IFastSpinController
    {
        /// <summary>
        /// The server's fast-spin switch, read at login.
        /// </summary>
        bool IsFeatureFlagEnabled { get; }

        /// <summary>
        /// The shortest time a fast spin turns, in seconds.
        /// </summary>
        float MinSpinTimeSecs { get; }

        /// <summary>
        /// Reads the fast-spin settings from the login's dynamic parameters.
        /// </summary>
        void SetupController(LoginResponse loginResponse);

        /// <summary>
        /// True when the player holds enough spins for a fast spin.
        /// </summary>
        bool ShouldSpinFast(int currentSpins);
    }
}
