/*
 * Wraps a Facebook connector taken from the service locator in a singleton that the game uses for
 * login, profile data, friend lists, invites, wall and Open Graph posts, analytics events and
 * profile pictures. Init must run first, because every member reads _connector. The profile
 * getters read the connector's connected-user data and fall back to empty strings. The login
 * wrapper refreshes the publish-permission flag that gates Open Graph posts. Friend invites keep
 * state across calls: the remaining IDs, the batch in flight and the caller's callback live in
 * fields, and InviteCallback re-enters itself once per batch.
 */
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using MideRel;
using MideRel.Coroutines;
using MideRel.FacebookConnector;
using static MideRel.FacebookConnector.DataObjects.JBFBTypes;
using MideRel.FacebookConnector.Responses;
using MideRel.Logs;
using MideRel.Textures;
using MideRel.Textures.Composites;
using MideRel.Utils;
using PirateKings.Input;
using UnityEngine;
using System.Linq;
using System.Collections.ObjectModel;
using MideRel.FacebookConnector.Requests;
using MideRel.FacebookConnector.DataObjects;
using System;

public class FacebookProxy : JBSingleton<FacebookProxy>
{
    /// <summary>
    /// Set only when a login attempt completes, through PostLoginCallback, so it stays false before
    /// login and Open Graph posts are skipped until then.
    /// </summary>
    public bool HasAllPublishPermission { get; private set; }

    private const string CURRENCY_API_REQUEST = "me?fields=currency";
    private const string PROFILE_PICTURE_LINK_TEMPLATE =
        "https://graph.facebook.com/{0}/picture";
    /// <summary>
    /// Largest number of recipients sent in one app-invite request; longer lists are split into
    /// batches of this size.
    /// </summary>
    private const int MAX_INVITE_IDS = 50;
    public const bool IS_DEBUG = false;
    [SerializeField]
    private Texture2D DefaultFacebookProfile;
    public SimplePlayer[] FriendsScores;

    private AbstractFacebookConnector _connector;
    /// <summary>
    /// Cache filled on the first read of PlayingFriendIDs; nothing here clears it, so later changes
    /// to the connector's playing-friend list are not reflected.
    /// </summary>
    private string[] _playingFriendsIDs;
    /// <summary>
    /// IDs still waiting to be invited; each batch is taken off the front, so this shrinks with
    /// every sent request.
    /// </summary>
    private string[] _inviteFBIDs;
    private FacebookAppInviteCallback _inviteCallback;
    /// <summary>
    /// IDs in the invite request currently in flight, kept so that a failure can report them back
    /// along with the still-pending IDs.
    /// </summary>
    private string[] _lastBatch;

    public override void Init()
    {
        base.Init();
        // Every other member dereferences _connector, so this must run before any of them is used;
        // the default picture is also handed to the connector.
        _connector = JellyServiceLocator.FB;
        _connector.DefaultFacebookProfile = DefaultFacebookProfile;
    }

    public FBPlayingUserData UserData
    {
        get { return _connector.ConnectedUserData; }
    }
    
    public string GetUserID()
    {
        // Returns null where UserID gives an empty string, so callers can tell a logged-out user
        // apart; UserID itself checks only for user data, not for the connection.
        return IsLoggedIn ? this.UserID : null;
    }

    public string AccessToken
    {
        get 
        {
            return IsLoggedIn ? _connector.AccessToken : null; 
        }
    }

    public string UserID
    {
        get
        {
            // Like the profile properties below, falls back to an empty string when the connector
            // has no connected-user data.
            return this._connector.ConnectedUserData != null
                       ? this._connector.ConnectedUserData.ScopedId
                       : string.Empty;
        }
    }

    public string BusinessToken
    {
        get
        {
            return this._connector.ConnectedUserData != null
                       ? this._connector.ConnectedUserData.BusinessToken
                       : string.Empty;
        }
    }

    public string FullName
    {
        get
        {
            return this._connector.ConnectedUserData != null
                       ? this._connector.ConnectedUserData.Name
                       : string.Empty;
        }
    }

    public string Email
    {
        get
        {
            return this._connector.ConnectedUserData != null
                       ? this._connector.ConnectedUserData.Email
                       : string.Empty;
        }
    }

    public string FirstName
    {
        get
        {
            return this._connector.ConnectedUserData != null
                       ? this._connector.ConnectedUserData.FirstName
                       : string.Empty;
        }
    }

    public string LastName
    {
        get
        {
            return this._connector.ConnectedUserData != null
                       ? this._connector.ConnectedUserData.LastName
                       : string.Empty;
        }
    }

    public string Gender
    {
        get
        {
            return this._connector.ConnectedUserData != null
                       ? this._connector.ConnectedUserData.Gender
                       : string.Empty;
        }
    }

    public string Birthday
    {
        get
        {
            return this._connector.ConnectedUserData != null
                       ? this._connector.ConnectedUserData.Birthday
                       : string.Empty;
        }
    }

    public string Location
    {
        get
        {
            return this._connector.ConnectedUserData != null
                       ? this._connector.ConnectedUserData.Location
                       : string.Empty;
        }
    }

    public string ThirdPartyId
    {
        get
        {
            return this._connector.ConnectedUserData != null
                       ? this._connector.ConnectedUserData.ThirdPartyId
                       : string.Empty;
        }
    }

    public string MinAge
    {
        get
        {
            // Both the user data and its age-range data must exist; otherwise the result is an
            // empty string.
            return this._connector.ConnectedUserData != null && this._connector.ConnectedUserData.AgeRangeData != null
                       ? this._connector.ConnectedUserData.AgeRangeData.Min
                       : string.Empty;
        }
    }

    public string MaxAge
    {
        get
        {
            return this._connector.ConnectedUserData != null
                       && this._connector.ConnectedUserData.AgeRangeData != null
                       ? this._connector.ConnectedUserData.AgeRangeData.Max
                       : string.Empty;
        }
    }

    public string[] PlayingFriendIDs
    {
        get
        {
            // Builds the ID array once from the connector's playing friends and caches it; if that
            // list is null the result is null, and the build is tried again on the next read.
            return _playingFriendsIDs ?? (_playingFriendsIDs = this.StrigifyFriendList(_connector.PlayingFriends));
        }
    }

    public string[] PlayingFriendIDsIfShouldSend
    {
        get
        {
            // Without prelogin data the IDs are returned; with prelogin data, the
            // DontSendFacebookIdsToServer flag makes this return null instead.
            return JellySingletonHolder<PreloginManager, PreloginManager>.Instance.Data == null
                       ? this.PlayingFriendIDs
                       : (JellySingletonHolder<PreloginManager, PreloginManager>.Instance.Data.
                              DontSendFacebookIdsToServer
                              ? null 
                              : PlayingFriendIDs);
        }
    }

    public int FriendAmount
    {
        get
        {
            // Counts both invitable friends and friends who already play.
            return _connector.InvitableFriends.Count + _connector.PlayingFriends.Count;
        }
    }

    public ReadOnlyCollection<SimpleFacebookUser> NonPlayingFriends
    {
        get
        {
            return _connector.InvitableFriends;
        }
    }

    public Dictionary<string, SimpleFacebookUser> Friends
    {
        get { return _connector.Friends; }
    }

    public JBTextureAtlas FriendsAtlas
    {
        get
        {
            return _connector.FriendAtlas;
        }
    }

    /// <summary>
    /// Looks up the friend's sub-rectangle in the friend atlas by scoped ID. A missing atlas or a
    /// missing key is logged as an error and yields an all-zero Rect instead of throwing.
    /// </summary>
    public Rect GetPictureRect(string scopedId)
    {
        if(_connector.FriendAtlas == null)
        {
            JalsaVio.Log("Got null friend atlas!", JalsaVio.LogLevelType.Error);
            return new Rect();
        }
        var rect = _connector.FriendAtlas.GetRectByKey(scopedId);
        if(rect == null)
        {
            JalsaVio.Log("FacebookProxy: Returned Picture rect was null", JalsaVio.LogLevelType.Error);
            return new Rect();
        }
        return rect.Value;
    }

    /// <summary>
    /// Maps each friend to its ScopedId and keeps the list order; a null list gives a null result.
    /// </summary>
    private string[] StrigifyFriendList(ReadOnlyCollection<SimpleFacebookUser> friends)
    {
        if(friends == null)
        {
            return null;
        }
        var ret = new string[friends.Count];
        for(int i = 0; i < friends.Count; ++i)
        {
            ret[i] = friends[i].ScopedId;
        }
        return ret;
    }

    public void Login(FacebookLoginCallback onLoginCallback = null)
    {
        // Wraps the caller's callback so the publish-permission flag is refreshed first, on
        // success and on failure alike, before the caller sees the result.
        var loginCallback = new FacebookLoginCallback(
                                                 (bool succeeded, string reason) =>
                                                     {
                                                         PostLoginCallback(succeeded);
                                                         if(onLoginCallback != null)
                                                         {
                                                             onLoginCallback(succeeded, reason);
                                                         }
                                                     });
        var request = new FBLoginRequest
                          {
                              Callback = loginCallback, 
                              Permissions = FacebookPermissionScope.DEFAULT_PERMISSIONS,
                          };
        JalsaVio.Log("FacebookProxy: Starting Login");
        // The connector's login is an enumerator, so it has to be driven as a coroutine on this
        // component.
        var unityFacebookConnectorInitCoroutine = new JellyCoroutine(_connector.Login(request));
        this.StartCoroutine(unityFacebookConnectorInitCoroutine);
    }

    public void GetCurrencyData(FacebookDelegate<IGraphResult> callback)
    {
        // GET request for the user's currency field with no extra parameters; the result goes
        // straight to the caller's callback.
        _connector.API(CURRENCY_API_REQUEST, HttpMethod.GET, callback, (Dictionary<string, string>)null);
    }

    public bool IsLoggedIn
    {
        get { return _connector.IsConnected; }
    }

    public void Logout()
    {
        // Logging out while not connected does nothing, and no callback runs.
        if(!IsLoggedIn)
        {
            return;
        }
        _connector.Logout(() =>
                           {
                               JalsaVio.Log("***** Got logout callback, connected: {0}", JalsaVio.LogLevelType.Log, IsLoggedIn);
                               // Once the connector confirms logout, this singleton's object and
                               // the input manager's object are destroyed immediately.
                               DestroyImmediate(gameObject);
                               if(LegacyInputManager.Instance)
                               {
                                   DestroyImmediate(LegacyInputManager.Instance.gameObject);
                               }

                               // Only when the level at index 1 is loaded is the saved Facebook
                               // flag cleared and level 0 reloaded behind a loading icon; in any
                               // other level the callback stops after the destroys.
                               if(Application.loadedLevel != 1)
                               {
                                   return;
                               }
                               SaveManager.IsConnectedToFacebook = false;
                               LoadingIcon.Instance.Show();
                               Application.LoadLevel(0);
                           });
    }

    public void SendInviteToFriends(string[] friendFBIDs, FacebookAppInviteCallback callback)
    {
        // A null ID array fails at once through the callback, and no invite state is touched.
        if(friendFBIDs == null)
        {
            if(callback != null)
            {
                callback(false, string.Empty, null, "Received null Facebook IDs");
            }
            return;
        }
        _inviteCallback = callback;
        _inviteFBIDs = friendFBIDs;
        // Starts a batched run by calling InviteCallback as if a previous batch had succeeded,
        // which sends the first batch.
        InviteCallback(true, string.Empty, null, string.Empty);        
    }

    /// <summary>
    /// Acts both as the step that sends the next batch and as the connector's completion callback
    /// for each batch, so invites go out one request at a time. With 120 IDs, batches of 50, 50 and
    /// 20 are sent in turn, then the next call finds no IDs left and reports success with the empty
    /// array.
    /// </summary>
    private void InviteCallback(bool didSucceed, string requestId, string[] recipientIds, string reason)
    {
        if(!didSucceed)
        {
            // On failure the caller gets the IDs that were not invited: the still-pending ones
            // followed by the batch that just failed.
            var _tmpIDs = new string[_inviteFBIDs.Length + _lastBatch.Length];
            Array.Copy(_inviteFBIDs, _tmpIDs, _inviteFBIDs.Length);
            Array.Copy(_lastBatch, 0, _tmpIDs, _inviteFBIDs.Length, _lastBatch.Length);
            if(_inviteCallback != null)
            {
                _inviteCallback(false, string.Empty, _tmpIDs, string.Empty);
            }
            return;
        }
        _lastBatch = null;
        // A list of exactly 50 also takes this branch; it leaves an empty remainder, which ends
        // the run on the next call.
        if(_inviteFBIDs.Length >= MAX_INVITE_IDS)
        {
            _lastBatch = new string[MAX_INVITE_IDS];
            var _tmpFBIDs = new string[_inviteFBIDs.Length - MAX_INVITE_IDS];
            Array.Copy(_inviteFBIDs, 0, _lastBatch, 0, MAX_INVITE_IDS);
            Array.Copy(_inviteFBIDs, MAX_INVITE_IDS, _tmpFBIDs, 0, _inviteFBIDs.Length - MAX_INVITE_IDS);
            _inviteFBIDs = _tmpFBIDs;
        }
        else if(_inviteFBIDs.Length > 0)
        {
            _lastBatch = new string[_inviteFBIDs.Length];
            Array.Copy(_inviteFBIDs, 0, _lastBatch, 0, _inviteFBIDs.Length);
            _inviteFBIDs = new string[0];
        }
        else
        {
            // Nothing is left to send, so the run ends and the caller's callback reports success.
            if(_inviteCallback != null)
            {
                _inviteCallback(true, string.Empty, _inviteFBIDs, string.Empty);
            }
            return;
        }
        // The request's Callback points back at this method, and that is what chains the batches.
        var appInviteRequest = new FBAppInviteRequest
                                   {
                                       Callback = InviteCallback, 
                                       TargetIds = _lastBatch, 
                                       Message = "Come and play Pirate Kings!", 
                                       Data = "invite", 
                                       Title = "Come play Pirate Kings!"
                                   };

        var call = new JellyCoroutine(_connector.SendAppInvite(appInviteRequest));
        StartJellyCoroutine(call);
    }

    /// <summary>
    /// Coroutine whose last yielded value is the picture: the downloaded texture, or
    /// DefaultFacebookProfile when the download throws or reports that it did not load. Callers
    /// must read the final yielded value.
    /// </summary>
    public IEnumerator LoadNonFriendProfilePicture(string scopedId)
    {
        // The picture URL built from the scoped ID is also the cache key, and
        // RemoveNonFriendPictureFromCache depends on that.
        var downloadCoroutine =
            new JellyCoroutine<TextureLoadData>(
                JellyTextureMemoryCacheManager.GetTexture(
                    string.Format(PROFILE_PICTURE_LINK_TEMPLATE, scopedId), 
                    15F,
                    DefaultFacebookProfile,
                    true));
        yield return downloadCoroutine;

        if(downloadCoroutine.Exception != null)
        {
            JalsaVio.Log("Got Exception while downloading texture: {0}", JalsaVio.LogLevelType.Error, downloadCoroutine.Exception);
            yield return DefaultFacebookProfile;
            yield break;
        }
        if(downloadCoroutine.Value == null || !downloadCoroutine.Value.DidLoad)
        {
            JalsaVio.Log("Failed downloading texture from facebook: facebook endpoint returned null result" + 
                         "\nreturning fallback texture", JalsaVio.LogLevelType.Log);
            yield return DefaultFacebookProfile;
            yield break;
        }
        yield return downloadCoroutine.Value.Texture;
    }

    public void RemoveNonFriendPictureFromCache(string scopedId)
    {
        // Builds the same URL as LoadNonFriendProfilePicture so that the cache key matches.
        JellyTextureMemoryCacheManager.ClearTextureFromCache(string.Format(PROFILE_PICTURE_LINK_TEMPLATE, scopedId));
    }

    public void ReportFacebookEvent(string eventName, float? value = null, Dictionary<string, object> parameters = null)
    {
        // Sent whatever the login state, unlike purchase events below.
        _connector.SendEvent(eventName, value, parameters);
    }

    public void ReportFacebookPurchase(float value, string currency, Dictionary<string, object> parameters = null)
    {
        // Purchase events are dropped silently when not logged in.
        if(!IsLoggedIn)
        {
            return;
        }
        _connector.SendPurchaseEvent(value, currency, parameters);
    }

    public bool IsFriend(string scopedId)
    {
        return _connector.IsFriend(scopedId);
    }

    public void PostOnWall(string friendFbid, 
                           string link, string linkName, string linkCaption, string linkDescription,
                           string picture,
                           string actionName = "", string actionUrl = "", 
                           FacebookPostCallback callback = null)
    {
        var postRequest = new FBPostRequest
                              {
                                  TargetId = friendFbid, Link = link, LinkName = linkName, Caption = linkCaption, 
                                  Description = linkDescription, ImgUrl = picture, ActionName = actionName, 
                                  ActionUrl = actionUrl, Callback = callback
                              };
        var unityFacebookConnectorInitCoroutine = new JellyCoroutine(_connector.PostToWall(postRequest));
        this.StartCoroutine(unityFacebookConnectorInitCoroutine);
    }

    public void BuyItem(string itemUrl, string requestId, FacebookDelegate<FBResult> callback)
    {
        // Calls the Facebook SDK canvas payment directly instead of going through the connector,
        // and turns the SDK's result into an FBResult carrying its raw result and error.
        FB.Canvas.Pay(itemUrl, requestId: requestId, callback: result => callback(new FBResult(result.RawResult, result.Error)));
    }

    public void PostToOpenGraph(
        string actionType, Dictionary<string, string> Params, FacebookOpenGraphCallback callback = null)
    {
        // Skipped until a login has confirmed every publish permission in the default set.
        if (!HasAllPublishPermission)
        {
            JalsaVio.Log("Skipping post to opengraph - no publish permissions.");
            return;
        }
        var openGraphRequest = new FBOpenGraphRequest
        {
            Action = actionType,
            Parameters = Params,
            Callback = callback
        };
        var unityFacebookConnectorInitCoroutine = new JellyCoroutine(_connector.PostToOpenGraph(openGraphRequest));
        this.StartCoroutine(unityFacebookConnectorInitCoroutine);
    }

    /// <summary>
    /// Checks only the publish-type entries of the default permission scope against the connector's
    /// current permissions, matching by name; read permissions are ignored. If the default set
    /// holds no publish permission, the result is true.
    /// </summary>
    protected bool CheckHasAllPublishPermissions()
    {
        bool hasAllPublishPermissions = true;
        var currentPermissions = _connector.GetCurrentPermissions();
        foreach (FacebookPermission permission in FacebookPermissionScope.DEFAULT_PERMISSIONS)
        {
            if (permission.Action != FacebookPermission.ActionType.Publish)
            {
                continue;
            }

            if (!currentPermissions.Contains(permission.Name.ToString()))
            {
                hasAllPublishPermissions = false;
                // One missing permission is enough, so the scan stops.
                break;
            }
        }

        return hasAllPublishPermissions;
    }

    private void PostLoginCallback(bool success)
    {
        HasAllPublishPermission = CheckHasAllPublishPermissions();
    }
}
