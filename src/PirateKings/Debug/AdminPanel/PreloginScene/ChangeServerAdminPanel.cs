/*
 * Admin panel that shows and changes which server the client targets. Choosing a named server type
 * sets it on the client and reinitializes the client. A custom address instead turns on the
 * prelogin data's override connection string and then reinitializes the client.
 */
using PirateKings.Debug.AdminPanel.Common;
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.Debug.AdminPanel.PreloginScene
{
    public class ChangeServerAdminPanel : BasicOpenPanel 
    {
        [SerializeField] Text _currentServerText;

        protected void Start()
        {
            SetCurrentServerText(JellySingletonHolder<ICKMClient, CKMClient>.Instance.TargetServer.ToString());
        }

        public void SetNewServerAddress(string serverTypeStr)
        {
			SetCurrentServerText(serverTypeStr);
            // The string must match a ServerType member name exactly, because Enum.Parse as called
            // here is case-sensitive and throws otherwise.
            CKMClient.ServerType wantedServerType = (CKMClient.ServerType)System.Enum.Parse(typeof(CKMClient.ServerType), serverTypeStr);
			JellySingletonHolder<ICKMClient, CKMClient>.Instance.TargetServer = wantedServerType;
			JellySingletonHolder<ICKMClient, CKMClient>.Instance.Reinit();
        }

		private void SetCurrentServerText(string serverTypeStr)
		{
			_currentServerText.text = serverTypeStr;
		}

        public void SetCustomServerAddress(InputField inputField)
        {
            string customServerAddress = inputField.text;
            // Without prelogin data, the custom address is ignored and the label is left as it
            // was.
            if (JellySingletonHolder<PreloginManager, PreloginManager>.Instance.Data != null)
            {
				SetCurrentServerText(customServerAddress);
                JellySingletonHolder<PreloginManager, PreloginManager>.Instance.Data.UseOverrideConnectionString = true;
                JellySingletonHolder<PreloginManager, PreloginManager>.Instance.Data.OverrideConnectionString = customServerAddress;
				JellySingletonHolder<ICKMClient, CKMClient>.Instance.Reinit();
            }
        }
    }
}
