using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.Debug.AdminPanel.Common
{
    /// <summary>
    /// A common class for all new admin panels
    /// To add a new admin panel, just extend this class
    /// and add a field for the inherited class
    /// </summary>
    public abstract class AbstractAdminPanel : MonoBehaviour
    {
        private const string BUTTON_TEXT_OPEN = "Debug";
        private const string BUTTON_TEXT_CLOSE = "Close";

        [SerializeField]
        private GameObject _panel;
        [SerializeField]
        private Text _openPanelButtonText;

        public void OnOpenAdminPanel()
        {
            // Reads the state before toggling. The button reads "Close" while the panel is open
            // and "Debug" while it is closed.
            bool showDebugPanel = _panel.activeSelf;

            _panel.SetActive(!showDebugPanel);
            _openPanelButtonText.text = showDebugPanel ? BUTTON_TEXT_OPEN : BUTTON_TEXT_CLOSE;
        }
    }
}
