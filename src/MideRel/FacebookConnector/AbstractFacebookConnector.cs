using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using Facebook.Unity;
using MideRel.Coroutines;
using MideRel.Logs;
using MideRel.FacebookConnector.DataObjects;
using static MideRel.FacebookConnector.DataObjects.JBFBTypes;
using MideRel.FacebookConnector.Interfaces;
using MideRel.FacebookConnector.Requests;
using MideRel.FacebookConnector.Responses;
using MideRel.FacebookConnector.Utils;
using MideRel.SaveManger;
using MideRel.Textures;
using MideRel.Utils;
using UnityEngine;

namespace MideRel.FacebookConnector
{
	// Abstract Jelly Facebook connector
	// ==================================
	// Provides core implementation for our interal Facebook connection.
	// This file implements a bulk of the general Facebook connector.
	public abstract class AbstractFacebookConnector : IFacebookConnector
	{
		protected const string SAVED_PERMISSIONS_SAVE_KEY = "savedPermissions";
		protected const string DEFAULT_API_PREFIX = "/v2.2/";
		protected const string OPEN_GRAPH_NAMESPACE_PROD = "ck_islands";
		protected const string OPEN_GRAPH_NAMESPACE_DEV = "ckm_dev";
		protected const string FULL_DATA_API_REQUEST = "me?fields=permissions,id,name,email,age_range,picture,first_name,last_name,gender,birthday,third_party_id,friends.limit(5000).fields(name,picture,id),invitable_friends.limit(5000),token_for_business";
		private const float DEFAULT_API_TIMEOUT = 10f;
		private const float DEFAULT_POST_TIMEOUT = 10f;
		protected const float LOGIN_TIMEOUT = 10f;

		public event JBFBTypes.FacebookLoginCallback LoginCallback;

		public event Action OnLogout;

		public JBTextureAtlas FriendAtlas { get; protected set; }

		public Texture2D DefaultFacebookProfile { get; set; }

		public string OpenGraphNamespace { get; set; }

		protected FBPlayingUserData _connectedUserData ;
		public FBPlayingUserData ConnectedUserData
		{
			// With debug data enabled, these getters return the debug values and ignore whatever
			// Login stored.
			get { return JBFBDebug.Enabled ? JBFBDebug.ConnectedUserData : _connectedUserData; }
			protected set { _connectedUserData = value; }
		}
		protected ReadOnlyCollection<SimpleFacebookUser> _invitableFriends;
		public virtual ReadOnlyCollection<SimpleFacebookUser> PlayingFriends
		{
			get { return JBFBDebug.Enabled ? JBFBDebug.PlayingFriends : _playingFriends; }
		}
		protected ReadOnlyCollection<SimpleFacebookUser> _playingFriends;

		public string AccessToken
		{
			get { return GetAccessToken(); }
		}
		public virtual ReadOnlyCollection<SimpleFacebookUser> InvitableFriends
		{
			get { return JBFBDebug.Enabled ? JBFBDebug.InvitableFriends : _invitableFriends; }
		}

		protected Dictionary<string, SimpleFacebookUser> _friendsDictionary ;
		public virtual Dictionary<string, SimpleFacebookUser> Friends
		{
			get { return JBFBDebug.Enabled ? JBFBDebug.Friends : _friendsDictionary; }
		}

		public bool IsInit { get; set; }
		protected bool IsLoggingIn;
		protected bool _forceLoginForPermissions ;

		protected AbstractFacebookConnector()
		{
			JBMonoHelper.HelperGameObject.LevelWasLoaded += new Action(OnLevelWasLoaded);
		}

		public abstract void Logout(Action callback);
		protected abstract IEnumerator LoginToFacebookCycle(FacebookPermissionScope permScope, JBFBTypes.FacebookLoginCallback callback);

		// Playing User Info
		public abstract void API(string apiCall, HttpMethod method, FacebookDelegate<IGraphResult> callback, Dictionary<string, string> parameters = null);
		protected abstract string GetAccessToken();
		public virtual bool IsConnected
		{
			get
			{
				if (JBFBDebug.Enabled)
					return JBFBDebug.IsConnected;

				// The base class reports not connected unless debug data is on, so concrete
				// connectors are expected to override this.
				return false;
			}
		}


		protected abstract void LoginToFacebook(FacebookPermissionScope fbPermissionScope, FacebookDelegate<ILoginResult> callback);


		// Analytics stuff
		public abstract void SendEvent(string eventName, float? value = null, Dictionary<string, object> parameters = null);
		public abstract void SendPurchaseEvent(float value, string currency, Dictionary<string, object> parameters = null);

		// How much extra useful info can be requested from Facebook should be tied to the current permissions
		public abstract ICollection<string> GetCurrentPermissions();


		//related to Logging in
		private IEnumerator OpenLoginPrompt(FBLoginRequest request)
		{
			FacebookPermission[] defaultPermissions = request.Permissions;
			var callback = request.Callback;
			JalsaVio.Log("AbstractFacebookConnector: Loading/Building FB permissions scope to request", JalsaVio.LogLevelType.Trace);

			//attempt loading saved permissions
			var savedScope = JellySaveManager.Load(SAVED_PERMISSIONS_SAVE_KEY, string.Empty);
			// The default permissions are used only when nothing has been saved yet and at least
			// one default exists. Otherwise the saved comma-separated scope is rebuilt, with the
			// defaults passed along with it.
			var neverRequestedPermissions = string.IsNullOrEmpty(savedScope) && defaultPermissions.Length > 0;
			FacebookPermissionScope fbPermissionScope;
			if (neverRequestedPermissions)
			{
				fbPermissionScope = new FacebookPermissionScope(defaultPermissions);
			}
			else
			{
				fbPermissionScope = FacebookPermissionScope.DeserializeFromCommaSeparatedString(savedScope, defaultPermissions);
			}

			JalsaVio.Log("AbstractFacebookConnector: Logging into FB with scope: {0}", JalsaVio.LogLevelType.Trace, savedScope);

			FBResult result = null;

			var loginCoroutine = new JellyCoroutine<FBResult>(LoginToFacebookCycle(fbPermissionScope, callback));
			yield return loginCoroutine;

			//exception check
			if (loginCoroutine.Exception != null)
			{
				CallLoginCallback(false, loginCoroutine.Exception.Message, callback, true);
				yield break;
			}

			//null check
			if (loginCoroutine.Value == null)
			{
				CallLoginCallback(false, "Coroutine null value", callback, true);
				yield break;
			}

			result = loginCoroutine.Value ;

			JalsaVio.Log("AbstractFacebookConnector: Finished waiting for Facebook login", JalsaVio.LogLevelType.Trace);

			//error check
			if (!string.IsNullOrEmpty(result.Error))
			{
				JalsaVio.Log("AbstractFacebookConnector: Got error response when loging in to Facebook:\n{0}", JalsaVio.LogLevelType.Error, result.Error);
				CallLoginCallback(false, result.Error, callback, true);
				yield break;
			}

			//cancelation check
			if (result.Text.Contains("\"is_logged_in\":false") || result.Cancelled)
			{
				JalsaVio.Log("Got facebook callback not logged in", JalsaVio.LogLevelType.Log);
				CallLoginCallback(false, "User cancelled", callback, true);
				yield break;
			}

			JalsaVio.Log("Login Response: " + result.Text, JalsaVio.LogLevelType.Log);

			if (!IsConnected)
			{
				CallLoginCallback(false, "Not connected after login prompt.", callback, true);
			}
		}

		public UnityEngine.Coroutine InitFB()
		{
			return StartCoroutine(Init());
		}

		public virtual IEnumerator Login(FBLoginRequest request)
		{
			JalsaVio.Log("AbstractFacebookConnector: Starting login coroutine", JalsaVio.LogLevelType.Trace);

			FacebookPermission[] permissions = request.Permissions;
			var callback = request.Callback;

			// Every exit after this flag is set must go through CallLoginCallback, because that is
			// the only place in this class that clears IsLoggingIn again.
			if (IsLoggingIn)
			{
				JalsaVio.Log("AbstractFacebookConnector: Tried to login while already in a process of logging in, canceling duplicate call", JalsaVio.LogLevelType.Error);
				if (callback != null)
					callback(false, "Already in the process of logging in.");
				yield break;
			}

			IsLoggingIn = true;

			if (!IsInit)
			{
				JalsaVio.Log("AbstractFacebookConnector: Starting Facebook Init", JalsaVio.LogLevelType.Trace);
				yield return StartJellyCoroutine(Init());
			}

			if (!IsInit)
			{
				JalsaVio.Log("AbstractFacebookConnector: Failed initiating FB", JalsaVio.LogLevelType.Error);
				CallLoginCallback(false, "Concrete Jelly FB: Failed to init.", callback);
				yield break;
			}	

			// _forceLoginForPermissions opens the prompt even when a session already exists. It is
			// set after a critical permission was found missing, so the player is asked again.
			if (!IsConnected || _forceLoginForPermissions)
			{
				JalsaVio.Log("AbstractFacebookConnector: Not logged in after initiating Facebook, starting login prompt process to get access token", JalsaVio.LogLevelType.Trace);
				yield return StartJellyCoroutine(OpenLoginPrompt(request));

				if (!IsConnected)
				{
					//already logged the error in OpenLoginPrompt()
					JalsaVio.Log("AbstractFacebookConnector: User login prompt failed, see previous log for details", JalsaVio.LogLevelType.Error);
					yield break;
				}
			}
			else
			{
				JalsaVio.Log("AbstractFacebookConnector: User is connected to Facebook after init, no login prompt required.", JalsaVio.LogLevelType.Trace);
			}

			JalsaVio.Log("Loading all player data (personal, friends, permissions, invitable friends)",JalsaVio.LogLevelType.Trace);
			// A single Graph call fetches the profile, permissions, playing friends and invitable
			// friends together, each friend list capped at 5000.
			var fullDataCoroutine = this.StartJellyCoroutine<FBFullResponse>(API<FBFullResponse>(FULL_DATA_API_REQUEST, HttpMethod.GET, DEFAULT_API_TIMEOUT));
			yield return fullDataCoroutine;

			if (fullDataCoroutine.Exception != null)
			{
				CallLoginCallback(false, string.Format("Failed to load permissions API for user:\n\r{0}\n\r{1}", fullDataCoroutine.Exception.Message, fullDataCoroutine.Exception.StackTrace), callback, true);
				yield break;
			}

			var fullResponse = fullDataCoroutine.Value;
			if (fullResponse == null)
			{
				CallLoginCallback(false, "Received null full response.", callback, true);
				yield break;
			}

			JalsaVio.Log("Verifying FB critical permissions", JalsaVio.LogLevelType.Trace);
			// Only permissions marked Critical are checked. A critical permission that is missing
			// from the response entirely stays not granted and fails the login the same way a
			// declined one does.
			foreach (var facebookPermission in permissions)
			{
				if (facebookPermission.Priority != FacebookPermission.PriorityType.Critical)
					continue;

				bool isGranted = false;
				foreach (var permission in fullResponse.UserPermissions.Data)
				{
					if (facebookPermission.Name == permission.PermissionType)
					{
						isGranted = IsPermissionGranted(permission);
						break;
					}
				}

				if (isGranted) continue;

				JalsaVio.Log("Critical permission {0} missing, removing given permissions.", JalsaVio.LogLevelType.Trace, facebookPermission.Name);
				// One missing critical permission revokes every permission already granted, not
				// just the missing one. The login then ends as a failure.
				var deletePermissionsCoroutine = new JellyCoroutine<FBResult>(API("me/permissions/", HttpMethod.DELETE, DEFAULT_API_TIMEOUT));
				yield return deletePermissionsCoroutine;

				JalsaVio.Log("Finished removing permissions, logging out and calling back", JalsaVio.LogLevelType.Log);
				_forceLoginForPermissions = true;
				// Removing the saved scope makes the next prompt fall back to the default
				// permission list rather than the reduced scope that was just rejected.
				JellySaveManager.DeleteKey(SAVED_PERMISSIONS_SAVE_KEY, true);
				CallLoginCallback(false, string.Format("Critical permission [{0}] is missing.", facebookPermission.Name), callback, true);
				yield break;
			}

			JalsaVio.Log("Saving given FB permissions", JalsaVio.LogLevelType.Trace);
			var sbFinalScope = new StringBuilder();
			// Everything that is not declined is saved, including statuses other than granted, as
			// a comma-joined list such as "public_profile,email". The next prompt reads it back as
			// the scope to request.
			foreach (var permission in fullResponse.UserPermissions.Data)
			{
				if (permission.Status == FacebookPermission.StatusType.declined)
					continue;

				if (sbFinalScope.Length > 0)
				{
					sbFinalScope.Append(",");
				}
				sbFinalScope.Append(permission.PermissionType);
			}
			JellySaveManager.SaveString(SAVED_PERMISSIONS_SAVE_KEY, sbFinalScope.ToString(), true);

			JalsaVio.Log("Storing user's data", JalsaVio.LogLevelType.Log);
			// This must be set before friend parsing, because the player's own picture is taken
			// from ConnectedUserData. HasPublishActions later casts it back to FBFullResponse.
			ConnectedUserData = fullResponse;

			var invitableFriends = fullResponse.InvitableFriendsData != null ? fullResponse.InvitableFriendsData.Data : null;
			if (invitableFriends == null || invitableFriends.Length == 0)
			{
				JalsaVio.Log("No invitable friends.", JalsaVio.LogLevelType.Log);
				_invitableFriends = null;
			}
			else
			{
				JalsaVio.Log("Storing invitable friends data", JalsaVio.LogLevelType.Log);
				var invitableFriendsArray = new SimpleFacebookUser[invitableFriends.Length];
				var invitableFriendIndex = 0;
				while (invitableFriendIndex < invitableFriends.Length)
				{
					invitableFriendsArray[invitableFriendIndex] = new SimpleFacebookUser(invitableFriends[invitableFriendIndex]);
					invitableFriendIndex++;
				}
				_invitableFriends = new ReadOnlyCollection<SimpleFacebookUser>(invitableFriendsArray);
			}
			
			
			var friendsInfo = fullResponse.PlayingFriendsData != null ? fullResponse.PlayingFriendsData.Data : null;
			if (friendsInfo == null || friendsInfo.Length <= 0)
			{
				// An empty array, rather than null, still runs the parse. The atlas then holds
				// only the player's picture, and _playingFriends becomes an empty list.
				friendsInfo = new FBFullResponse.Friends.FriendData[0];	//parsing will build a valid parsing collection of simple facebook users
			}
			
			JalsaVio.Log("Parsing friends data", JalsaVio.LogLevelType.Log);
			var parseFriendsCoroutine = new JellyCoroutine(ParseFriendRawData(friendsInfo, ConnectedUserData));
			yield return parseFriendsCoroutine; //the parse coroutine will throw an exception for nay errors
			if (parseFriendsCoroutine.Exception != null)
			{
				CallLoginCallback(false, string.Format("Caught exception while parsing friends data: {0}\n\r{1}", parseFriendsCoroutine.Exception.Message, parseFriendsCoroutine.Exception.StackTrace), callback, true);
				yield break;
			}

			// The dictionary is keyed by ScopedId. Add throws ArgumentException if the same id
			// appears twice, whether across the playing and invitable lists or within one of them.
			_friendsDictionary = new Dictionary<string, SimpleFacebookUser>();

			//friends backup safty
			if (_playingFriends == null)
			{
				_playingFriends = new ReadOnlyCollection<SimpleFacebookUser>(new List<SimpleFacebookUser>());
			}

			if (_invitableFriends == null)
			{
				_invitableFriends = new ReadOnlyCollection<SimpleFacebookUser>(new List<SimpleFacebookUser>());
			}

			foreach (var simpleFacebookUser in _playingFriends)
			{
				_friendsDictionary.Add(simpleFacebookUser.ScopedId, simpleFacebookUser);
			}
			foreach (var simpleFacebookUser in _invitableFriends)
			{
				_friendsDictionary.Add(simpleFacebookUser.ScopedId, simpleFacebookUser);
			}

			JalsaVio.Log("Facebook: Finished Facebook login process for {0} with {1} friends",JalsaVio.LogLevelType.Trace,ConnectedUserData.Name, Friends.Count);
			CallLoginCallback(true, null, callback, false);
		}

		protected virtual bool IsPermissionGranted(FBPermissionsResponse.Permissions.Permission permission)
		{
			// Only the "granted" status counts here. Subclasses can widen this check.
			return permission.Status == FacebookPermission.StatusType.granted;
		}

		private void ParsePictureDataToAtlasArrays(string[] keys, string[] urls, int index, string id, FBFullResponse.Picture.PictureData pictureData)
		{
			// Out-of-range indices, missing arrays or an empty id leave the slot untouched, so it
			// stays null in both arrays.
			if (keys == null || urls == null || keys.Length <= index || urls.Length <= index || string.IsNullOrEmpty(id))
				return;

			keys[index] = id;
			// Silhouette or missing picture data stores a null URL while still recording the id.
			// The loader is given DefaultFacebookProfile alongside these URLs.
			if (pictureData == null || pictureData.IsSilhouette)
			{
				urls[index] = null;
			}
			else
			{
				urls[index] = pictureData.URL;			
			}

			return;
		}

		private IEnumerator ParseFriendRawData(FBFullResponse.Friends.FriendData[] friendsInfo, FBPlayingUserData playingUserData)
		{
			// When a player is given, slot 0 of every atlas array belongs to the player and each
			// friend is shifted up by one. For example, 3 friends plus the player make 4 slots,
			// and friend index 2 lands in slot 3.
			bool loadConnectedPlayerImage = !(playingUserData == null);

			int textureLength = (friendsInfo == null ? 0 : friendsInfo.Length) + (loadConnectedPlayerImage ? 1 : 0);
			string[] friendIds = new string[textureLength];
			string[] friendPictureUrls = new string[textureLength];
			string[] cachedPurctureFileNames = new string[textureLength];

			//parse connect user's picture data if needed
			if (loadConnectedPlayerImage)
			{
				ParsePictureDataToAtlasArrays(friendIds, friendPictureUrls, 0, playingUserData.ScopedId ,playingUserData.PictureData.Data);
			}

			//parse friends' picture data
			if(friendsInfo != null)
			{
				for (int friendIndex = 0; friendIndex < friendsInfo.Length; friendIndex++)
				{
					FBFullResponse.Friends.FriendData friend = friendsInfo[friendIndex];
					// A null friend leaves its slot empty but keeps every later friend at its
					// fixed offset.
					if (friend == null)
						continue;

					ParsePictureDataToAtlasArrays(friendIds, friendPictureUrls, friendIndex + (loadConnectedPlayerImage ? 1 : 0), friend.ScopedId, friend.PictureData.Data);
				}
			}

			//fill cached file names
			for (int i = 0; i < friendIds.Length; ++i)
			{
				// Cached file names are built from the ids one-to-one, so index i in all three
				// arrays refers to the same user.
				cachedPurctureFileNames[i] = friendIds[i] + ".png" ;
			}

			Shader shader = null ;
			if(JBSingleton<JellyFacebookSettings>.Instance != null)
			{
				shader = JBSingleton<JellyFacebookSettings>.Instance.FacebookFriendsShader ;
			}

			var friendPicturesCoroutine = this.StartJellyCoroutine<JBTextureAtlas>(JellyTextureAtlasManager.LoadAndPackTextures(friendPictureUrls, cachedPurctureFileNames, friendIds, shader, DEFAULT_API_TIMEOUT, 3, DefaultFacebookProfile, true));
			yield return friendPicturesCoroutine;

			if (friendPicturesCoroutine.Exception != null)
			{
				// Failures are thrown rather than returned, so they surface as the Exception of
				// the JellyCoroutine that Login checks.
				throw friendPicturesCoroutine.Exception;
			}

			if (friendPicturesCoroutine.Value == null)
			{
				throw new Exception("Failed to load friend pictures, returned value is null.");
			}

			FriendAtlas = friendPicturesCoroutine.Value;

			JalsaVio.Log("Got Friend atlas, is null: {0}", JalsaVio.LogLevelType.Log, FriendAtlas == null);

			//start building response data, unless the data already been loaded this session.
			if(friendsInfo != null)
			{
				var playingFriends = new List<SimpleFacebookUser>(friendsInfo.Length);
				foreach (var friend in friendsInfo)
				{
					playingFriends.Add(new SimpleFacebookUser(friend));
				}
				_playingFriends = new ReadOnlyCollection<SimpleFacebookUser>(playingFriends);
			}
		}

		public virtual  bool IsFriend(string scopedFacebookId)
		{
			// Only playing friends are searched, not invitable ones, using a linear scan by scoped
			// id.
			if (!IsConnected || PlayingFriends == null || PlayingFriends.Count == 0)
				return false;

			for (int i = 0; i < PlayingFriends.Count; i++)
			{
				var simpleFacebookUser = PlayingFriends[i];
				if (simpleFacebookUser.ScopedId == scopedFacebookId)
					return true;
			}

			return false;
		}

		public virtual IEnumerator API(string apiCall, HttpMethod method, float timeout, Dictionary<string, string> parameters = null)
		{
			FBResult result = null;
			API(apiCall, method, fbResult =>
			{
				result = new FBResult(fbResult.RawResult,fbResult.Error);
			}, parameters);

			// A timeout of zero or less waits indefinitely. Otherwise, with timeout 10 and
			// Time.time 100, waiting stops at 110.
			float maxTime = timeout > 0f ? Time.time + timeout : -1f;

			while (result == null)
			{
				yield return new MideRel.Coroutines.Yields.ConcereteYields.WaitForFrame();
				if (maxTime != -1f && Time.time >= maxTime)
				{
					// On timeout nothing is yielded, so the coroutine's Value stays null, and
					// API<T> turns that into an exception.
					yield break;
				}
			}

			yield return result;
		}

		public virtual IEnumerator PostToWall(FBPostRequest postRequest)
		{
			JalsaVio.Log("Facebook: Started Posting to wall", JalsaVio.LogLevelType.Log);
			var callback = postRequest.Callback;
			if (!IsConnected)
			{
				if (callback != null)
					callback(false, string.Empty, "Not connected to Facebook");

				yield break;
			}

			FBResult result = null;
			Post(postRequest, fbResult =>
			{
				result = new FBResult(fbResult.RawResult, fbResult.Error);
			});

			// Unlike API, this wait has no time limit and ends only when the share callback fires.
			while (result == null)
			{
				yield return new MideRel.Coroutines.Yields.ConcereteYields.WaitForFrame();
			}

			var parsingCoroutine = this.StartJellyCoroutine<FBPostResponse>(ParseFBResult<FBPostResponse>(result));
			yield return parsingCoroutine;

			if (parsingCoroutine.Exception != null)
			{
				if (callback != null)
					callback(false, string.Empty, "Encountered an Exception: " + parsingCoroutine.Exception.Message);

				yield break;
			}

			FBPostResponse response = parsingCoroutine.Value;

			if (response == null)
			{
				if (callback != null)
					callback(false, string.Empty, "Facebook Post: Received null response data from parsing.");

				yield break;
			}


			if (callback != null)
			{
				// A top-level Id is preferred over PostId. A response carrying neither counts as
				// failure, even when it was not cancelled.
				if (!string.IsNullOrEmpty(response.Id))
				{
					JalsaVio.Log("Facebook: Finished Posting to wall", JalsaVio.LogLevelType.Trace);
					callback(true, response.Id, string.Empty);
				}
				else if (!string.IsNullOrEmpty(response.PostId))
				{
					JalsaVio.Log("Facebook: Finished Posting to wall", JalsaVio.LogLevelType.Trace);
					callback(true, response.PostId, string.Empty);
				}
				else if (response.Cancelled)
				{
					callback(false, string.Empty, "User cancelled the action");
				}
				else //other error
				{
					callback(false, string.Empty,
						"Facebook didn't return a parsable error (Did the error show on screen?)");
				}
			}
		}


		// OpenGraphPost
		public IEnumerator PostToOpenGraph(FBOpenGraphRequest openGraphRequest)
		{
			JalsaVio.Log("Facebook: Started OpenGraph Post", JalsaVio.LogLevelType.Trace);
			var callback = openGraphRequest.Callback;
			if (!IsConnected)
			{
				if (callback != null)
					callback(false, string.Empty, "Not connected to Facebook");

				yield break;
			}

			var hasPublishActions = HasPublishActions();

			if (!hasPublishActions)
			{
				if (callback != null)
					callback(false, string.Empty, "No publish actions permission for this user.");

				yield break;
			}

			// The namespace is chosen on every post from the client's production flag. For
			// example, action "build" in production gives the query "me/ck_islands:build".
			OpenGraphNamespace = JellySingletonHolder<ICKMClient, CKMClient>.Instance.IsProduction ? OPEN_GRAPH_NAMESPACE_PROD : OPEN_GRAPH_NAMESPACE_DEV;
			string query = string.Format("me/{0}:{1}",OpenGraphNamespace, openGraphRequest.Action);
			Debugger.Log("OG query: " + query);

			Dictionary<string, string> parameters = null;
			if (openGraphRequest.Parameters != null)
			{
				parameters = new Dictionary<string, string>();
				foreach (var param in openGraphRequest.Parameters)
				{
					JalsaVio.Log("Encoding OpenGraph Parameter\n{0}:{1}",JalsaVio.LogLevelType.Log,param.Key,param.Value);
					// Only spaces are replaced with "%20"; every other character is passed as is.
					parameters.Add(param.Key, param.Value.Replace(" ", "%20"));
					JalsaVio.Log("Encoded OpenGraph Parameter is\n{0}:{1}", JalsaVio.LogLevelType.Log, param.Key, param.Value.Replace(" ", "%20"));
				}
			}

			JalsaVio.Log("Sending OpenGraph Post with query \"{0}\"",JalsaVio.LogLevelType.Trace,query);
			var postCoroutine = this.StartJellyCoroutine<FBOpenGraphResponse>(API<FBOpenGraphResponse>(query, HttpMethod.POST, DEFAULT_POST_TIMEOUT, parameters));
			yield return postCoroutine;

			// With no callback, the post is still sent, but its result is ignored.
			if (callback == null)
				yield break;

			if (postCoroutine.Exception != null)
			{
				callback(false, string.Empty, "API call threw an exception, Are all parameters correct?");
				yield break;
			}

			if (postCoroutine.Value == null)
			{
				callback(false, string.Empty, "Received null API response");
				yield break;
			}

			var response = postCoroutine.Value;
			// Failure is reported only when there is no Id and an error is present. A response
			// with neither counts as success with an empty id.
			if (string.IsNullOrEmpty(response.Id) && response.Error != null)
			{
				callback(false, string.Empty, response.Error.Reason);
				yield break;
			}

			JalsaVio.Log("Facebook: Finished OpenGraph Post", JalsaVio.LogLevelType.Trace);
			callback(true, response.Id, string.Empty);
		}

		private bool HasPublishActions()
		{
			// Only a granted publish_actions entry counts, and the search stops at the first entry
			// of that type.
			bool hasPublishActions = false;

			if (IsConnected)
			{
				// The cast holds because Login stores the full response as ConnectedUserData.
				var fullResponse = (FBFullResponse)ConnectedUserData;

				foreach (var permission in fullResponse.UserPermissions.Data)
				{
					if (permission.PermissionType == FacebookPermission.NameType.publish_actions)
					{
						if (permission.Status == FacebookPermission.StatusType.granted)
						{
							hasPublishActions = true;
						}
						break;
					}
				}
			}

			return hasPublishActions;
		}


		protected abstract void Post(FBPostRequest post, FacebookDelegate<IShareResult> callback = null);

		public IEnumerator SendAppInvite(FBAppInviteRequest request)
		{
			JalsaVio.Log("Facebook: Started sending app invite", JalsaVio.LogLevelType.Trace);
			var callback = request.Callback;
			if (!IsConnected)
			{
				if (callback != null)
					callback(false, string.Empty,null, "Not connected to Facebook");
				yield break;
			}

			FBResult result = null;
#pragma warning disable 612
			SendAppInvite(request, fbResult =>
			{
				result = new FBResult(fbResult);
			});
#pragma warning restore 612

			while (result == null)
			{
				yield return new MideRel.Coroutines.Yields.ConcereteYields.WaitForFrame();
			}

			// Without a callback, the invite result is not parsed at all.
			if (callback == null)
				yield break;

			FBAppInviteResponse response = null;
			var parsingCoroutine = this.StartJellyCoroutine<FBAppInviteResponse>(ParseFBResult<FBAppInviteResponse>(result));
			yield return parsingCoroutine;
			if (parsingCoroutine.Exception == null && parsingCoroutine.Value != null)
			{
				response = parsingCoroutine.Value;
			}
			else
			{
				//FB Analysis (June 2015):
				//we've encountered that on Android (through a Unity Editor on Mac), that when Facebook (on the device) replies with an
				//an App request Response (the app invite), Facebook (on the device) does so with a weird code:
				//  1) When sending 1 target, the response returns a 'to' property (as expected from Facebook's dev documentation), which holds the target player's id
				//  2) When sending MORE THAN 1 target, the response returns a 'to' array property (contradicting Facebook's dev documentation), as an array of a single player id
				//
				//Possible scenarios
				//  1) Facebook has a backwards compatable bug (as in, we're not able to fix)
				//  2) We're doing something particular which triggers a random bug. Our bug was only reproduced on iOS Friday June 26, 2015
				//  3) iOS and Android are implementing their FB SDK parsing differently
				//
				//While testing on an iPhone 4s (which experienced this bug that day):
				//  When trying to send one or more targets, the response returned correctly as a result of the package:"MideRel.FacebookConnector.Responses.FBAppInviteResponse"
				//  When trying to send one or more targets, the response returned an error (out of the range we're looking for here) of package:  "MideRel.FacebookConnector.Responses.FBAppInviteResponseWithRecipientsBug"
				//  After LunchTime, Same package returns correctly (package FBAppInviteResponse)
				//
				//
				//For dealine sake that day, we've inserted a hack to try parse the weird response, so that we know the response meanings:
				//1) Facebook cancelled the request
				//2) Facebook confirmed gift sent to targets
				//
				//Albeit the hack, JSON deserializing should be rather fast, as it is merely another query attempt as a fail safe.
				//This case (or sub case) has yet to be reproduced, but against 3rd party tests (at the scale of 2 players), this was the only bug
				//we had to patch to get a correct response from the APP INVITE scenario
				Debugger.Log("Possible FB API issue with app invites - retrying deserialization...", Debugger.LogLevelType.Warn, null);
				// This second pass parses the same raw result with a type that also accepts the
				// alternate recipient layout, then converts it to the normal response.
				var backupParsingCoro = this.StartJellyCoroutine<FBAppInviteResponseWithRecipientsBug>(ParseFBResult<FBAppInviteResponseWithRecipientsBug>(result));
				yield return backupParsingCoro;
				if (backupParsingCoro.Exception == null && backupParsingCoro.Value != null)
				{
					response = backupParsingCoro.Value.GetCorrectInviteResponse();
				}
				else
				{
					callback(false, string.Empty, null, string.Concat("Exception  was throws or null value returned while parsing the Facebook App Invite response\n", parsingCoroutine.Exception));
					yield break;
				}
			}

			// A missing request id or recipient list is reported as a user cancel, unless the
			// response carries its own error text.
			if (response == null || string.IsNullOrEmpty(response.RequestId) || response.RequestRecipients == null)
			{
				callback(false, string.Empty, null, response == null || string.IsNullOrEmpty(response.Error) ? "User Cancelled the request" : response.Error);
				yield break;
			}
			
			JalsaVio.Log("Facebook: Finished sending app invite", JalsaVio.LogLevelType.Trace);
			callback(true, response.RequestId,response.RequestRecipients,string.Empty);
			yield break;
		}

		protected abstract void SendAppInvite(FBAppInviteRequest request, FacebookDelegate<IAppRequestResult> callback = null);
		protected abstract IEnumerator Init();
		protected abstract string GetAPIPrefix();
		
		/// <summary>
		/// Loading a level clears every subscriber, so listeners must subscribe again after each
		/// scene load.
		/// </summary>
		protected virtual void OnLevelWasLoaded()
		{
			LoginCallback = null;
			OnLogout = null;
		}
		protected UnityEngine.Coroutine StartCoroutine(IEnumerator routine)
		{
			return JBMonoHelper.HelperGameObject.StartCoroutine(routine);
		}
		protected JellyCoroutine StartJellyCoroutine(IEnumerator routine)
		{
			return JBMonoHelper.HelperGameObject.StartJellyCoroutine(routine);
		}
		protected JellyCoroutine<T> StartJellyCoroutine<T>(IEnumerator routine)
		{
			return JBMonoHelper.HelperGameObject.StartJellyCoroutine<T>(routine);
		}
		protected IEnumerator ParseFBResult<T>(FBResult toParse) where T : class
		{
			// An error result or a null result yields nothing. The caller then sees a null Value
			// rather than an exception.
			if (toParse == null || !string.IsNullOrEmpty(toParse.Error))
			{
				yield break;
			}

			var coroutine = this.StartJellyCoroutine<T>(JsonUtil.DeserializeAsync<T>(toParse.RawResult));
			yield return coroutine;

			if (coroutine.Exception != null)
			{
				// A deserialize failure is logged and swallowed here, so API<T> reports it as null
				// parsed data.
				JalsaVio.Log("ParseFBResult<{0}>: Failed to parse data '{1}'.", JalsaVio.LogLevelType.Exception, typeof(T), toParse.Text);
				yield break;
			}
			
			yield return coroutine.Value;
		}
		protected IEnumerator API<T>(string apiCall, HttpMethod method, float timeout, Dictionary<string, string> parameters = null) where T : class
		{
			JalsaVio.Log("[AbstractFacebookConnector] API CALL: " + apiCall, JalsaVio.LogLevelType.Log);
			var apiCoroutine = this.StartJellyCoroutine<FBResult>(API(apiCall, method, timeout, parameters));
			yield return apiCoroutine;

			if (apiCoroutine.Exception != null)
			{
				throw apiCoroutine.Exception;
			}
			if (apiCoroutine.Value == null)
			{
				throw new Exception(string.Format("API<{0}>: Received null API data from web.",typeof(T)));
			}

			FBResult fbResult = apiCoroutine.Value;
			if (!string.IsNullOrEmpty(fbResult.Error))
			{
				JalsaVio.Log("[AbstractFacebookConnector] Parsing FB Result: " + fbResult.Error, JalsaVio.LogLevelType.Error);
			}
			else
			{
				JalsaVio.Log("[AbstractFacebookConnector] Parsing FB Result: " + fbResult.RawResult, JalsaVio.LogLevelType.Log);
			}

			var parsingCoroutine = this.StartJellyCoroutine<T>(ParseFBResult<T>(fbResult));
			yield return parsingCoroutine;

			if (parsingCoroutine.Exception != null)
			{
				throw parsingCoroutine.Exception;
			}
			if (parsingCoroutine.Value == null)
			{
				throw new Exception(string.Format("API<{0}>: Received null API data from parsing.", typeof(T)));
			}

			yield return parsingCoroutine.Value;
		}
		protected void CallLoginCallback(bool didSucceed, string reason, JBFBTypes.FacebookLoginCallback additionalCallback = null, bool shouldLogOut = false)
		{
			// Logout runs before the flag is cleared and before listeners are called. Listeners
			// therefore already see the logged-out state when a failure is reported.
			if (shouldLogOut)
			{
				Logout(null);
			}

			IsLoggingIn = false;

			// The error flag and saved login state are written on every outcome, success included.
			SaveManager.HasFBError = !didSucceed;
			SaveManager.SaveFacebookLoginState();

			if (LoginCallback != null)
				LoginCallback(didSucceed, reason);

			if (additionalCallback != null)
				additionalCallback(didSucceed, reason);
		}
		protected void CallLogoutCallback(Action additionalCallback = null)
		{
			if (OnLogout != null)
				OnLogout();
			if (additionalCallback != null)
				additionalCallback();
		}
		public virtual void BuyItem(string itemUrl, string requestId,
			FacebookDelegate<FBResult> callback)
		{
			JalsaVio.Log("Buy Facebook item called from a non canvas build!",JalsaVio.LogLevelType.Error);
		} 
	}
}
