#region Using Statements
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;
#endregion

namespace TraceUtils
{
	/// <summary>
	/// A trace of what the player did, kept on the device across sessions so it can be sent to
	/// support. Each event type ("Main") is its own log, a file under
	/// Application.persistentDataPath/TraceLogs holding its newest entries (time, event type,
	/// message). Nothing is written until Initialize has run with a size above zero.
	/// </summary>
	public class TraceLogManager
	{
		#region Constants

		private const string LOG_FOLDER_NAME = "TraceLogs";
		private const string LOG_FILE_EXTENSION = ".json";
		private const string DEFAULT_EVENT_TYPE = "Main";
		private const string ENTRY_FORMAT = "{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}";

		#endregion

		#region Fields

		private readonly Dictionary<string, List<string>> _logs = new Dictionary<string, List<string>>();
		private int _maxEntries;
		private bool _isVerbose;
		private bool _isWriting;

		#endregion

		#region Properties

		/// <summary>
		/// True once Initialize has run with a size above zero.
		/// </summary>
		private bool IsInitialized
		{
			get { return _maxEntries > 0; }
		}

		private static string LogFolder
		{
			get { return Path.Combine(Application.persistentDataPath, LOG_FOLDER_NAME); }
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Starts logging, keeping the newest maxEntries entries of each event type; with
		/// isVerbose each entry is also written to the Unity console.
		/// </summary>
		public void Initialize(int maxEntries, bool isVerbose)
		{
			_maxEntries = Math.Max(0, maxEntries);
			_isVerbose = isVerbose;
			_logs.Clear();
			if (IsInitialized)
			{
				Directory.CreateDirectory(LogFolder);
			}
		}

		/// <summary>
		/// Adds an entry to the log of the event type.
		/// </summary>
		public void WriteEntry(string message, string eventType = DEFAULT_EVENT_TYPE)
		{
			// A console line written from here can come back through a log callback; that entry
			// is dropped rather than written in a loop.
			if (!IsInitialized || _isWriting)
			{
				return;
			}
			if (string.IsNullOrEmpty(eventType))
			{
				eventType = DEFAULT_EVENT_TYPE;
			}

			_isWriting = true;
			try
			{
				string entry = string.Format(ENTRY_FORMAT, DateTime.Now, eventType, message);
				List<string> entries = GetEntries(eventType);
				entries.Add(entry);
				if (entries.Count > _maxEntries)
				{
					entries.RemoveRange(0, entries.Count - _maxEntries);
				}
				Save(eventType, entries);

				if (_isVerbose)
				{
					Debug.Log("[TRACE] " + entry);
				}
			}
			finally
			{
				_isWriting = false;
			}
		}

		/// <summary>
		/// Adds an entry to the log of the event type.
		/// </summary>
		public void WriteEntry(string message, TraceEventType eventType)
		{
			WriteEntry(message, eventType.ToString());
		}

		/// <summary>
		/// Every kept log as readable text, oldest entry first, each log under a header line with
		/// its event type. Empty when nothing was logged.
		/// </summary>
		public string ExtractLogAsClearText()
		{
			StringBuilder text = new StringBuilder();
			foreach (string eventType in GetEventTypes())
			{
				List<string> entries = GetEntries(eventType);
				if (entries.Count == 0)
				{
					continue;
				}
				text.AppendLine("===== " + eventType + " =====");
				foreach (string entry in entries)
				{
					text.AppendLine(entry);
				}
			}
			return text.ToString();
		}

		/// <summary>
		/// Deletes the log of the event type, in memory and on the device.
		/// </summary>
		public void DeleteLog(string eventType)
		{
			_logs.Remove(eventType);
			try
			{
				string path = GetLogPath(eventType);
				if (File.Exists(path))
				{
					File.Delete(path);
				}
			}
			catch (Exception e)
			{
				Debug.LogWarning("TraceLogManager: could not delete log " + eventType + ": " + e.Message);
			}
		}

		#endregion

		#region Private Methods

		private static string GetLogPath(string eventType)
		{
			return Path.Combine(LogFolder, eventType + LOG_FILE_EXTENSION);
		}

		/// <summary>
		/// The event types logged in memory or on the device, in name order.
		/// </summary>
		private IEnumerable<string> GetEventTypes()
		{
			SortedSet<string> eventTypes = new SortedSet<string>(_logs.Keys);
			if (Directory.Exists(LogFolder))
			{
				foreach (string path in Directory.GetFiles(LogFolder, "*" + LOG_FILE_EXTENSION))
				{
					eventTypes.Add(Path.GetFileNameWithoutExtension(path));
				}
			}
			return eventTypes;
		}

		/// <summary>
		/// The entries of the event type, read from the device the first time.
		/// </summary>
		private List<string> GetEntries(string eventType)
		{
			List<string> entries;
			if (_logs.TryGetValue(eventType, out entries))
			{
				return entries;
			}

			entries = null;
			string path = GetLogPath(eventType);
			try
			{
				if (File.Exists(path))
				{
					entries = JsonConvert.DeserializeObject<List<string>>(File.ReadAllText(path));
				}
			}
			catch (Exception e)
			{
				Debug.LogWarning("TraceLogManager: could not read log " + eventType + ": " + e.Message);
			}

			entries = entries ?? new List<string>();
			_logs[eventType] = entries;
			return entries;
		}

		private static void Save(string eventType, List<string> entries)
		{
			try
			{
				Directory.CreateDirectory(LogFolder);
				File.WriteAllText(GetLogPath(eventType), JsonConvert.SerializeObject(entries, Formatting.Indented));
			}
			catch (Exception e)
			{
				Debug.LogWarning("TraceLogManager: could not write log " + eventType + ": " + e.Message);
			}
		}

		#endregion
	}
}
