/*
 * Connects to Facebook through the Unity Facebook SDK. Init calls FB.Init and polls each frame
 * until the SDK reports it is initialised. Graph calls, app events, purchases, feed shares, app
 * requests and logout are forwarded to the matching FB calls. Login first requests read
 * permissions and, once every critical read permission is held, asks for publish permissions only
 * if some are missing. Whatever the publish step returns, the caller receives the read-login
 * result, and LoginToFacebookCycle wraps this callback flow in a coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;

using MideRel.Coroutines.Yields.ConcereteYields;
using MideRel.FacebookConnector.Requests;
using MideRel.FacebookConnector.Utils;
using MideRel.Textures;
using MideRel.Utils;
using MideRel.Logs;
using MideRel.FacebookConnector.DataObjects;
using static MideRel.FacebookConnector.DataObjects.JBFBTypes;
using MideRel;
using System.Runtime.InteropServices;
using MideRel.Coroutines;
using UnityEngine;


namespace MideRel.FacebookConnector.Concrete
{
    public class MobileFacebookConnector : AbstractFacebookConnector
    {
        private static int[] DISABLE_LOGIN_WITH_PUBLISH_ON_IOS_FROM_VERSION = new[] {9, 0};
        
        public override bool IsConnected
        {
            get
            {
                // A connection reported by the base class wins; otherwise the SDK's own logged-in
                // state decides.
                if (base.IsConnected)
                    return true;

                return FB.IsLoggedIn;
            }
        }

        protected override string GetAPIPrefix()
        {
            // An empty prefix means API paths reach the SDK exactly as given.
            return string.Empty;
        }

        public override void API(string apiCall, HttpMethod method, FacebookDelegate<IGraphResult> callback, Dictionary<string, string> parameters = null)
        {
            // When not connected, the call returns silently and the callback is never invoked, so
            // callers cannot rely on a reply.
            if (!IsConnected)
                return;

            FB.API(GetAPIPrefix() + apiCall, method, callback, parameters);
        }

        public override void SendEvent(string eventName, float? value = default(float?), Dictionary<string, object> parameters = null)
        {
            JalsaVio.Log(string.Format("Sending FB Event: {0}", eventName));
            FB.LogAppEvent(eventName, value, parameters);
        }

        public override void SendPurchaseEvent(float value, string currency, Dictionary<string, object> parameters = null)
        {
            JalsaVio.Log(string.Format("Sending FB Purchase Event: {0}_{1}", value, currency));
            FB.LogPurchase(value, currency, parameters);
        }
        
        protected override IEnumerator LoginToFacebookCycle(FacebookPermissionScope fbPermissionScope, DataObjects.JBFBTypes.FacebookLoginCallback callback)
        {
            FBResult result = null;

            LoginToFacebook(fbPermissionScope, fbLoginResult =>
            {
                result = new FBResult(fbLoginResult);
            });

            // The SDK answers through a callback, so the coroutine polls once per frame until the
            // lambda has stored a result. If the SDK never calls back, the loop keeps waiting.
            while (result == null)
            {
                yield return null;
            }

            // The wrapped result is yielded last, as the coroutine's final value for the caller to
            // read.
            yield return result;
        }
        
        protected override void LoginToFacebook(FacebookPermissionScope fbPermissionScope, FacebookDelegate<ILoginResult> loginWithReadCallback)
        {
           

            // Only read permissions are requested here; publish permissions are handled in
            // OnReadPermissionsLoginFinished after this step succeeds.
            var readPermissions = fbPermissionScope.GetReadPermissionScopeAsStringArray();
            
            FB.LogInWithReadPermissions(readPermissions, (ILoginResult loginResult) =>
            {
                OnReadPermissionsLoginFinished(fbPermissionScope, loginResult, loginWithReadCallback);
            });
        }

        private string GetFailureReasonFromFBLoginResult(ILoginResult loginResult)
        {
            // The checks run in order: null first, then an SDK error message, then cancellation.
            // So when both an error and the cancelled flag are set, the error text is reported.
            if (loginResult == null)
                return "Null ILoginResult";

            if (!string.IsNullOrEmpty(loginResult.Error))
                return ("Got error: " + loginResult.Error);

            if (loginResult.Cancelled)
                return "Cancelled by user";
                
            return "Unknown error";
            
        }

        private void OnReadPermissionsLoginFinished(FacebookPermissionScope fbPermissionScope, ILoginResult readLoginResult, FacebookDelegate<ILoginResult> loginCallback)
        {
            // A null result, an error or a cancellation ends the login here, and the caller
            // receives the failed read result unchanged.
            if (readLoginResult == null ||
                !string.IsNullOrEmpty(readLoginResult.Error) ||
                readLoginResult.Cancelled)
            {
                var failString = GetFailureReasonFromFBLoginResult(readLoginResult);

                JellyServiceLocator.TraceLogManager.WriteEntry("[MobileFacebookConnector] FB.LogInWithReadPermissions failed, reason: " + failString);

                loginCallback(readLoginResult);
                return;
            }

            var publishPermissions = fbPermissionScope.GetPublishPermissionScopeAsStringArray();

            // Permissions come from the access token the SDK holds after the successful read
            // login.
            var currentPerms = new HashSet<string>(Facebook.Unity.AccessToken.CurrentAccessToken.Permissions);

            JellyServiceLocator.TraceLogManager.WriteEntry("[MobileFacebookConnector] Current permissions after LoginWithReadPermissions: " + Facebook.Unity.Utilities.ToCommaSeparateList(currentPerms));

            // IsSupersetOf demands every critical permission. For example, holding public_profile
            // and email fails when user_friends is also critical, and the publish request is then
            // skipped.
            var criticalPermissionsGranted = currentPerms.IsSupersetOf(fbPermissionScope.GetCriticalReadPermissionScopeAsStringArray());
            if (!criticalPermissionsGranted)
            {
                JellyServiceLocator.TraceLogManager.WriteEntry("[MobileFacebookConnector] Missing critical facebook read permissions... will not request publish permissions.");
                
                loginCallback(readLoginResult);
                return;
            }

            // If the token already holds every publish permission, no second dialog is shown. An
            // empty publish list is a subset of anything, so that case also ends here.
            var publishPermissionsGranted = currentPerms.IsSupersetOf(publishPermissions);
            if (publishPermissionsGranted)
            {
                JellyServiceLocator.TraceLogManager.WriteEntry("[MobileFacebookConnector] No need to request publish permissions");
                
                loginCallback(readLoginResult);
                return;
            }
            
            var isRunningOnIos9 = false;
            var requestPublishOnIos9 = JellySingletonHolder<PreloginManager, PreloginManager>.Instance.Data != null && JellySingletonHolder<PreloginManager, PreloginManager>.Instance.Data.RequestPublishPermissionsOnIos9; 

            var requestPublishPermissions = !isRunningOnIos9 || requestPublishOnIos9;
            if (!requestPublishPermissions)
            {
                JellyServiceLocator.TraceLogManager.WriteEntry("[MobileFacebookConnector] Requesting publish permissions is DISABLED, proceeding to login...");
               
                loginCallback(readLoginResult);
                return;
            }
            
            JellyServiceLocator.TraceLogManager.WriteEntry("[MobileFacebookConnector] Requesting publish permissions: " + fbPermissionScope.GetPublishPermissionScopeAsString());

            // The outcome only selects the log message. The callback always receives
            // readLoginResult, so a refused or cancelled publish request does not fail the login.
            FB.LogInWithPublishPermissions(fbPermissionScope.GetPublishPermissionScopeAsStringArray(), (ILoginResult optionalResult) =>
            {
                if (!string.IsNullOrEmpty(optionalResult.Error) ||
                    optionalResult.Cancelled)
                {
                    var failString = GetFailureReasonFromFBLoginResult(optionalResult);
                    JellyServiceLocator.TraceLogManager.WriteEntry("[MobileFacebookConnector] FB.LogInWithPublishPermissions returned failed, reason: " + failString);
                }
                else
                {
                    JellyServiceLocator.TraceLogManager.WriteEntry("[MobileFacebookConnector] FB.LogInWithPublishPermissions returned with success");
                }
                
                loginCallback(readLoginResult);
            });
        }

        protected override void SendAppInvite(FBAppInviteRequest request, FacebookDelegate<IAppRequestResult> callback = null)
        {
            // The request fields are passed in the SDK's positional order, and the optional
            // callback goes straight to the SDK.
            FB.AppRequest(request.Message,
                          request.TargetIds,
                          request.Filters,
                          request.ExcludeIds,
                          request.MaxRecipients,
                          request.Data,
                          request.Title,
                          callback);
        }

        protected override string GetAccessToken()
        {
            // CurrentAccessToken is dereferenced directly, so this throws when the SDK holds no
            // token.
            return Facebook.Unity.AccessToken.CurrentAccessToken.TokenString;
        }

        /// <summary>
        /// Either this SDK callback or the end of Init's polling loop marks the connector
        /// initialised.
        /// </summary>
        private void OnInitComplete()
        {
            IsInit = true;
        }

        private void OnHideUnity(bool isGameShown)
        {
            JalsaVio.Log("Is game showing? " + isGameShown);
        }

        protected override IEnumerator Init()
        {
            // Once IsInit is set, later calls skip FB.Init entirely.
            if (IsInit)
                yield break;

            JalsaVio.Log("Starting FB init");
            FB.Init(OnInitComplete, OnHideUnity);

            // The loop waits on FB.IsInitialized each frame rather than on OnInitComplete, and it
            // finishes as soon as the SDK reports readiness.
            while (!FB.IsInitialized)
            {
                yield return null;
            }

            IsInit = true;
        }
        
        public override void Logout(Action callback)
        {
            // The callback is passed to CallLogoutCallback in both branches, so callers are called
            // back whether or not anyone was logged in; FB.LogOut runs only when connected.
            if (!IsConnected)
            {
                JalsaVio.Log("Logout failed and called back");
                CallLogoutCallback(callback);
                return;
            }
            FB.LogOut();

            JalsaVio.Log("Logout success and called back");
            CallLogoutCallback(callback);
        }

        protected override void Post(FBPostRequest post, FacebookDelegate<IShareResult> callback = null)
        {
            // No image is sent when ImgUrl is null or empty; new Uri throws when it is not a valid absolute URI.
            FB.FeedShare(post.TargetId, post.GetLinkURI(), post.LinkName, post.Caption, post.Description, string.IsNullOrEmpty(post.ImgUrl) ? null : new Uri(post.ImgUrl), post.MediaSource, callback);
        }

        public override ICollection<string> GetCurrentPermissions()
        {
            var returnedPerms = new List<string>();

            // With no token, an empty list is returned rather than null.
            if (Facebook.Unity.AccessToken.CurrentAccessToken == null)
                return returnedPerms;

            // The token's permissions are copied into a new list, so callers can change the result
            // without altering the token's own collection.
            foreach (var perm in Facebook.Unity.AccessToken.CurrentAccessToken.Permissions)
            {
                returnedPerms.Add(perm);
            }

            return returnedPerms;
        }
    }


}
