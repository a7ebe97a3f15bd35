#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;

using Assets.Scripts.Web_Service;
using UnityEngine;
#endregion

namespace Scripts.Web_Service
{
    /// <summary>
    /// The communicator of the server debug panel: it talks to the server as the plain one does,
    /// but each flag that is set turns the next matching response into that error, and is then
    /// cleared. The login flags act on the login response; the general connection error on any
    /// call.
    /// </summary>
    public class DebugSimpleRetryCommunicator : SimpleRetryCommunicator
    {
        #region Public Variables

        public bool IsAttemptToFBConnectOnNewUserError;
        public bool IsFbTokenInvalidError;
        public bool IsGeneralConnectionError;
        public bool IsLoginConnectionFailure;
        public bool IsOldGameClientError;
        public bool IsOldGameServerError;

        #endregion

        #region Public functions

        public DebugSimpleRetryCommunicator(GameObject owner, Func<IEnumerator, Coroutine> coroutineStarter, int maxTimeoutRetries, string serverBaseAddress, float retryMinDelay, float requestTimeout, Action onTimeout, Action onCompleteConnectionFailure, Action onOutOfSync)
            : base(owner, coroutineStarter, maxTimeoutRetries, serverBaseAddress, retryMinDelay, requestTimeout, onTimeout, onCompleteConnectionFailure, onOutOfSync)
        {
        }

        /// <summary>
        /// Answers the call with a connection failure, without sending it, when a connection flag
        /// applies; otherwise sends it as usual.
        /// </summary>
        public override IEnumerator WebServiceCall<T>(string functionName, byte[] postData, List<Action<T>> callbacks, int retryCount, params string[] parameters)
        {
            bool isLogin = typeof(T) == typeof(LoginResponse);
            if (IsGeneralConnectionError || (isLogin && IsLoginConnectionFailure))
            {
                if (isLogin && IsLoginConnectionFailure)
                    IsLoginConnectionFailure = false;
                else
                    IsGeneralConnectionError = false;

                while (IsCallingWebService)
                {
                    yield return null;
                }
                Debugger.Log("Debug communicator: simulated connection failure on " + functionName, Debugger.LogLevelType.Warn, _owner);
                ConnectionFailure(callbacks);
                yield break;
            }

            yield return _coroutineStarter(base.WebServiceCall(functionName, postData, callbacks, retryCount, parameters));
        }

        #endregion

        #region Protected functions

        /// <summary>
        /// Turns a login response into the error of the first login flag that is set.
        /// </summary>
        protected override bool AttemptProcessResponse(BaseServerResponse result)
        {
            if (result is LoginResponse)
            {
                if (IsAttemptToFBConnectOnNewUserError)
                {
                    IsAttemptToFBConnectOnNewUserError = false;
                    result.ErrorCode = ErrorCodeType.AttemptToFBConnectOnNewUser;
                }
                else if (IsOldGameClientError)
                {
                    IsOldGameClientError = false;
                    result.ErrorCode = ErrorCodeType.OldGameClient;
                }
                else if (IsOldGameServerError)
                {
                    IsOldGameServerError = false;
                    result.ErrorCode = ErrorCodeType.OldGameServer;
                }
                else if (IsFbTokenInvalidError)
                {
                    IsFbTokenInvalidError = false;
                    result.ErrorCode = ErrorCodeType.FBTokenInvalid;
                }
            }
            return base.AttemptProcessResponse(result);
        }

        #endregion
    }
}
