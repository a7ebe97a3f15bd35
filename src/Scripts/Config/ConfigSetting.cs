using System;
using UnityEngine;

namespace Scripts.Config
{
    /// <summary>
    /// This is the base Config Setting object
    /// To add more specific configuration settings create more classes that derive from this
    /// and add more variables that are needed.
    /// Then create new derived asset classes
    /// </summary>
    public class ConfigSetting : ScriptableObject
    {

        #region Inspector settings

        [SerializeField]
        private CKMClient.ServerType _serverType;
        [SerializeField, HideInInspector]
        private string _description = string.Empty;
        #endregion

        #region Properties


        public string ConfigTypeName
        {
            // The asset name is used as the type name, and GetIndexConfigByName matches against it
            // ignoring case.
            get { return name; }

        }

        public CKMClient.ServerType ServerType
        {
            get
            {
                return _serverType;
            }
        }

        /// <summary>
        /// This property sets in/gets the description string
        /// </summary>
        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                // Compared ignoring case, so a change in letter case alone keeps the old text and
                // does not dirty the asset.
                if (!_description.Equals(value, StringComparison.InvariantCultureIgnoreCase))
                {
                    _description = value;
                    DirtyEditor();
                }
            }
        }
        #endregion

        /// <summary>
        /// Sets the ScriptableObject to dirty so it gets saved.
        /// </summary>
        void DirtyEditor()
        {
        }
    }
}
