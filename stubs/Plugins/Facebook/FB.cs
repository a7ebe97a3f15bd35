// Stand-in for the Facebook SDK (Facebook.Unity): FB, the SDK's entry point, signing one local user in with no network.
using System;
using System.Collections.Generic;
using System.Globalization;
using Facebook.MiniJSON;

namespace Facebook.Unity
{
    /// <summary>
    /// The SDK's calls. Init is done at once. A login logs the local user in (see <see cref="LocalAccount"/>),
    /// granting the permissions asked for (and public_profile), and is kept between runs as the SDK keeps its
    /// session. Graph requests are answered by <see cref="LocalGraph"/>. App requests, shares and app events are
    /// written to <c>&lt;persistentDataPath&gt;/services/facebook.log</c>. Every callback is called at once.
    /// </summary>
    public static class FB
    {
        private static int _callbackId;

        #region Properties

        /// <summary>Whether Init was called.</summary>
        public static bool IsInitialized { get; private set; }

        /// <summary>Whether a user is logged in with a token that has not expired.</summary>
        public static bool IsLoggedIn
        {
            get
            {
                AccessToken token = AccessToken.CurrentAccessToken;
                return token != null && token.ExpirationTime > DateTime.UtcNow;
            }
        }

        #endregion

        #region Init and login

        /// <summary>
        /// Initialises the SDK, takes up the saved session if there is one (the same as the current one within a run,
        /// so a game started again in the same process, as the tests do, finds what a new process would), and calls back.
        /// </summary>
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            AccessToken.CurrentAccessToken = LocalAccount.LoadSession();

            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        /// <summary>Logs the local user in with these read permissions (added to those already granted).</summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            LogIn(permissions, callback);
        }

        /// <summary>Logs the local user in with these publish permissions (added to those already granted).</summary>
        public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            LogIn(permissions, callback);
        }

        /// <summary>Ends the session.</summary>
        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
            LocalAccount.DeleteSession();
        }

        private static void LogIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            var granted = new List<string>();
            if (IsLoggedIn)
            {
                granted.AddRange(AccessToken.CurrentAccessToken.Permissions);
            }
            AddOnce(granted, "public_profile");
            if (permissions != null)
            {
                foreach (string permission in permissions)
                {
                    AddOnce(granted, permission);
                }
            }

            AccessToken token = LocalAccount.NewToken(granted);
            AccessToken.CurrentAccessToken = token;
            LocalAccount.SaveSession(token);

            var raw = new Dictionary<string, object>
            {
                { "access_token", token.TokenString },
                { "user_id", token.UserId },
                { "permissions", Utilities.ToCommaSeparateList(granted) },
                { "granted_permissions", new List<object>(granted) },
                { "declined_permissions", new List<object>() },
                { "expiration_timestamp", ToUnixTime(token.ExpirationTime).ToString(CultureInfo.InvariantCulture) },
                { "last_refresh", ToUnixTime(token.LastRefresh ?? DateTime.UtcNow).ToString(CultureInfo.InvariantCulture) },
                { "callback_id", NextCallbackId() }
            };

            var result = new StandInResult(Json.Serialize(raw));
            result.AccessToken = token;
            if (callback != null)
            {
                callback(result);
            }
        }

        #endregion

        #region Canvas

        /// <summary>
        /// The web (Canvas) calls: the pay dialog. It answers unpaid (the payment fails) unless a test's own call
        /// sets it paid.
        /// </summary>
        public static class Canvas
        {
            /// <summary>The error code of a payment that failed.</summary>
            public const int PaymentFailedCode = 1383003;

            private static int _paymentCount;

            /// <summary>The payments completed in the dialog (payment id by request id), as Facebook keeps them for the app's server.</summary>
            private static readonly Dictionary<string, string> _payments = new Dictionary<string, string>();

            /// <summary>The test-only switch: when true, the player pays in the dialog. Off by default; the game never sets it.</summary>
            public static bool IsPaid { get; set; }

            /// <summary>The id of the payment completed for that request, or null when none was: what the app's server asks Facebook.</summary>
            public static string PaymentOf(string requestId)
            {
                string paymentId;
                lock (_payments)
                {
                    return requestId != null && _payments.TryGetValue(requestId, out paymentId) ? paymentId : null;
                }
            }

            /// <summary>The pay dialog for a product (the URL of its description), bound to the request id.</summary>
            public static void Pay(string product, string action = "purchaseitem", int quantity = 1, int? quantityMin = null, int? quantityMax = null,
                string requestId = null, string pricepointId = null, string testCurrency = null, FacebookDelegate<IPayResult> callback = null)
            {
                var raw = new Dictionary<string, object> { { "request_id", requestId } };
                if (IsPaid)
                {
                    _paymentCount++;
                    raw["payment_id"] = _paymentCount.ToString(CultureInfo.InvariantCulture);
                    raw["quantity"] = quantity.ToString(CultureInfo.InvariantCulture);
                    raw["status"] = "completed";
                    lock (_payments)
                    {
                        _payments[requestId ?? string.Empty] = (string)raw["payment_id"];
                    }
                }
                else
                {
                    raw["error_code"] = PaymentFailedCode;
                    raw["error_message"] = "The payment failed.";
                }
                if (callback != null)
                {
                    callback(new StandInResult(Json.Serialize(raw)));
                }
            }
        }

        #endregion

        #region Graph, requests and sharing

        /// <summary>A Graph request, answered from the local account.</summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            StandInResult result = LocalGraph.Answer(query, method, formData, IsLoggedIn ? AccessToken.CurrentAccessToken : null);
            if (method == HttpMethod.DELETE && result.Error == null && query != null && query.Contains("permissions"))
            {
                // Taking back the app's permissions ends the session, as on Facebook.
                LogOut();
            }
            if (callback != null)
            {
                callback(result);
            }
        }

        /// <summary>
        /// Sends an app request (an invite) to the given users. With nobody given there is no one to choose in the
        /// dialog, so the request is answered as cancelled.
        /// </summary>
        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null,
            int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            var recipients = new List<string>();
            if (to != null)
            {
                foreach (string id in to)
                {
                    if (!string.IsNullOrEmpty(id) && (maxRecipients == null || recipients.Count < maxRecipients.Value))
                    {
                        recipients.Add(id);
                    }
                }
            }

            StandInResult result;
            if (!IsLoggedIn || recipients.Count == 0)
            {
                result = new StandInResult(Json.Serialize(new Dictionary<string, object>
                {
                    { "cancelled", true },
                    { "callback_id", NextCallbackId() }
                }), null, true);
            }
            else
            {
                string requestId = LocalAccount.RandomDigits(16);
                ServiceLog.Write("facebook", "apprequest", new Dictionary<string, object>
                {
                    { "request", requestId },
                    { "from", AccessToken.CurrentAccessToken.UserId },
                    { "to", recipients },
                    { "message", message },
                    { "title", title },
                    { "data", data }
                });
                result = new StandInResult(Json.Serialize(new Dictionary<string, object>
                {
                    { "request", requestId },
                    { "to", new List<object>(recipients) },
                    { "callback_id", NextCallbackId() }
                }));
                result.RequestID = requestId;
                result.To = recipients;
            }

            if (callback != null)
            {
                callback(result);
            }
        }

        /// <summary>Shares a link to a feed (the user's own when no id is given).</summary>
        public static void FeedShare(string toId = "", Uri link = null, string linkName = "", string linkCaption = "", string linkDescription = "",
            Uri picture = null, string mediaSource = "", FacebookDelegate<IShareResult> callback = null)
        {
            StandInResult result;
            if (!IsLoggedIn)
            {
                result = new StandInResult(Json.Serialize(new Dictionary<string, object> { { "cancelled", true } }), null, true);
            }
            else
            {
                string postId = AccessToken.CurrentAccessToken.UserId + "_" + LocalAccount.RandomDigits(15);
                ServiceLog.Write("facebook", "feedshare", new Dictionary<string, object>
                {
                    { "post_id", postId },
                    { "to", string.IsNullOrEmpty(toId) ? AccessToken.CurrentAccessToken.UserId : toId },
                    { "link", link == null ? null : link.ToString() },
                    { "name", linkName },
                    { "caption", linkCaption },
                    { "description", linkDescription },
                    { "picture", picture == null ? null : picture.ToString() },
                    { "source", mediaSource }
                });
                result = new StandInResult(Json.Serialize(new Dictionary<string, object>
                {
                    { "post_id", postId },
                    { "callback_id", NextCallbackId() }
                }));
                result.PostId = postId;
            }

            if (callback != null)
            {
                callback(result);
            }
        }

        #endregion

        #region App events

        /// <summary>Logs an app event.</summary>
        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            ServiceLog.Write("facebook", "appevent", new Dictionary<string, object>
            {
                { "event", logEvent },
                { "valueToSum", valueToSum },
                { "parameters", parameters }
            });
        }

        /// <summary>Logs a purchase.</summary>
        public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
        {
            ServiceLog.Write("facebook", "purchase", new Dictionary<string, object>
            {
                { "amount", logPurchase },
                { "currency", currency },
                { "parameters", parameters }
            });
        }

        #endregion

        #region Helpers

        private static void AddOnce(List<string> list, string item)
        {
            if (!string.IsNullOrEmpty(item) && !list.Contains(item))
            {
                list.Add(item);
            }
        }

        private static string NextCallbackId()
        {
            _callbackId++;
            return _callbackId.ToString(CultureInfo.InvariantCulture);
        }

        private static long ToUnixTime(DateTime time)
        {
            return (long)(time.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        }

        #endregion
    }
}
