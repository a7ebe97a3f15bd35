/*
 * Debug panel that writes the operating system, device model, device name and device unique
 * identifier to a text label, one per line.
 */
using System.Text;
using PirateKings.Debug.AdminPanel.Common;
using UnityEngine;
using UnityEngine.UI;


namespace PirateKings.Debug.AdminPanel.MainScene
{
    /// <summary>
    /// A panel for debugging purpose with several tools
    /// </summary>
    public class SystemInfoDebugPanel : BasicOpenPanel
    {
        [SerializeField]
        private Text _systemInfoText;

        /// <summary>
        /// The text is built once at Start, so it isn't refreshed when the panel is toggled later.
        /// </summary>
        protected void Start()
        {
            SetupSysInfoText();
        }

        private void SetupSysInfoText()
        {
            StringBuilder builderSystemInfo = new StringBuilder();
            builderSystemInfo.AppendLine("OS: " + SystemInfo.operatingSystem);
            builderSystemInfo.AppendLine("Device Model: " + SystemInfo.deviceModel);
            builderSystemInfo.AppendLine("Device Name: " + SystemInfo.deviceName);
            builderSystemInfo.AppendLine("Device Id: " + SystemInfo.deviceUniqueIdentifier);

            _systemInfoText.text = builderSystemInfo.ToString();
        }
    }
}
