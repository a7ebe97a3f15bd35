// Stand-in for the Facebook SDK (Facebook.Unity): the settings asset with the app ids and which one is used.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    /// <summary>
    /// The SDK's settings: the list of app ids and the index of the one in use. Read from the Resources asset
    /// "FacebookSettings" where there is one, else the defaults below.
    /// </summary>
    public class FacebookSettings : ScriptableObject
    {
        private static FacebookSettings _instance;

        [SerializeField]
        private int selectedAppIndex = 0;

        [SerializeField]
        private List<string> appIds = new List<string> { "YOUR_FACEBOOK_APP_ID", "YOUR_FACEBOOK_DEV_APP_ID" };

        #region Properties

        /// <summary>Index in the list of app ids of the one in use.</summary>
        public static int SelectedAppIndex
        {
            get { return Instance.selectedAppIndex; }
            set { Instance.selectedAppIndex = value; }
        }

        /// <summary>The app id in use, or "0" when the index is out of the list.</summary>
        public static string AppId
        {
            get
            {
                FacebookSettings settings = Instance;
                if (settings.appIds == null || settings.selectedAppIndex < 0 || settings.selectedAppIndex >= settings.appIds.Count)
                {
                    return "0";
                }
                return settings.appIds[settings.selectedAppIndex];
            }
        }

        private static FacebookSettings Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = Resources.Load("FacebookSettings") as FacebookSettings;
                    if (_instance == null)
                    {
                        _instance = CreateInstance<FacebookSettings>();
                    }
                }
                return _instance;
            }
        }

        #endregion
    }
}
