/*
 * Prelogin debug panel that switches the selected Facebook app between index 0 and index 1 and
 * shows the resulting AppId on a label.
 */
using Facebook.Unity;
using PirateKings.Debug.AdminPanel.Common;
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.Debug.AdminPanel.PreloginScene
{
    /// <summary>
    /// This panel allows you to change the facebook AppId
    /// </summary>
    public class ChangeFacebookIdAdminPanel : BasicOpenPanel
    {
        [SerializeField]
        private Text _facebookAppIdText;

        protected void Start()
        {
            SetFacebookAppIdText(FacebookSettings.AppId);
        }

        public void OnProductionFacebookId()
        {
            SetFacebookAppIdIndex(0);
        }

        private void SetFacebookAppIdIndex(int index)
        {
            FacebookSettings.SelectedAppIndex = index;
                            // The FB service's init flag is cleared after changing the index,
                            // before the label is refreshed.
                            global::MideRel.JellyServiceLocator.FB.IsInit = false;

            // AppId is read again after the index change, so the label shows the id for the new
            // selection.
            SetFacebookAppIdText(FacebookSettings.AppId);
        }

        private void SetFacebookAppIdText(string fbAppIdStr)
        {
            _facebookAppIdText.text = fbAppIdStr;
        }

        public void OnDevelopmentFacebookId()
        {
            SetFacebookAppIdIndex(1);
        }
    }
}
