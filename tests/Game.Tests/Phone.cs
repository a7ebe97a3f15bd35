using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using PirateKings.Input;
using Scripts.Web_Service;
using UnityEngine;
using UnityStandIn;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Runs the game as the start does: the start's own level builders on the engine stand-in, against the server
    /// stand-in (started here, in this process, at the client's local address), with saved settings in a folder of
    /// the test run's own.
    /// </summary>
    public static class Phone
    {
        private static readonly object _serverLock = new object();
        private static bool _serverStarted;

        [ModuleInitializer]
        internal static void UseOwnDataFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("UNITY_STANDIN_DATA", folder);
        }

        /// <summary>Starts the server stand-in once, unless one is already listening on the client's port.</summary>
        public static void StartServer()
        {
            lock (_serverLock)
            {
                if (_serverStarted || IsListening())
                {
                    _serverStarted = true;
                    return;
                }
                new Thread(() => GameServer.Program.Main(new string[0])) { IsBackground = true }.Start();
                for (int i = 0; i < 100 && !IsListening(); i++)
                {
                    Thread.Sleep(50);
                }
                _serverStarted = true;
            }
        }

        private static bool IsListening()
        {
            try
            {
                using (var client = new TcpClient())
                {
                    client.Connect("localhost", 81);
                    return true;
                }
            }
            catch (SocketException)
            {
                return false;
            }
        }

        /// <summary>
        /// A fresh world: the app is started again (SaveManager's values that it reads once a run are read anew, the
        /// Facebook SDK is not yet initialised and the game's Facebook connector is a new one),
        /// on a new install when fresh is set, which here is a new phone of a new Facebook user too, so the server
        /// stand-in sees a new player.
        /// </summary>
        public static void Boot(bool freshInstall)
        {
            Engine.Reset();
            foreach (string readOnce in new[] { "_hasShowAutoSpinTutorialPopupInitialized", "_isAutoSpinActiveUserCtrlInitialized" })
            {
                typeof(SaveManager).GetField(readOnce, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            }
            typeof(Facebook.Unity.FB).GetProperty("IsInitialized").SetValue(null, false);
            typeof(Facebook.Unity.AccessToken).GetProperty("CurrentAccessToken").SetValue(null, null);
            MideRel.JellyServiceLocator.RegisterFacebook();
            if (freshInstall)
            {
                typeof(SystemInfo).GetField("_deviceUniqueIdentifier", BindingFlags.NonPublic | BindingFlags.Static)
                    .SetValue(null, Guid.NewGuid().ToString("N"));
                PlayerPrefs.DeleteAll();
                PlayerPrefs.Save();
                string facebookSession = Path.Combine(Application.persistentDataPath, "facebook");
                if (Directory.Exists(facebookSession))
                {
                    Directory.Delete(facebookSession, true);
                }
                typeof(Facebook.Unity.FB).Assembly.GetType("Facebook.Unity.LocalAccount")
                    .GetField("_userId", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            }
            Host.Levels.Register();
            Engine.LoadLevel(0);
        }

        /// <summary>The longest a login may take, from the tap to the main level.</summary>
        public const float LoginSeconds = 30f;

        /// <summary>True once the main level is in and GameManager has set the player up.</summary>
        public static bool InMainLevel()
        {
            return Application.loadedLevel == 1 && GameManager.Instance != null && GameManager.Instance.IsInit;
        }

        /// <summary>A fresh install, up to the login choice.</summary>
        public static void FreshInstallUpToTheChoice()
        {
            Boot(true);
            Assert.True(RunUntil(() => Engine.FindActive("PlayButton") != null, 10f), Screen());
        }

        /// <summary>A fresh install: the login choice, then PLAY logs in as a new guest and enters the main level.</summary>
        public static void NewGuestInMainLevel()
        {
            FreshInstallUpToTheChoice();
            Tap("PlayButton");
            Assert.True(RunUntil(InMainLevel, LoginSeconds), Screen());
        }

        /// <summary>Runs frames in real time until the condition holds or the time is up; answers the condition.</summary>
        public static bool RunUntil(Func<bool> condition, float seconds)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(seconds);
            while (!condition() && DateTime.UtcNow < end && !Engine.QuitRequested)
            {
                Engine.Run(0.1f, true);
            }
            return condition();
        }

        /// <summary>Taps the active object of that name, as the start's tap does.</summary>
        public static void Tap(string name)
        {
            GameObject target = Engine.FindActive(name);
            if (target == null)
            {
                throw new InvalidOperationException("Nothing active is named " + name + ". On screen: " + Screen());
            }
            Engine.Tap(target);
            Engine.Run(3 * Engine.DefaultFrameSeconds, true);
        }

        /// <summary>What the screen shows: one "path: text" a line.</summary>
        public static string Screen()
        {
            return string.Join("\n", Engine.ScreenTexts().Select(t => t.Key + ": " + t.Value));
        }

        /// <summary>The text the active object at that path (or of that name) shows, or null.</summary>
        public static string TextOf(string path)
        {
            return Engine.ScreenTexts().Where(t => t.Key == path || t.Key.EndsWith("/" + path)).Select(t => t.Value).FirstOrDefault();
        }

        /// <summary>True when a tap would reach the game: input on, no transition, no call to the server on its way.</summary>
        public static bool TakesTaps()
        {
            LegacyInputManager input = LegacyInputManager.Instance;
            return input != null && input.enabled && input.CurrentInputMode != InputMode.None
                && !TransitionManager.Instance.IsTransitioning && !CKMClient.Instance.IsCallingWebService;
        }

        /// <summary>Taps once the game takes taps.</summary>
        public static void TapWhenIdle(string name)
        {
            Assert.True(RunUntil(TakesTaps, 10f), Screen());
            Tap(name);
        }

        /// <summary>A new guest, up to the tutorial's first-time message; answers the spins he has.</summary>
        public static int NewGuestAtTheFirstTimeMessage()
        {
            NewGuestInMainLevel();
            Assert.True(RunUntil(() => TutorialManager.Instance.CurrentState == TutorialManager.TutorialState.BeforeBasicGame, 5f), Screen());
            RunUntil(() => false, 2f);
            return LoginResponseContainer.LoginResponse.PlayerState.Spins;
        }

        /// <summary>
        /// The tutorial's first spin, on the wheel's first slot (cash) as the cheat colliders set it: the tap that
        /// closes the first-time message; answers the server's answer.
        /// </summary>
        public static SpinWheelResponse FirstSpin()
        {
            Wheel.Instance.Cheat = 0;
            Tap("FirstTimeMessage");
            Assert.True(RunUntil(() => Wheel.Instance.WheelButton.LastSpinResponse != null && !Wheel.Instance.IsSpinning, 10f), Screen());
            return Wheel.Instance.WheelButton.LastSpinResponse;
        }

        /// <summary>
        /// A player past the tutorial: a new guest who made the tutorial's first spin when firstSpin is set, marked
        /// on this phone as done with the tutorial and its item, started again, once the main level takes his taps and
        /// the game's first calls are answered.
        /// </summary>
        public static void PlayerPastTheTutorial(bool firstSpin = false)
        {
            if (firstSpin)
            {
                NewGuestAtTheFirstTimeMessage();
                FirstSpin();
            }
            else
            {
                NewGuestInMainLevel();
            }
            SaveManager.FinishedTutorial();
            SaveManager.BoughtTutorialItem = true;
            Boot(false);
            Assert.True(RunUntil(() => InMainLevel() && TextOf("SpinBar/SpinsText") != null, LoginSeconds), Screen());
            Assert.False(TutorialManager.Instance.InTutorial);
            RunUntil(() => false, 2f);
            Assert.True(RunUntil(() => TakesTaps() && LegacyInputManager.Instance.CurrentInputMode == InputMode.All, 10f), Screen());
        }

        /// <summary>
        /// The login's promotion, queued until the player first reaches his island, holds the taps until closed:
        /// closes it where it shows; a tap that its fade does not yet take is tapped again, as a player would.
        /// </summary>
        public static void CloseThePromotionIfShown()
        {
            if (RunUntil(() => Engine.FindActive("PromoCloseButton") != null, 5f))
            {
                for (int i = 0; i < 5 && Engine.FindActive("PromoCloseButton") != null; i++)
                {
                    TapWhenIdle("PromoCloseButton");
                    RunUntil(() => Engine.FindActive("PromoCloseButton") == null, 2f);
                }
                Assert.True(RunUntil(() => Engine.FindActive("PromoCloseButton") == null && TakesTaps(), 5f), Screen());
            }
        }
    }
}
