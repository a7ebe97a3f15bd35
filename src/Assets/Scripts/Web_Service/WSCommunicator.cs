#region Using Directives

using UnityEngine;
#endregion

namespace Assets.Scripts.Web_Service
{
    /// <summary>
    /// One HTTP request to the web service: a POST of the JSON body to the endpoint URL (a GET when
    /// there is no body), read by polling isDone/error and then text. A request that has not
    /// finished within its timeout ends with an error.
    /// </summary>
    public class WSCommunicator
    {
        #region Private Variables

        private readonly WWW _www;
        private readonly float _timeout;
        private readonly float _startTime;
        private string _timeoutError;

        #endregion

        #region Public functions

        /// <summary>
        /// Starts the request at once.
        /// </summary>
        /// <param name="url">The full endpoint URL.</param>
        /// <param name="postData">The JSON body; null sends a GET.</param>
        /// <param name="timeout">Seconds (real time) before the request counts as failed; 0 or less waits forever.</param>
        public WSCommunicator(string url, byte[] postData, float timeout)
        {
            _timeout = timeout;
            _startTime = Time.realtimeSinceStartup;
            _www = postData == null ? new WWW(url) : new WWW(url, postData);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// The URL of the request.
        /// </summary>
        public string url
        {
            get { return _www.url; }
        }

        /// <summary>
        /// True once the answer is in, or the request failed or timed out.
        /// </summary>
        public bool isDone
        {
            get { return _www.isDone || !string.IsNullOrEmpty(error); }
        }

        /// <summary>
        /// The error of a failed or timed-out request, else null.
        /// </summary>
        public string error
        {
            get
            {
                if (_timeoutError != null)
                {
                    return _timeoutError;
                }
                if (!_www.isDone && _timeout > 0 && Time.realtimeSinceStartup - _startTime > _timeout)
                {
                    _timeoutError = "Request timeout";
                    _www.Dispose();
                    return _timeoutError;
                }
                return _www.isDone ? _www.error : null;
            }
        }

        /// <summary>
        /// The answer's body.
        /// </summary>
        public string text
        {
            get { return _www.text; }
        }

        #endregion
    }
}
