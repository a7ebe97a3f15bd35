// Stand-in for the Unity engine: the frame loop and the calls by which the start (and the tests) drive the world.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

namespace UnityStandIn
{
    /// <summary>
    /// The one way the start and the tests drive the engine stand-in: register level builders, load levels, run
    /// frames, put the pointer on objects, press keys, type into the keyboard, and read what is on screen.
    /// Call it from one thread (the queueing calls Tap, Hold and PressKey may come from another).
    /// </summary>
    public static class Engine
    {
        /// <summary>Frames per second when frames are simulated.</summary>
        public const float DefaultFrameSeconds = 1f / 30f;

        private static bool _inFrame;
        private static bool _loading;
        private static int _pendingLevel = -1;

        #region Levels

        /// <summary>Sets the builder of a level: it creates the level's root objects (Unity's scene).</summary>
        public static void RegisterLevel(int level, Action builder)
        {
            World._builders[level] = builder;
        }

        /// <summary>The platform Application.platform answers (Android unless set).</summary>
        public static RuntimePlatform Platform
        {
            get { return Application._platform; }
            set { Application._platform = value; }
        }

        /// <summary>The web page that hosts a web build: it takes Application.ExternalCall's calls (none unless set).</summary>
        public static Action<string, object[]> WebPage { get; set; }

        /// <summary>Loads a level: now when no frame is running, else at the end of the current frame.</summary>
        public static void LoadLevel(int level)
        {
            RequestLevel(level);
        }

        internal static void RequestLevel(int level)
        {
            if (_inFrame || _loading)
            {
                _pendingLevel = level;
                return;
            }
            DoLoadLevel(level);
        }

        private static void DoLoadLevel(int level)
        {
            _loading = true;
            try
            {
                World.LoadLevelNow(level);
            }
            finally
            {
                _loading = false;
            }
        }

        #endregion

        #region Frames

        /// <summary>
        /// One frame: the clock advances; input for this frame; finished web requests; Start for new scripts;
        /// UI clicks; Invoke calls; Update; coroutines; Start for scripts created or enabled since (as Unity does
        /// before LateUpdate); LateUpdate; end-of-frame coroutines; Destroy; a requested level load.
        /// </summary>
        public static void Frame(float deltaSeconds = DefaultFrameSeconds)
        {
            if (_inFrame)
            {
                throw new InvalidOperationException("Engine.Frame called from inside a frame.");
            }
            _inFrame = true;
            try
            {
                Time.Advance(deltaSeconds);
                InputState.BeginFrame();
                TouchScreenKeyboard.BeginFrame();
                WWW.CompleteFinished();
                World.StartPass();
                InputState.DispatchClick();
                Scheduler.RunInvokes();
                World.UpdatePass(false);
                Scheduler.RunCoroutines(false);
                World.StartPass();
                World.UpdatePass(true);
                Scheduler.RunCoroutines(true);
                World.ProcessDestroys();
            }
            finally
            {
                _inFrame = false;
            }
            if (_pendingLevel >= 0)
            {
                int level = _pendingLevel;
                _pendingLevel = -1;
                DoLoadLevel(level);
            }
        }

        /// <summary>
        /// Runs frames for that many seconds: in real time (frames follow the wall clock, about 30 a second), or
        /// simulated at 30 frames a second. Stops early once the game asked to quit.
        /// </summary>
        public static void Run(float seconds, bool realTime)
        {
            if (!realTime)
            {
                int frames = (int)Math.Ceiling(seconds / DefaultFrameSeconds - 1e-4);
                for (int i = 0; i < frames && !QuitRequested; i++)
                {
                    Frame(DefaultFrameSeconds);
                }
                return;
            }
            Stopwatch clock = Stopwatch.StartNew();
            double last = 0;
            while (!QuitRequested)
            {
                double target = last + DefaultFrameSeconds;
                double now = clock.Elapsed.TotalSeconds;
                if (now < target)
                {
                    Thread.Sleep(TimeSpan.FromSeconds(target - now));
                    now = clock.Elapsed.TotalSeconds;
                }
                Frame((float)(now - last));
                last = now;
                if (now >= seconds)
                {
                    break;
                }
            }
        }

        #endregion

        #region Input

        /// <summary>A tap: down on the target in the next frame, up in the one after (a UI element gets its click then).</summary>
        public static void Tap(GameObject target)
        {
            InputState.QueuePointerDown(target);
            InputState.QueuePointerUp(0f);
        }

        /// <summary>Down on the target in the next frame, up once that many (unscaled) seconds of frames have passed.</summary>
        public static void Hold(GameObject target, float seconds)
        {
            InputState.QueuePointerDown(target);
            InputState.QueuePointerUp(seconds);
        }

        /// <summary>Frames over which a drag moves the pointer.</summary>
        public const int DragFrames = 5;

        /// <summary>Down on the target in the next frame, moved by (dx, dy) screen pixels over DragFrames frames, then up.</summary>
        public static void Drag(GameObject target, float dx, float dy)
        {
            InputState.QueuePointerDown(target);
            for (int i = 0; i < DragFrames; i++)
            {
                InputState.QueuePointerMove(new Vector3(dx, dy, 0f) / DragFrames);
            }
            InputState.QueuePointerUp(0f);
        }

        /// <summary>The key is down in the next frame and up in the one after (KeyCode.Escape is Android's back button).</summary>
        public static void PressKey(KeyCode key)
        {
            InputState.QueueKey(key);
        }

        /// <summary>The open on-screen keyboard gets that text now and is done one frame later. False when no keyboard is open.</summary>
        public static bool TypeText(string text)
        {
            TouchScreenKeyboard keyboard = TouchScreenKeyboard._current;
            if (keyboard == null)
            {
                return false;
            }
            keyboard.text = text;
            keyboard._doneCountdown = 2;
            return true;
        }

        #endregion

        #region Looking

        /// <summary>The active object of that name (or at that path "a/b"; "name#3", when no object has that name, is the third active one named "name", in creation order), else the first active object holding a component whose type has that name; null if none.</summary>
        public static GameObject FindActive(string name)
        {
            GameObject found = World.FindGameObject(name);
            if (found != null)
            {
                return found;
            }
            int hash = name.LastIndexOf('#');
            int number;
            if (hash > 0 && int.TryParse(name.Substring(hash + 1), out number))
            {
                string plain = name.Substring(0, hash);
                GameObject[] named = Array.FindAll(World.LiveObjects(), go => go.activeInHierarchy && go.name == plain);
                return number >= 1 && number <= named.Length ? named[number - 1] : null;
            }
            foreach (GameObject go in World.LiveObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go._components)
                {
                    if (!c._destroyed && c.GetType().Name == name)
                    {
                        return go;
                    }
                }
            }
            return null;
        }

        /// <summary>(hierarchy path, text) of each active and enabled component that shows non-empty text, in creation order.</summary>
        public static IList<KeyValuePair<string, string>> ScreenTexts()
        {
            List<KeyValuePair<string, string>> texts = new List<KeyValuePair<string, string>>();
            foreach (GameObject go in World.LiveObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go._components.ToArray())
                {
                    ITextDisplay display = c as ITextDisplay;
                    Behaviour behaviour = c as Behaviour;
                    if (display == null || c._destroyed || (behaviour != null && !behaviour.enabled))
                    {
                        continue;
                    }
                    string text;
                    try
                    {
                        text = display.DisplayedText;
                    }
                    catch (Exception e)
                    {
                        UnityEngine.Debug.LogException(e, c);
                        continue;
                    }
                    if (!string.IsNullOrEmpty(text))
                    {
                        texts.Add(new KeyValuePair<string, string>(World.PathOf(go), text));
                    }
                }
            }
            return texts;
        }

        #endregion

        #region Program

        /// <summary>True once the game called Application.Quit.</summary>
        public static bool QuitRequested
        {
            get { return Application._quitRequested; }
        }

        /// <summary>The phone pauses (true) or resumes (false): OnApplicationPause on all scripts of active objects.</summary>
        public static void Pause(bool paused)
        {
            World.Broadcast("OnApplicationPause", paused, true);
        }

        /// <summary>
        /// The program ends: as on a phone, the app is paused first (OnApplicationPause(true)), then OnApplicationQuit
        /// on all scripts of active objects, and PlayerPrefs saved.
        /// </summary>
        public static void Quit()
        {
            Pause(true);
            World.Broadcast("OnApplicationQuit", null, false);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// For tests: destroys every object (DontDestroyOnLoad ones too, with their OnDisable/OnDestroy), stops all
        /// coroutines and invokes, clears input, the clock, the quit request, the log callback and what Resources and
        /// PlayerPrefs read (they read their files again). Registered level builders and the platform stay.
        /// </summary>
        public static void Reset()
        {
            _pendingLevel = -1;
            World.Clear();
            Scheduler.Clear();
            InputState.Clear();
            Time.Reset();
            TouchScreenKeyboard._current = null;
            Application._quitRequested = false;
            Application._loadedLevel = 0;
            Application._logCallback = null;
            Resources.Clear();
            PlayerPrefs.Forget();
            _inFrame = false;
            _loading = false;
        }

        #endregion
    }
}
