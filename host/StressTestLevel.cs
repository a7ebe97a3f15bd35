using UnityEngine;

namespace Host
{
    /// <summary>
    /// The load test's scene: StressTest alone, with the singletons its bots' game clients read, pointed at the
    /// server stand-in on this machine. The start loads it instead of the preloader when the command line names a
    /// test (<c>number=N</c>, and <c>amount=M</c> bots), as StressTest reads it when no graphics device runs.
    /// </summary>
    public static partial class Levels
    {
        #region Constants

        /// <summary>The load test's scene, outside the game's two.</summary>
        public const int StressTestLevel = 2;

        /// <summary>The command-line argument that names the load test to run.</summary>
        public const string StressTestArgument = "number=";

        #endregion

        #region Stress test level

        private static void BuildStressTestLevel()
        {
            Singletons(typeof(PreloginManager), typeof(FacebookProxy), typeof(CKMClient));
            Root("StressTest", typeof(StressTest)).GetComponent<StressTest>().Server = CKMClient.ServerType.Local;
        }

        #endregion
    }
}
