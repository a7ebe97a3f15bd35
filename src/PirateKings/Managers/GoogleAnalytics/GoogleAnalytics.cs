using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace PirateKings.Managers.GoogleAnalytics
{
    /// <summary>
    /// Google Analytics hits of the client: levels and events are queued with Add and sent with
    /// Dispatch. Here the analytics service is a log: each dispatched hit is one line (time, current
    /// level, hit) appended to a file under Application.persistentDataPath.
    /// </summary>
    public class GoogleAnalytics : JellySingleton<GoogleAnalytics, GoogleAnalytics>
    {
        #region Constants

        public const string LOG_FILE_NAME = "GoogleAnalytics.log";
        #endregion

        #region Variables

        private readonly List<string> _queue = new List<string>();
        private string _currentLevel = string.Empty;
        #endregion

        #region Public Properties

        /// <summary>
        /// The log file the hits are appended to.
        /// </summary>
        public static string LogFilePath
        {
            get { return Path.Combine(Application.persistentDataPath, LOG_FILE_NAME); }
        }
        #endregion

        #region Public Functions

        public override void Init()
        {
            KeepOneCopyAcrossLevels();
        }

        /// <summary>
        /// Queues the level; the following hits belong to it.
        /// </summary>
        public void Add(GALevel level)
        {
            if (level == null)
            {
                return;
            }
            _currentLevel = level.Name;
            _queue.Add(level.ToString());
        }

        /// <summary>
        /// Queues an event of the current level.
        /// </summary>
        public void Add(GAEvent gaEvent)
        {
            if (gaEvent == null)
            {
                return;
            }
            _queue.Add(gaEvent.ToString());
        }

        /// <summary>
        /// Sends the queued hits: appends them to the log file and empties the queue. A failed write
        /// keeps them queued for the next dispatch.
        /// </summary>
        public void Dispatch()
        {
            if (_queue.Count == 0)
            {
                return;
            }

            var lines = new List<string>();
            string time = DateTime.UtcNow.ToString("o");
            foreach (string hit in _queue)
            {
                lines.Add(string.Format("{0}\t{1}\t{2}", time, _currentLevel, hit));
            }

            try
            {
                Directory.CreateDirectory(Application.persistentDataPath);
                File.AppendAllLines(LogFilePath, lines);
                _queue.Clear();
            }
            catch (Exception e)
            {
                Debugger.Log("GoogleAnalytics: dispatch failed: " + e.Message, Debugger.LogLevelType.Error);
            }
        }
        #endregion
    }
}
