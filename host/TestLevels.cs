using System;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The scenes outside the game's two, which the start loads instead of the preloader when the command line asks:
    /// the load test (<c>number=N</c>, and <c>amount=M</c> bots, as StressTest reads them when no graphics device
    /// runs), pointed at the server stand-in on this machine; and the prototypes (<c>prototypes</c>), the test
    /// scripts of the game's developers, each on an object of its own.
    /// </summary>
    public static partial class Levels
    {
        #region Public Methods

        /// <summary>The level the start loads first: the one the command line asks for, else the preloader.</summary>
        public static int FirstLevel(string[] args)
        {
            if (Array.Exists(args, a => a.StartsWith(StressTestArgument, StringComparison.Ordinal)))
            {
                return StressTestLevel;
            }
            return Array.IndexOf(args, PrototypesArgument) >= 0 ? PrototypesLevel : PreloaderLevel;
        }

        #endregion

        #region Constants

        /// <summary>The load test's scene.</summary>
        public const int StressTestLevel = 2;

        /// <summary>The prototypes' scene.</summary>
        public const int PrototypesLevel = 3;

        /// <summary>The command-line argument that names the load test to run.</summary>
        public const string StressTestArgument = "number=";

        /// <summary>The command-line argument that starts the prototypes' scene.</summary>
        public const string PrototypesArgument = "prototypes";

        /// <summary>The vertices of the ripple test's water strip: four corners, then ten pairs.</summary>
        private const int RippleVertexCount = 24;

        #endregion

        #region Test levels

        private static void BuildStressTestLevel()
        {
            Singletons(typeof(PreloginManager), typeof(FacebookProxy), typeof(CKMClient));
            Root("StressTest", typeof(StressTest)).GetComponent<StressTest>().Server = CKMClient.ServerType.Local;
        }

        /// <summary>
        /// The prototypes: a camera with the frustum and field-of-view tests and the object they follow, the curve,
        /// ripple, wheel and particle tests, the asset-bundle timing (which stops where its bundle's D:\ path cannot
        /// be read), the Facebook feed and Game Center test GUIs, the designers' helper and the empty scripts.
        /// </summary>
        private static void BuildPrototypesLevel()
        {
            GameObject camera = CameraObject("PrototypeCamera", true);
            camera.AddComponent<tk2dCamera>();
            camera.AddComponent<DynamicCameraTest>().TestObject = Root("TestObject").transform;
            camera.AddComponent<CameraResolutionManagerTEST>();

            Root("CurveTest", typeof(CurveTest)).GetComponent<CurveTest>().curve = AnimationCurve.Linear(0, 0, 1, 1);
            GameObject ripple = Root("RippleTest", typeof(MeshRenderer), typeof(MeshFilter), typeof(BoxCollider));
            ripple.GetComponent<MeshFilter>().mesh = new Mesh { vertices = new Vector3[RippleVertexCount] };
            ripple.AddComponent<RippleTest>();
            Root("RippleTest2", typeof(RippleTest2));
            Root("RonWheel", typeof(RonWheel));
            Root("ParticleCurveTest", typeof(ParticleCurveTest));
            Root("AssetBundleTest", typeof(MeshRenderer), typeof(AssetBundleTest));
            Root("FBFeedTest", typeof(FBFeedTest));
            Root("GCTest", typeof(GCTest));
            Root("DesignerAssistant", typeof(DesignerAssistant));
            Root("JellyFacebookEditorDebugger", typeof(JellyFacebookEditorDebugger));
            Root("AvatarTest", typeof(AvatarTest));
        }

        #endregion
    }
}
