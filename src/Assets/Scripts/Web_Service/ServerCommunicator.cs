/*
 * Sends one web-service request at a time as a chain of Unity coroutines and reports each result
 * or failure to caller callbacks. A public WebServiceCall waits until no call is in flight, then
 * stores the request as a WebCommand in _currentCommand. It then runs the protected
 * WebServiceCall<T>(retryCount), which builds the URL, polls the request, parses the JSON reply
 * and runs the callbacks if the subclass's AttemptProcessResponse accepts the result. Timeouts,
 * transport errors and unparseable replies clear _isCalling and start the subclass's
 * RequestRetry<T> with retryCount + 1. Once retryCount reaches MaxTimeoutRetries,
 * ConnectionFailure hands each callback a fresh response flagged IsConnectionFailure.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using UnityEngine;

using Assets.Scripts.Web_Service.ServerObjects.Requests;
#endregion

namespace Assets.Scripts.Web_Service
{
    public abstract class ServerCommunicator
    {
        #region Private Variables

        // Other private vars
        protected readonly GameObject _owner;
        /// <summary>
        /// Used by BuildURL as the first segment of every request URL, before the function name.
        /// </summary>
        private readonly string ServerBaseAddress;

        // We want to keep retrying the operation until overall success, so we can't know the number of retries ahead of time.
        // MaxTimeoutRetries: The maximum amount of retries that can timeout.
        // RetryMinDelay: The minimum amount of time between returning the response and sending a retry.
        protected int MaxTimeoutRetries;
        protected float RetryMinDelay;
        
        // Service status vars
        protected bool _isCalling;
        /// <summary>
        /// _isCalling is set just before each attempt is sent and cleared by EndWebServiceCall on
        /// each exit path; the public entry point waits while it is set. _nextRetryMinTime is set
        /// to Time.time + RetryMinDelay at the start of each attempt.
        /// </summary>
        protected float _nextRetryMinTime;
        
        // Service failure contigency actions
        protected Action OnTimeout;
        /// <summary>
        /// Invoked by ConnectionFailure once retries are exhausted, before the callbacks receive
        /// their failure response.
        /// </summary>
        protected Action OnCompleteConnectionFailure;
		protected Action OnOutOfSync;
		
		// General result of the web service call
		protected string CurrentFunctionName;
		
        // Function to start a coroutine
        protected Func<IEnumerator, Coroutine> _coroutineStarter;

        // Vars to keep issued command if we need to retry it:
        protected object _currentCommand;
        
        // service failure timeout duration
        protected float RequestTimeout;

        // flags for simulating server failure
        public bool SimulateFailure;
        /// <summary>
        /// WebServiceCall&lt;T&gt;(int) sets SimulateTimeout back to false whenever a real timeout
        /// occurs.
        /// </summary>
        public bool SimulateTimeout;

        #endregion

        #region Public functions

        /// <summary>
        /// Holds everything needed to resend one request. It is stored untyped in _currentCommand
        /// and cast back to WebCommand&lt;T&gt; on each attempt, so the T used to store it must
        /// match the T of every later attempt, or the cast throws.
        /// </summary>
        protected class WebCommand<T> where T : BaseServerResponse
        {
            public readonly string functionName;
            public readonly byte[] postData;
            public readonly string[] parameters;
            public readonly List<Action<T>> callbacks;

            public WebCommand( string functionName, byte[] postData, string[] parameters, List<Action<T>> callbacks )
            {
                this.functionName = functionName;
                this.postData = postData;
                this.parameters = parameters;
                this.callbacks = callbacks;
            }
        }

        /// <summary>
        /// Every nested coroutine in this class is started through coroutineStarter, so the owner
        /// decides which component runs them.
        /// </summary>
        protected ServerCommunicator( GameObject owner, Func<IEnumerator, Coroutine> coroutineStarter, int maxTimeoutRetries, string serverBaseAddress, float retryMinDelay, float requestTimeout, Action onTimeout, Action onCompleteConnectionFailure, Action onOutOfSync )
        {
            _owner = owner;
            _coroutineStarter = coroutineStarter;
            MaxTimeoutRetries = maxTimeoutRetries;
            ServerBaseAddress = serverBaseAddress;
            RetryMinDelay = retryMinDelay;
            RequestTimeout = requestTimeout;
            OnTimeout = onTimeout;
            OnCompleteConnectionFailure = onCompleteConnectionFailure;
            OnOutOfSync = onOutOfSync;
        }

        /// <summary>
        /// Acts as the gate for success: callbacks run only when this returns true for the parsed
        /// response.
        /// </summary>
        protected abstract bool AttemptProcessResponse(BaseServerResponse result);

		// RequestRetry is a special overridable function, since each service that extends this class may have a different way of dealing with our server.
		protected abstract IEnumerator RequestRetry<T>(int retryCount) where T : BaseServerResponse, new();


		public bool IsCallingWebService
        {
            get { return _isCalling; }
        }

        /// <summary>
        /// A delayAmount of zero or less skips the wait. The call then runs as its own coroutine,
        /// and this coroutine waits for it to finish.
        /// </summary>
        public virtual IEnumerator WebServiceCallWithDelay<T>( string functionName, byte[] postData,
                                                       List<Action<T>> callbacks, int retryCount, float delayAmount, params string[] parameters)
            where T : BaseServerResponse, new()
        {
            if (delayAmount > 0)
            {
                yield return new WaitForSeconds(delayAmount);
            }
            yield return _coroutineStarter(WebServiceCall(functionName, postData, callbacks, retryCount, parameters));
        }

        /// <summary>
        /// Polls once per frame while another call is in flight, then overwrites
        /// CurrentFunctionName and _currentCommand, so only the latest stored command can be
        /// retried.
        /// </summary>
        public virtual IEnumerator WebServiceCall<T>( string functionName, byte[] postData,
			                                        List<Action<T>> callbacks, int retryCount, params string[] parameters)
            where T : BaseServerResponse, new()
        {
            while (IsCallingWebService)
            {
                yield return null;
            }
            
            CurrentFunctionName = functionName;
            _currentCommand = new WebCommand<T>(functionName, postData, parameters, callbacks);
            
            yield return _coroutineStarter(WebServiceCall<T>(retryCount));
        }
        #endregion

        #region Private functions

        /// <summary>
        /// Runs one attempt of the stored command; retryCount counts the earlier failed attempts.
        /// </summary>
        protected IEnumerator WebServiceCall<T>(int retryCount) where T : BaseServerResponse, new()
        {
            WebCommand<T> command = (WebCommand<T>) _currentCommand;

            // With MaxTimeoutRetries 3 and a first call at retryCount 0, the attempts at 0, 1 and
            // 2 are sent, and the attempt at 3 reports failure without sending anything.
            if (retryCount >= MaxTimeoutRetries)
            {
                ConnectionFailure(command.callbacks);
                yield break;
            }

            _isCalling = true;

            _nextRetryMinTime = Time.time + RetryMinDelay;
            string url = BuildURL(command.functionName, command.parameters);
            WSCommunicator www = new WSCommunicator(url, command.postData, 10.0f);     // by using a WSCommunicator class, we allow an easier extension of other client requests that we want to send to our web service

            Debugger.Log(string.Format("{1} Wait for WWW ({0})", www.url, DateTime.Now.ToString("T")), Debugger.LogLevelType.Log, _owner);

            // Add timeout and error checking
            float timeout = Time.time + RequestTimeout;
            // Stops polling when the request finishes or reports an error. The timeout is measured
            // with Time.time, which is scaled game time, so it does not advance while
            // Time.timeScale is zero.
            while ((!www.isDone) && (string.IsNullOrEmpty(www.error)))
            {
                if (Time.time >= timeout)
                {
                    SimulateTimeout = false;
                    Debugger.Log(string.Format("{0} WWW timeout", DateTime.Now.ToString("T")), Debugger.LogLevelType.Log, _owner);

                    // _isCalling is cleared before the retry starts, because the public entry
                    // point waits while it is set.
                    EndWebServiceCall();
                    _coroutineStarter(RequestRetry<T>(retryCount + 1));

                    if (OnTimeout != null)
                        OnTimeout();

                    yield break;
                }
                yield return null;
            }

            // A transport error is retried like a timeout, but OnTimeout is not invoked.
            if (!string.IsNullOrEmpty(www.error))
            {
                Debugger.Log("WWW error - retrying: " + url + ": " + www.error, Debugger.LogLevelType.Error, _owner);
                EndWebServiceCall();
                _coroutineStarter(RequestRetry<T>(retryCount + 1));
                yield break;
            }

            Debugger.Log("WWW returned " + www.url, Debugger.LogLevelType.Log, _owner);              // Currently not printing the response.

            // With no callbacks, the reply is never read or parsed and AttemptProcessResponse is
            // skipped; the call just ends.
            if (command.callbacks != null && command.callbacks.Count > 0)
            {
                T result = null;

                string responseText = GetResponseText(www);

                // result is assigned only if LoadJsonData invokes the lambda, so it stays null
                // when parsing yields nothing.
                yield return _coroutineStarter(
                    JsonUtil.LoadJsonData(responseText, (T r) => { result = r; })
                );

                // An unparseable reply is handled like a timeout: a retry is started and OnTimeout
                // fires.
                if (result == null )
                {
                    EndWebServiceCall();
                    _coroutineStarter(RequestRetry<T>(retryCount + 1));
                    if (OnTimeout != null)
                        OnTimeout();
                    yield break;
                }

                // If the response is rejected, no callback runs and no retry is started; the call
                // ends quietly below.
                if (AttemptProcessResponse(result))
                {
                    if (command.callbacks != null)
                        foreach (Action<T> callback in command.callbacks)
                            if (callback != null)
                                callback(result);
                }
            }
            EndWebServiceCall();
        }

        /// <summary>
        /// Override this to change how the reply body is read before JSON parsing.
        /// </summary>
        protected virtual string GetResponseText(WSCommunicator communicator)
        {
            return communicator.text;
        }

        protected void EndWebServiceCall()
        {
            _isCalling = false;
        }

        /// <summary>
        /// Ends the call, notifies OnCompleteConnectionFailure and drops the stored command. It
        /// then gives each callback one shared new T whose IsConnectionFailure is true, so callers
        /// can tell this case apart from a server reply.
        /// </summary>
        protected void ConnectionFailure<T>(List<Action<T>> callbacks) where T : BaseServerResponse, new()
        {
            _isCalling = false;
            EndWebServiceCall();
            
            if (OnCompleteConnectionFailure != null)
                OnCompleteConnectionFailure();

            _currentCommand = null;

            if (callbacks != null)
            {
                T a = new T();
                a.IsConnectionFailure = true;
                foreach (Action<T> callback in callbacks)
                {
                    callback(a);
                }
            }
        }

        protected string BuildURL(string FunctionName, params string[] parameters)
        {
            var url = new StringBuilder(string.Format("{0}/{1}", ServerBaseAddress, FunctionName));
            if (parameters != null && parameters.Length > 0)
            {
                foreach (var parameter in parameters)
                {
                    url.AppendFormat("/{0}", parameter);
                }
            }
            else
            {
                url.Append("/");
            }

            url.AppendFormat("?{0}", DateTime.Now.ToOADate());

            // Round-trips the string through Uri so that AbsoluteUri returns it escaped and
            // normalised; a string that is not an absolute URI throws UriFormatException here.
            Uri uri = new Uri(url.ToString());
            // Empties the builder and reuses it for the normalised string.
            url.Length = 0;
            url.Append(uri.AbsoluteUri);

            return url.ToString();
        }
        #endregion
    }
}
