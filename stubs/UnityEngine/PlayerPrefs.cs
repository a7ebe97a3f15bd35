// Stand-in for the Unity engine: PlayerPrefs, small saved settings, in a JSON file under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    /// <summary>
    /// Saved key/value settings: a JSON file (PlayerPrefs.json) in Application.persistentDataPath, read on first use and
    /// written on each change, on Save and on quit, so that a second run reads what the first saved.
    /// </summary>
    public sealed class PlayerPrefs
    {
        private sealed class Store
        {
            public Dictionary<string, int> Ints = new Dictionary<string, int>();
            public Dictionary<string, float> Floats = new Dictionary<string, float>();
            public Dictionary<string, string> Strings = new Dictionary<string, string>();
        }

        private static readonly object _lock = new object();
        private static Store _store;
        private static string _file;

        private static Store Data
        {
            get
            {
                if (_store == null)
                {
                    _file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                    _store = File.Exists(_file) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(_file)) : null;
                    if (_store == null)
                    {
                        _store = new Store();
                    }
                }
                return _store;
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            lock (_lock)
            {
                int value;
                return Data.Ints.TryGetValue(key, out value) ? value : defaultValue;
            }
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            lock (_lock)
            {
                float value;
                return Data.Floats.TryGetValue(key, out value) ? value : defaultValue;
            }
        }

        public static string GetString(string key, string defaultValue = "")
        {
            lock (_lock)
            {
                string value;
                return Data.Strings.TryGetValue(key, out value) ? value : defaultValue;
            }
        }

        public static void SetInt(string key, int value)
        {
            lock (_lock)
            {
                Remove(key);
                Data.Ints[key] = value;
                // Each change is written to disk at once, unlike Unity, which keeps changes in
                // memory until Save or quit.
                Write();
            }
        }

        public static void SetFloat(string key, float value)
        {
            lock (_lock)
            {
                Remove(key);
                Data.Floats[key] = value;
                Write();
            }
        }

        public static void SetString(string key, string value)
        {
            lock (_lock)
            {
                Remove(key);
                Data.Strings[key] = value ?? string.Empty;
                Write();
            }
        }

        public static void DeleteKey(string key)
        {
            lock (_lock)
            {
                Remove(key);
                Write();
            }
        }

        public static void DeleteAll()
        {
            lock (_lock)
            {
                _ = Data;
                _store = new Store();
                Write();
            }
        }

        public static void Save()
        {
            lock (_lock)
            {
                if (_store != null)
                {
                    Write();
                }
            }
        }

        /// <summary>Forgets what was read, so the next use reads the file again (the path may have moved).</summary>
        internal static void Forget()
        {
            lock (_lock)
            {
                _store = null;
            }
        }

        private static void Remove(string key)
        {
            Data.Ints.Remove(key);
            Data.Floats.Remove(key);
            Data.Strings.Remove(key);
        }

        private static void Write()
        {
            Store data = Data;
            string temp = _file + ".tmp";
            File.WriteAllText(temp, JsonConvert.SerializeObject(data, Formatting.Indented));
            File.Move(temp, _file, true);
        }
    }
}
