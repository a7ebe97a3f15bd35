#region Using Directives

using System;
using System.Collections;

using UnityEngine;
#endregion

namespace Assets.Scripts.Web_Service
{
    /// <summary>
    /// The communicator the client talks to the game's web service with: a failed or timed-out call
    /// is sent again, unchanged, after RetryMinDelay, until MaxTimeoutRetries attempts failed; a
    /// response that says the client is out of sync raises OnOutOfSync instead of reaching the
    /// callbacks.
    /// </summary>
    public class SimpleRetryCommunicator : ServerCommunicator
    {
        #region Public functions

        public SimpleRetryCommunicator(GameObject owner, Func<IEnumerator, Coroutine> coroutineStarter, int maxTimeoutRetries, string serverBaseAddress, float retryMinDelay, float requestTimeout, Action onTimeout, Action onCompleteConnectionFailure, Action onOutOfSync)
            : base(owner, coroutineStarter, maxTimeoutRetries, serverBaseAddress, retryMinDelay, requestTimeout, onTimeout, onCompleteConnectionFailure, onOutOfSync)
        {
        }

        #endregion

        #region Protected functions

        /// <summary>
        /// Accepts every response but ClientOutOfSync, which raises OnOutOfSync.
        /// </summary>
        protected override bool AttemptProcessResponse(BaseServerResponse result)
        {
            if (result.ErrorCode == ErrorCodeType.ClientOutOfSync)
            {
                Debugger.Log("Client out of sync on " + CurrentFunctionName, Debugger.LogLevelType.Warn, _owner);
                if (OnOutOfSync != null)
                    OnOutOfSync();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sends the failed command again once RetryMinDelay has passed since its last attempt
        /// started. The service stays busy meanwhile, so no queued call slips in before the retry.
        /// </summary>
        protected override IEnumerator RequestRetry<T>(int retryCount)
        {
            object command = _currentCommand;
            _isCalling = true;

            while (Time.time < _nextRetryMinTime)
            {
                yield return null;
            }

            _currentCommand = command;
            Debugger.Log(string.Format("Retry {0} of {1}", retryCount, CurrentFunctionName), Debugger.LogLevelType.Log, _owner);
            yield return _coroutineStarter(WebServiceCall<T>(retryCount));
        }

        #endregion
    }
}
