#region Using Statements
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Facebook.Unity;
using MideRel.FacebookConnector.DataObjects;
using MideRel.FacebookConnector.Requests;
using MideRel.FacebookConnector.Responses;
using MideRel.Textures;
using UnityEngine;
#endregion

namespace MideRel.FacebookConnector.Interfaces
{
	/// <summary>
	/// The game's Facebook connection: login state, the player's and friends' data, posts, invites
	/// and analytics events. The routines returning IEnumerator are run as coroutines.
	/// </summary>
	public interface IFacebookConnector
	{
		event JBFBTypes.FacebookLoginCallback LoginCallback;

		event Action OnLogout;

		bool IsConnected { get; }

		string AccessToken { get; }

		FBPlayingUserData ConnectedUserData { get; }

		/// <summary>
		/// These are read-only views: callers can't add or remove through them, unlike the Friends
		/// dictionary.
		/// </summary>
		ReadOnlyCollection<SimpleFacebookUser> PlayingFriends { get; }

		ReadOnlyCollection<SimpleFacebookUser> InvitableFriends { get; }

		Dictionary<string, SimpleFacebookUser> Friends { get; }

		JBTextureAtlas FriendAtlas { get; }

		Texture2D DefaultFacebookProfile { get; set; }

		IEnumerator Login(FBLoginRequest request);

		void Logout(Action callback);

		bool IsFriend(string scopedFacebookId);

		/// <summary>
		/// parameters may be left null for a call that needs none.
		/// </summary>
		void API(string apiCall, HttpMethod method, FacebookDelegate<IGraphResult> callback, Dictionary<string, string> parameters = null);

		IEnumerator PostToWall(FBPostRequest postRequest);

		IEnumerator PostToOpenGraph(FBOpenGraphRequest openGraphRequest);

		IEnumerator SendAppInvite(FBAppInviteRequest request);

		/// <summary>
		/// value is optional, so an event may carry neither a value nor parameters.
		/// </summary>
		void SendEvent(string eventName, float? value = null, Dictionary<string, object> parameters = null);

		void SendPurchaseEvent(float value, string currency, Dictionary<string, object> parameters = null);

		ICollection<string> GetCurrentPermissions();
	}
}
