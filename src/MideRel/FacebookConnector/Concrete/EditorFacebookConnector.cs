/*
 * Simulates a Facebook connection inside the editor without contacting Facebook. Graph calls
 * answer with an empty JSON result, events are only logged, and posts and invites report success
 * at once. Connection state lives in the shared JBFBDebug.IsConnected flag. Login waits one frame,
 * then loads and packs profile pictures of the playing friends and the connected user into a
 * texture atlas. It then marks the session connected and fires the login callback, and Logout
 * clears the flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using MideRel.Coroutines;
using MideRel.Coroutines.Yields.ConcereteYields;
using MideRel.FacebookConnector;
using MideRel.FacebookConnector.DataObjects;
using MideRel.FacebookConnector.Requests;
using MideRel.FacebookConnector.Utils;
using MideRel.Logs;
using MideRel.Textures;
using MideRel.Utils;
using UnityEngine;

namespace MideRel.FacebookConnector.Concrete
{
    class EditorFacebookConnector : AbstractFacebookConnector
    {
        public EditorFacebookConnector()
            : base()
        {
            JalsaVio.Log("Creating Editor Facebook Connector");
            JBFBDebug.Enabled = true;
        }

        public override void API(string apiCall, HttpMethod method, FacebookDelegate<IGraphResult> callback, Dictionary<string, string> parameters = null)
        {
            JalsaVio.Log("Not sending API - using Editor Facebook");
            // The callback runs synchronously with an empty JSON object, so callers get an
            // immediate result that carries no data fields.
            callback(new FBResult("{}"));
        }

        public override void SendEvent(string eventName, float? value = default(float?), Dictionary<string, object> parameters = null)
        {
            JalsaVio.Log(string.Format("Sending Editor FB Event: {0}", eventName));
        }

        public override void SendPurchaseEvent(float value, string currency, Dictionary<string, object> parameters = null)
        {
            JalsaVio.Log(string.Format("Sending Editor FB Purchase Event: {0}_{1}", value, currency));
        }

        public override bool IsConnected
        {
            get
            {
                // Reads the static debug flag that Login sets and Logout clears, so every reader
                // of JBFBDebug sees the same value.
                return JBFBDebug.IsConnected;
            }
        }

        protected override IEnumerator LoginToFacebookCycle(FacebookPermissionScope permissionScope, DataObjects.JBFBTypes.FacebookLoginCallback callback)
        {
            // Ends at once without yielding any login result.
            yield break;
        }

        protected override string GetAccessToken()
        {
            return null;
        }

        /// <summary>
        /// The body is empty, so the callback passed here is never invoked.
        /// </summary>
        protected override void LoginToFacebook(FacebookPermissionScope fbPermScope, FacebookDelegate<ILoginResult> callback)
        {
            
        }

        protected override void Post(FBPostRequest post, FacebookDelegate<IShareResult> callback = null)
        {
            // Only the request's own callback is invoked, reporting success with a fixed post id;
            // the callback parameter is ignored.
            if (post.Callback != null)
                post.Callback(true, "111111111", string.Empty);
        }

        protected override void SendAppInvite(FBAppInviteRequest request, FacebookDelegate<IAppRequestResult> callback = null)
        {
            // The requested TargetIds are echoed back as the invited ids.
            if (request.Callback != null)
                request.Callback(true, "1111111111", request.TargetIds, string.Empty);
        }

        protected override IEnumerator Init()
        {
            // There is no SDK to start, so the connector is marked ready immediately.
            IsInit = true;
            yield break;
        }

        protected override string GetAPIPrefix()
        {
            return DEFAULT_API_PREFIX;
        }

        public override IEnumerator Login(FBLoginRequest request)
        {
            JalsaVio.Log("Starting Editor facebook login", JalsaVio.LogLevelType.Trace);

            yield return new WaitForFrame();

            // The arrays hold one slot per playing friend plus one for the user. For example, with
            // 2 friends the length is 3, indices 0 and 1 hold the friends, and index 2 holds the
            // connected user's ScopedId and picture URL.
            var friendsIds = new string[PlayingFriends.Count + 1];
            var friendsPictureUrls = new string[PlayingFriends.Count + 1];
            var cachedPurctureFileNames = new string[PlayingFriends.Count + 1];
            friendsIds[PlayingFriends.Count] = ConnectedUserData.ScopedId;
            friendsPictureUrls[PlayingFriends.Count] = string.Format("https://graph.facebook.com/ghjfghjfgj{0}/picture", ConnectedUserData.ScopedId);
            for (int i = 0; i < PlayingFriends.Count; i++)
            {
                friendsIds[i] = PlayingFriends[i].ScopedId;
                friendsPictureUrls[i] = PlayingFriends[i].PictureUrl;
            }
            for (int i = 0; i < friendsIds.Length; i++)
            {
                // Each picture is cached under its id, so friend "42" is stored as "42.png".
                cachedPurctureFileNames[i] = friendsIds[i] + ".png";
            }

            Shader shader = null;
            // Without a settings instance, the shader stays null and is still passed to the atlas
            // loader.
            if (JellyFacebookSettings.Instance != null)
            {
                shader = JellyFacebookSettings.Instance.FacebookFriendsShader;
            }

            var friendPicturesCoroutine = new JellyCoroutine<JBTextureAtlas>(JellyTextureAtlasManager.LoadAndPackTextures(friendsPictureUrls, cachedPurctureFileNames, friendsIds, shader, 10, 3, DefaultFacebookProfile));
            yield return friendPicturesCoroutine;

            // A loader failure is rethrown from this coroutine, so neither the connected flag is
            // set nor the login callback called.
            if (friendPicturesCoroutine.Exception != null)
            {
                throw friendPicturesCoroutine.Exception;
            }

            if (friendPicturesCoroutine.Value == null)
            {
                throw new Exception("Failed to load friend pictures, returned value is null.");
            }

            FriendAtlas = friendPicturesCoroutine.Value;
            // The session counts as connected only after the atlas has been stored.
            JBFBDebug.IsConnected = true;
            CallLoginCallback(true, null, request.Callback);
        }

        public override void Logout(Action callback)
        {
            JBFBDebug.IsConnected = false;
            // The callback is optional; the flag is cleared either way.
            if (callback != null)
                callback();
        }

        public override ICollection<string> GetCurrentPermissions()
        {
            var returnedPerms = new List<string>();
            // Returns the default permission names whatever the login state, as though every
            // default had been granted.
            foreach (var perm in DataObjects.FacebookPermissionScope.DEFAULT_PERMISSIONS)
            {
                returnedPerms.Add(perm.Name.ToString());
            }

            return returnedPerms;
        }
    }
}
