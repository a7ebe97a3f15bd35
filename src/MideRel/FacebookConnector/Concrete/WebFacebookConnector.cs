/*
 * Bridges the game to a Facebook JavaScript layer on the hosting page through
 * Application.ExternalCall, and turns the replies into FBResult objects. Each outgoing request
 * registers a typed callback under a new integer ID and passes that ID to JavaScript. Replies
 * arrive at OnCallbackReceived, which is registered with the FBWebCallbackReceiver component, as
 * one string holding the ID, a separator and the payload. OnCallbackReceived looks up the
 * callback, builds a result according to the call type, invokes the callback and drops the entry.
 * Init must run first because it creates the callback table, and its coroutine blocks until the
 * Init reply sets IsInit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Facebook.MiniJSON;
using Facebook.Unity;
using MideRel.Coroutines.Yields.ConcereteYields;
using MideRel.FacebookConnector.Configuration;
using MideRel.FacebookConnector.DataObjects;
using MideRel.FacebookConnector.Requests;
using MideRel.FacebookConnector.Responses;
using MideRel.Logs;
using MideRel.Utils;
using UnityEngine;

namespace MideRel.FacebookConnector.Concrete
{
    public class WebFacebookConnector : AbstractFacebookConnector
    {
        /// <summary>
        /// Tags each pending callback so that OnCallbackReceived knows how to turn the raw reply
        /// into a result.
        /// </summary>
        public enum FBCallbackType
        {
            Init,
            Login,
            API,
            Post,
            AppInvite,
            Purchase
        }

        /// <summary>
        /// The login success test is a plain substring search for this fragment anywhere in the
        /// reply text.
        /// </summary>
        const string                            LOGIN_RESPONSE_CONNECTED =	"\"status\":\"connected\"";
        /// <summary>
        /// Passed to JavaScript at init and used to split replies; a reply must contain it exactly
        /// once, so "7#!#{}" is ID 7 with the payload "{}".
        /// </summary>
        const string                            CALLBACK_ID_SEPERATOR =		"#!#";

        /// <summary>
        /// Becomes true only on a connected login reply, and Logout sets it back to false.
        /// </summary>
        bool                                    _isConnected =				false;
        FBWebCallbackReceiver                   _handler;

        /// <summary>
        /// Pending callbacks keyed by ID. The table is created in Init, so a request sent before
        /// Init would throw while registering its callback.
        /// </summary>
        Dictionary<int, BaseFBWebCallback>      _callbackDictionary;
        /// <summary>
        /// Taken from the authResponse of a login reply; it is null until then and again after
        /// Logout.
        /// </summary>
        string                                  _accessToken;

        List<string>                            _currentPermissions;

        /// <summary>
        /// Incremented before each registration, so the first ID handed out is 1; it is never
        /// reset, even if Init runs again.
        /// </summary>
        int                                     _callbackIndex = 0;


        #region Abstract implementation



        #region Init and login

        protected override IEnumerator Init ()
        {
            JalsaVio.Log("Starting Facebook init in WebConnector", JalsaVio.LogLevelType.Trace);

            // Reuses a receiver that is already on the helper object, otherwise adds one; the
            // receiver's GameObject name is passed to FacebookInit.
            _handler = JBMonoHelper.HelperGameObject.GetComponent<FBWebCallbackReceiver>() ??
                       JBMonoHelper.HelperGameObject.gameObject.AddComponent<FBWebCallbackReceiver>();

            _callbackDictionary = new Dictionary<int, BaseFBWebCallback>();
            // The table and the handler must be ready before FacebookInit is called, because the
            // Init reply is looked up by the ID registered in that call.
            _handler.InitCallbackHandler(OnCallbackReceived);

            // The API prefix is sent with every slash removed, while API calls prepend it
            // unchanged.
            Application.ExternalCall("FacebookInit",
                FacebookSettings.AppId,
                GetAPIPrefix().Replace("/", string.Empty),
                _handler.gameObject.name,
                CALLBACK_ID_SEPERATOR,
                GenerateCallbackId<IResult>(FBCallbackType.Init)
            );

            // Hang till init is completed
            while (!IsInit)
            {
                yield return new WaitForFrame();
            }
        }

        /// <summary>
        /// Fire-and-forget, with no callback registered. Parameters are sent as a JSON string, or
        /// null when absent, and value may be null.
        /// </summary>
        public override void SendEvent(string eventName, float? value = null, Dictionary<string, object> parameters = null)
        {
            JalsaVio.Log("Sending Facebook Web event: {0}", JalsaVio.LogLevelType.Log, eventName);

            var encodedParams = parameters != null ? JsonUtil.Serialize(parameters) : null;
            Application.ExternalCall("LogFacebookEvent", eventName, value, encodedParams);
        }

        /// <summary>
        /// Also fire-and-forget; the log line concatenates value and currency, so 4.99 and USD are
        /// logged as 4.99USD.
        /// </summary>
        public override void SendPurchaseEvent(float value, string currency, Dictionary<string, object> parameters = null)
        {
            JalsaVio.Log("Sending Facebook Web purchase: {0}", JalsaVio.LogLevelType.Log, value + currency);

            var encodedParams = parameters != null ? JsonUtil.Serialize(parameters) : null;
            Application.ExternalCall("LogFacebookPurchase", value, currency, encodedParams);

        }

        /// <summary>
        /// Returns a read-only wrapper over the stored list after a processed login, otherwise a
        /// new empty list, so callers cannot change the stored list through it.
        /// </summary>
        public override ICollection<string> GetCurrentPermissions()
        {
            return _currentPermissions == null ? new List<string>() : _currentPermissions.AsReadOnly();
        }


        /// <summary>
        /// Coroutine that starts a login, waits frame by frame until the reply delegate has stored
        /// a result, records the token and permissions, then yields the result as its last value.
        /// </summary>
        protected override IEnumerator LoginToFacebookCycle(FacebookPermissionScope fbPermScope, JBFBTypes.FacebookLoginCallback callback)
        {
            ILoginResult result = null;

            JalsaVio.Log("Starting FB Login from Web connector", JalsaVio.LogLevelType.Trace);

            LoginToFacebook(fbPermScope, delegate(ILoginResult fbResult)
            {
                result = fbResult;
            });

            // Wait for login response
            while (result == null)
            {
                yield return new WaitForFrame();
            }

            // Runs even for failed logins; a reply without authResponse is skipped there.
            ProcessLoginResult(result);

            yield return result;
        }


        /// <summary>
        /// Reads the access token from the raw JSON and, only when authResponse is present,
        /// replaces the stored permissions as well.
        /// </summary>
        void ProcessLoginResult(ILoginResult result)
        {
            if (string.IsNullOrEmpty(result.RawResult))
                return;

            var loginResponse = JsonUtil.Deserialize<FBLoginResponse>(result.RawResult);
            if (loginResponse == null || loginResponse.AuthResponse == null)
                return;

            _accessToken = loginResponse.AuthResponse.AccessToken;
            // The list is built from the static default permission set.
            _currentPermissions = GetPermissionsFromLoginResult();
        }

        /// <summary>
        /// Never returns null: an unset token reads as an empty string.
        /// </summary>
        protected override string GetAccessToken()
        {
            return string.IsNullOrEmpty(_accessToken) ? string.Empty : _accessToken;
        }

        /// <summary>
        /// Requests the whole scope, read and publish together, as one comma-separated string; the
        /// defaults give "email,public_profile,user_friends,publish_actions".
        /// </summary>
        protected override void LoginToFacebook(FacebookPermissionScope fbPermScope, FacebookDelegate<ILoginResult> callback)
        {
            JalsaVio.Log("Starting Facbook web Login", JalsaVio.LogLevelType.Trace);

            Application.ExternalCall("FacebookLogin",
                fbPermScope.GetFullPermissionScopeAsString(),
                _forceLoginForPermissions,
                GenerateCallbackId(FBCallbackType.Login, callback));
        }

        /// <summary>
        /// Only resets local state: no JavaScript call is made, and the callback runs synchronously
        /// before the method returns.
        /// </summary>
        public override void Logout(Action callback)
        {
            JalsaVio.Log("Logout not available for Facebook on Web", JalsaVio.LogLevelType.Trace);

            _isConnected = false;
            _currentPermissions = null;
            _accessToken = null;

            if (callback != null)
            {
                callback();
            }
        }

        #endregion


        #region API calls

        /// <summary>
        /// The HTTP method is sent lowercased, so GET becomes "get". The reply later goes through
        /// ParseFBResult, which puts Graph errors into Error.
        /// </summary>
        public override void API(string apiCall, HttpMethod method, FacebookDelegate<IGraphResult> callback, Dictionary<string, string> parameters = null)
        {
            JalsaVio.Log("Starting Facebook Web API call", JalsaVio.LogLevelType.Trace);

            var encodedParams = parameters != null ? JsonUtil.Serialize(parameters) : null;
            Application.ExternalCall("FacebookAPI",
                GetAPIPrefix() + apiCall,
                method.ToString().ToLower(),
                encodedParams,
                GenerateCallbackId(FBCallbackType.API, callback));
        }

        #endregion


        #region Share

        protected override void Post(FBPostRequest post, FacebookDelegate<IShareResult> callback = null)
        {

            JalsaVio.Log("Starting Facebook Web Post call", JalsaVio.LogLevelType.Trace);

            // Every null field becomes an empty string, so JavaScript always receives strings.
            var postTarget = post.TargetId ?? string.Empty;
            var link = post.Link ?? string.Empty;
            var linkName = post.LinkName ?? string.Empty;
            var caption = post.Caption ?? string.Empty;
            var description = post.Description ?? string.Empty;
            var imgUrl = post.ImgUrl ?? string.Empty;
            var mediaSource = post.MediaSource ?? string.Empty;
            var reference = post.Reference ?? string.Empty;

            var action = string.Empty;


            // The action object is built only when both name and URL are set; ActionName "Play"
            // with ActionUrl "u" gives { name:"Play", link:"u" }. The braces are passed as format
            // arguments because literal braces in a format string would need escaping.
            if (post.ActionName != null && post.ActionUrl != null)
            {
                action = string.Format("{0} name:\"{1}\", link:\"{2}\" {3}", "{", post.ActionName, post.ActionUrl, "}");
            }

            // Arguments are positional, and imgUrl is passed before description, unlike the field
            // order of FBPostRequest.
            Application.ExternalCall("FacebookPost",
                postTarget,
                link,
                linkName,
                caption,
                imgUrl,
                description,
                mediaSource,
                action,
                reference,
                GenerateCallbackId(FBCallbackType.Post, callback));

        }

        #endregion


        #region AppInvite

        protected override void SendAppInvite(FBAppInviteRequest request, FacebookDelegate<IAppRequestResult> callback = null)
        {
            JalsaVio.Log("Starting Facebook Web Invite call", JalsaVio.LogLevelType.Trace);

            // Target and exclude ID arrays become comma-separated strings. Filters is serialized
            // to its own JSON string and nested inside the payload, and a null MaxRecipients stays
            // null.
            var data = new Dictionary<string, object>
                           {
                               { "app_id", FacebookSettings.AppId },
                               { "method", "apprequests" },
                               { "to", ArrayToString(request.TargetIds) },
                               { "message", request.Message },
                               { "filters", Json.Serialize(request.Filters) },
                               { "exclude_ids", ArrayToString(request.ExcludeIds) },
                               { "max_recipients", request.MaxRecipients },
                               { "title", request.Title },
                               { "data", request.Data }
                           };
            // The whole dialog description reaches JavaScript as one JSON string.
            var jsonData = Json.Serialize(data);

            Application.ExternalCall("FacebookInvite", jsonData, GenerateCallbackId(FBCallbackType.AppInvite, callback));
        }
        #endregion

        #region Purchase

        /// <summary>
        /// Sends a pay dialog description for the item URL and request ID; the reply is later
        /// passed raw to the callback, without error parsing.
        /// </summary>
        public override void BuyItem(string itemUrl, string requestId, FacebookDelegate<FBResult> callback)
        {
            JalsaVio.Log("Starting Facebook Web purchase call", JalsaVio.LogLevelType.Trace);

            var data = new Dictionary<string, object>
                           {
                               { "app_id", FacebookSettings.AppId },
                               { "method", "pay" },
                               { "action", "purchaseitem" },
                               { "product", itemUrl },
                               { "request_id", requestId }
                           };
            var jsonData = Json.Serialize(data);

            Application.ExternalCall("FacebookPurchase", jsonData, GenerateCallbackId(FBCallbackType.Purchase, callback));
        }

        #endregion



        /// <summary>
        /// Joins with commas and no spaces. Null input gives an empty string and a null element
        /// adds nothing, so {"a", null, "b"} gives "a,,b".
        /// </summary>
        static string ArrayToString(params string[] parts)
        {
            if (parts == null)
                return string.Empty;

            var sb = new StringBuilder();
            foreach (var s in parts)
            {
                if (sb.Length > 0)
                    sb.Append(",");

                sb.Append(s);
            }

            return sb.ToString();
        }


        /// <summary>
        /// Returns the base class default; the same value is sent with its slashes stripped at init
        /// and used as-is as the API path prefix.
        /// </summary>
        protected override string GetAPIPrefix()
        {
            return DEFAULT_API_PREFIX;
        }

        #endregion

        public override bool IsConnected
        {
            get { return _isConnected; }
        }

        /// <summary>
        /// Each call takes the next ID and stores the wrapper until its reply arrives.
        /// </summary>
        private int GenerateCallbackId(BaseFBWebCallback fbWebCallback)
        {
            _callbackIndex++;
            _callbackDictionary.Add(_callbackIndex, fbWebCallback);

            return _callbackIndex;
        }

        /// <summary>
        /// Wraps a typed delegate so that callbacks of different result types share one table; a
        /// null delegate still reserves an ID, as Init's does.
        /// </summary>
        private int GenerateCallbackId<T>(FBCallbackType type, FacebookDelegate<T> callback = null) where T : IResult
        {
            return GenerateCallbackId(new FBWebCallback<T>(type, callback));
        }

        #region Callback handling

        /// <summary>
        /// Dispatch point for every JavaScript reply. A reply without exactly one separator, or
        /// with a non-integer ID, is logged and ignored, and so is a reply with an unknown ID. A
        /// known entry is handled and then removed, so a repeated reply for the same ID is ignored.
        /// </summary>
        private void OnCallbackReceived(string webResponse)
        {
            JalsaVio.Log("FacebookWebConnector: Got callback from JS", JalsaVio.LogLevelType.Log);

            // Split to callbackId and response
            var splitResonse = webResponse.Split(new string[] { CALLBACK_ID_SEPERATOR }, StringSplitOptions.None);

            int callbackId;
            if (splitResonse.Length != 2 || !int.TryParse(splitResonse[0], out callbackId))
            {
                JalsaVio.Log("FacebookWebConnector: got invalid response from JS", JalsaVio.LogLevelType.Error);
                return;
            }

            var fbResponse = splitResonse[1];

            // No callback found with given id
            if (!_callbackDictionary.ContainsKey(callbackId))
            {
                JalsaVio.Log("Didn't find callback ID in dictionary", JalsaVio.LogLevelType.Log);
                return;
            }


            var callback = _callbackDictionary[callbackId];

            JalsaVio.Log("Facebook web connector: got callback of type {0}", JalsaVio.LogLevelType.Trace, callback.CallbackType.ToString());
            switch (callback.CallbackType)
            {
                case FBCallbackType.Init:
                    // Ends the wait loop in Init; the reply text itself is not read.
                    IsInit = true;
                    break;

                case FBCallbackType.Login:

                    // Succeeded login
                    if (fbResponse.Contains(LOGIN_RESPONSE_CONNECTED))
                    {
                        _isConnected = true;
                        callback.Invoke(new FBResult(fbResponse));
                    }

                    // Failed login
                    else
                    {
                        // A failed login yields a result with a null RawResult and the reply text
                        // as Error.
                        callback.Invoke(new FBResult(null, fbResponse));
                    }

                    break;

                case FBCallbackType.API:
                    callback.Invoke(ParseFBResult(fbResponse));
                    break;

                case FBCallbackType.Post:
                    FBResult result;

                    // Empty post, no error:
                    if (string.IsNullOrEmpty(fbResponse) || fbResponse.Equals("{}"))
                    {
                        // An empty reply or "{}" is treated as a failure with a fixed message; any
                        // other text is passed on raw.
                        result = new FBResult(null, "Posting failed, no additional error");
                    }
                    else
                    {
                        result = new FBResult(fbResponse);
                    }
                    callback.Invoke(result);
                    break;

                case FBCallbackType.AppInvite:
                    callback.Invoke(ParseFBResult(fbResponse));
                    break;

                case FBCallbackType.Purchase:
                    callback.Invoke(new FBResult(fbResponse));
                    break;

                default:
                    // Only reachable with a new FBCallbackType value; the exception skips the
                    // removal below, so the entry stays in the table.
                    throw new ArgumentOutOfRangeException();
            }

            // Removal comes after the invoke, so an exception thrown by a user callback also
            // leaves the entry registered.
            _callbackDictionary.Remove(callbackId);
        }

        /// <summary>
        /// Anything that is not a JSON object gives the Error "FBResult Parse Error". An object
        /// with an error key gives that value re-serialized as Error, so {"error":{"code":100}}
        /// gives Error {"code":100}. Both error cases carry an empty RawResult.
        /// </summary>
        private FBResult ParseFBResult(string result)
        {
            var parsedResult = Json.Deserialize(result) as Dictionary<string, object>;
            if (parsedResult == null)
            {
                return new FBResult(string.Empty, "FBResult Parse Error");
            }
            else if (parsedResult.ContainsKey("error"))
            {
                // Enumerate and extract the error structure
                return new FBResult(string.Empty, Json.Serialize(parsedResult["error"]));
            }

            // Pass all other responses raw to the users callback
            return new FBResult(result);
        }

        #endregion

        /// <summary>
        /// Builds permission names from the static default set, in its declared order.
        /// </summary>
        List<string> GetPermissionsFromLoginResult()
        {
            var permissionsList = new List<string>();
            foreach (var fbPermission in FacebookPermissionScope.DEFAULT_PERMISSIONS)
            {
                permissionsList.Add(fbPermission.Name.ToString());
            }
            return permissionsList;
        }


        /// <summary>
        /// Callback wrapper for FBResult objects, includes the callback served by the FacebookConnector calls.
        /// TCriteria type is any type derived from the default FB Result type, the actual FB type is abstracted.
        /// </summary>
        /// <typeparam name="T">Any valid FB type with callback available, for example IAppRequestResult</typeparam>
        private class FBWebCallback<T> : BaseFBWebCallback where T : IResult
        {
            public FBWebCallback(FBCallbackType callbackType, FacebookDelegate<T> callback = null)
                : base(callbackType)
            {
                Callback = callback;
            }

            private FacebookDelegate<T> Callback { get; set; }

            /// <summary>
            /// A null callback makes this a no-op. Going through IResult lets the conversion to T
            /// compile, and it succeeds at run time because FBResult implements each result
            /// interface requested here.
            /// </summary>
            public override void Invoke(FBResult fbResult)
            {
                if (Callback != null)
                {
                    IResult internalResult = fbResult;
                    Callback((T)internalResult);
                }
            }
        }

        /// <summary>
        /// Holder of FBCallbacks, converts results from a web callback to a standard FB Result
        /// </summary>
        private abstract class BaseFBWebCallback
        {
            /// <summary>
            /// Chooses the branch in OnCallbackReceived that builds the result for this entry.
            /// </summary>
            public FBCallbackType CallbackType { get; private set; }

            protected BaseFBWebCallback(FBCallbackType callbackType)
            {
                CallbackType = callbackType;
            }

            public abstract void Invoke(FBResult fbResult);
        }
    }
}
