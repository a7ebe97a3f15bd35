/*
 * Admin panel that shows the login response key when one exists and offers buttons to wipe player
 * prefs and cached asset bundles and to send or delete the trace log.
 */
using PirateKings.Debug.AdminPanel.Common;
using UnityEngine;
using UnityEngine.UI;


namespace PirateKings.Debug.AdminPanel.MainScene
{
    /// <summary>
    /// Main admin panel in the game
    /// </summary>
    public class MainAdminPanel : AbstractAdminPanel
    {
        [SerializeField]
        private InputField _secretKeyInputField;

        protected void OnEnable()
        {
            // Before login there is no response, so the field keeps its current text.
            if (LoginResponseContainer.LoginResponse != null)
            {
                _secretKeyInputField.text = LoginResponseContainer.LoginResponse.Key;
            }
        }

        public void ClearPlayerPrefs()
        {
            PlayerPrefs.DeleteAll();
        }

        public void SendTraceLog()
        {
            ExternalLinkManager.SendTraceLog();
        }

        public void ClearAssetBundles()
        {
            // Clears Unity's asset bundle cache, so bundles must be downloaded again.
            Caching.CleanCache();
        }

        public void DeleteTraceLog()
        {
            global::MideRel.JellyServiceLocator.TraceLogManager.DeleteLog("Main");
        }
    }
}
