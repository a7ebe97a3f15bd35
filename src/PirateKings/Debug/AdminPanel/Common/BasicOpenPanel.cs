using UnityEngine;

namespace PirateKings.Debug.AdminPanel.Common
{
    /// <summary>
    /// This is the basic class for opening a panel
    /// </summary>
    public class BasicOpenPanel : MonoBehaviour
    {
        [SerializeField]
        private GameObject _panel;

        /// <summary>
        /// Called when clicking on the trigger button for this panel
        /// </summary>
        public void OnChangePanelState()
        {
            // Each click flips the panel. Unlike AbstractAdminPanel, no label is updated.
            _panel.SetActive(!_panel.activeSelf);
        }
    }
}
