// Stand-in for the Unity engine: Application, the running program (levels, platform, paths, quit, log callback).
using System;
using System.IO;
using UnityStandIn;

namespace UnityEngine
{
    /// <summary>
    /// The running program: which level is loaded, the platform, data paths, quitting and the log callback.
    /// </summary>
    public sealed class Application
    {
        /// <summary>Receives every line Debug logs.</summary>
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        internal static int _loadedLevel;
        internal static RuntimePlatform _platform = RuntimePlatform.Android;
        internal static LogCallback _logCallback;
        internal static bool _quitRequested;

        #region Levels

        /// <summary>The index of the level loaded last.</summary>
        public static int loadedLevel
        {
            get { return _loadedLevel; }
        }

        /// <summary>Loads the level at the end of the current frame (at once when no frame is running).</summary>
        public static void LoadLevel(int index)
        {
            Engine.RequestLevel(index);
        }

        #endregion

        #region Program

        public static bool isEditor
        {
            get { return false; }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        /// <summary>The platform the start chose (Android unless set through UnityStandIn.Engine.Platform).</summary>
        public static RuntimePlatform platform
        {
            get { return _platform; }
        }

        public static SystemLanguage systemLanguage
        {
            get { return SystemLanguage.English; }
        }

        public static int targetFrameRate { get; set; } = -1;

        public static string unityVersion
        {
            get { return "5.3.5f1"; }
        }

        /// <summary>Asks the program to end; the start's loop sees it through UnityStandIn.Engine.QuitRequested.</summary>
        public static void Quit()
        {
            _quitRequested = true;
            Console.WriteLine("[Application] Quit requested");
        }

        /// <summary>No browser here: the address is written to the output.</summary>
        public static void OpenURL(string url)
        {
            Console.WriteLine("[Application] OpenURL " + url);
        }

        /// <summary>The call is written to the output, and runs on the web page that hosts the program, if one does.</summary>
        public static void ExternalCall(string functionName, params object[] args)
        {
            Console.WriteLine("[Application] ExternalCall " + functionName + "(" + (args == null ? string.Empty : string.Join(", ", args)) + ")");
            if (UnityStandIn.Engine.WebPage != null)
            {
                UnityStandIn.Engine.WebPage(functionName, args);
            }
        }

        /// <summary>Sets the one callback that receives every log line (null removes it).</summary>
        public static void RegisterLogCallback(LogCallback handler)
        {
            _logCallback = handler;
        }

        #endregion

        #region Paths

        /// <summary>Where the program keeps its data: $UNITY_STANDIN_DATA, else a folder under the user's home.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_STANDIN_DATA");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".unity-standin", "data");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>A cache folder inside the data folder.</summary>
        public static string temporaryCachePath
        {
            get
            {
                string path = Path.Combine(persistentDataPath, "Cache");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>The folder of the program's files (where Resources lies).</summary>
        public static string dataPath
        {
            get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); }
        }

        #endregion
    }
}
