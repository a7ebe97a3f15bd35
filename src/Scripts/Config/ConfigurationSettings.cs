using System;
using System.Collections.Generic;

using UnityEngine;

namespace Scripts.Config
{
    /// <summary>
    /// This class is a wrapper for all ConfigSettings, and handles
    /// all processing on the config data.
    /// </summary>
    public class ConfigurationSettings : ScriptableObject
    {
        #region Constants

        /// <summary>
        /// The name of the config settings menu item, seen in the Unity config editor window.
        /// </summary>
        public const string SETTINGS_MENU_NAME = "Configuration";

        /// <summary>
        /// The name of the config settings file.
        /// </summary>
        private const string SETTINGS_ASSET_NAME = "MasterConfigSettings";

        private const string NEW_SETTINGS_ASSET_NAME = "NewConfigSettings";

        /// <summary>
        /// The Assets Folder Name
        /// </summary>
        private const string ASSETS_FOLDER_NAME = "Assets";

        /// <summary>
        /// The Resources Folder Name
        /// </summary>
        private const string RESOURCES_FOLDER_NAME = "Resources";

        /// <summary>
        /// The filepath to the Configuration folder
        /// </summary>
        private const string CONFIGURATION_FOLDER_NAME = "Configuration";

        /// <summary>
        /// The config settings files extension.
        /// </summary>
        private const string ASSET_EXTENSION = ".asset";

        /// <summary>
        /// The path to the folder where the configuration settings are saved.
        /// This path is relative to the Assets data path.
        /// </summary>
        private const string ASSETS_RESOURCES_FOLDER_PATH = "Assets/Resources";

        //A resource path, since configurations are in resources!
        private const string ASSETS_FOLDER_PATH = "Assets/Resources/Configuration";

        /// <summary>
        /// The folder where all the currently supported platform configurations are.
        /// </summary>
        private static readonly string OperationSystemConfigFolderPath = Application.dataPath + ASSETS_FOLDER_PATH;
        #endregion

        #region Fields

        /// <summary>
        /// This is the singleton instance, we do not support multiple instances of this class.
        /// </summary>
        private static ConfigurationSettings _instance;

        /// <summary>
        /// The currently selected configuration in the list of configurations
        /// </summary>
        [SerializeField, HideInInspector]
        private int _selectedConfigIndex;

        /// <summary>
        /// Our list of Config Settings
        /// </summary>
        [SerializeField]
        private List<ConfigSetting> _configSettings = new List<ConfigSetting>();

        #endregion

        #region Properties

        public static int SelectedConfigIndex
        {
            get
            {
                // Goes through Instance, which loads or creates the settings on first use.
                return Instance._selectedConfigIndex;
            }

            set
            {
                if (Instance._selectedConfigIndex != value)
                {
                    Instance._selectedConfigIndex = value;
                }
            }
        }

        public static string[] SettingsNames
        {
            get
            {
                // Names keep list order, so entry i matches SelectedConfigIndex i.
                string[] names = new string[Instance._configSettings.Count];

                for (int i = 0; i < Instance._configSettings.Count; i++)
                {
                    ConfigSetting config = Instance._configSettings[i];
                    names[i] = config.ConfigTypeName;
                }

                return names;
            }
        }

        /// <summary>
        /// A wrapper method for access to each config settings property
        /// </summary>
        public static ConfigSetting Config
        {
            get
            {
                // Throws when the list is empty or the index is past its end.
                return Instance._configSettings[SelectedConfigIndex];
            }
        }

        private static ConfigurationSettings Instance
        {
            get
            {
                // Unity's null check also treats a destroyed asset as missing and reloads it.
                if (_instance == null)
                {
                    // Loads "Configuration/MasterConfigSettings" from a Resources folder;
                    // Resources paths take no extension.
                    _instance = Resources.Load(CONFIGURATION_FOLDER_NAME + "/" + SETTINGS_ASSET_NAME) as ConfigurationSettings;
                    if (_instance == null)
                    {
                        // The fallback lives only in memory and has an empty list, so Config
                        // throws on it.
                        _instance = CreateInstance<ConfigurationSettings>();
                    }
                }

                return _instance;
            }
        }

        public static int GetIndexConfigByName(string configName)
        {
            for (int i = 0; i < Instance._configSettings.Count; i++)
            {
                ConfigSetting conf = Instance._configSettings[i];
                if (conf.name.Equals(configName, StringComparison.InvariantCultureIgnoreCase))
                {
                    return i;
                }
            }

            // An unknown name gives 0, the same as a match on the first entry.
            return 0;
        }

        #endregion
    }
}
