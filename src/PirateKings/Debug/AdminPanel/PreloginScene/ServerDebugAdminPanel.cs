/*
 * Admin panel that switches the client to a debug communicator and toggles simulated error flags
 * on it. Turning debug off reinitializes the client instead.
 */
using PirateKings.Debug.AdminPanel.Common;
using Scripts.Web_Service;

namespace PirateKings.Debug.AdminPanel.PreloginScene 
{
	public class ServerDebugAdminPanel : BasicOpenPanel 
    {
		DebugSimpleRetryCommunicator _communicator;

		public void OnDebugActivateToggle(bool isDebugActive)
		{
            if (isDebugActive)
            {
				// The returned communicator is cast and kept, and every flag toggle below writes
				// to this kept instance. Debug must therefore be turned on before any flag is set.
				_communicator = (DebugSimpleRetryCommunicator)JellySingletonHolder<ICKMClient, CKMClient>.Instance.SetupDebugCommunicator();
			} else
			{
				JellySingletonHolder<ICKMClient, CKMClient>.Instance.Reinit();
            }
		}

		public void OnAttemptToFBConnectOnNewUserToggle(bool isOn)
		{
			_communicator.IsAttemptToFBConnectOnNewUserError = isOn;
		}

		public void OnLoginConnectionFailureToggle(bool isOn)
		{
			_communicator.IsLoginConnectionFailure = isOn;
        }

        public void OnOldGameClientToggle(bool isOn)
        {
            _communicator.IsOldGameClientError = isOn;
        }

        public void OnOldGameServerToggle(bool isOn)
        {
            _communicator.IsOldGameServerError = isOn;
        }

		public void OnFBInvalidTokenToggle(bool isOn)
		{
            _communicator.IsFbTokenInvalidError = isOn;
        }

		public void OnGeneralConnectionErrorToggle(bool isOn)
		{
			_communicator.IsGeneralConnectionError = isOn;
		}
	}
}
