using MideRel;
using MideRel.FacebookConnector;
using MideRel.FacebookConnector.Concrete.DebugConnectors;
using PirateKings.Debug.AdminPanel.Common;

namespace PirateKings.Debug.AdminPanel.PreloginScene {
    public class FacebookDebugPanel : BasicOpenPanel {
        private bool _isDebugActive;

        /// <summary>
        /// Swaps the registered Facebook connector: a debug one while on, the normal registration
        /// when off. The Facebook proxy then takes the connector now registered.
        /// </summary>
        public void OnDebugActivateToggle(bool isDebugActive) {
            _isDebugActive = isDebugActive;
            if (_isDebugActive) {
                JellyServiceLocator.IocContainer.Register<AbstractFacebookConnector, DebugMobileFacebookConnector>(new DebugMobileFacebookConnector());
            } else {
                JellyServiceLocator.RegisterFacebook();
            }
            FacebookProxy.Instance.Init();
        }

        public void OnPermissionFailToggle(bool isOn) {
            // The cast expects FB to be the debug connector registered above; the flag guards
            // that.
            if (_isDebugActive) {
                var realFb = (DebugMobileFacebookConnector)JellyServiceLocator.FB;
                realFb.IsPermissionFail = isOn;
            }
        }
    }
}
