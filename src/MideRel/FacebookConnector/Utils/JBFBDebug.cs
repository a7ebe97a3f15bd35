/*
 * Static store of fake Facebook connection state, user data and friend lists for editor testing,
 * all gated by Enabled. While Enabled is false, every setter and the populate and add methods do
 * nothing, and getters return false or null, but values stored earlier are kept.
 * PopulateInviteableFriends and AddPlayingFriend each fill their own list plus one shared
 * dictionary keyed by ScopedId. Friends exposes that dictionary directly, while the two list
 * getters hand out read-only views. ResetFriendLists replaces all three collections whatever
 * Enabled is.
 */
#region Using Statements
using System.Collections.Generic;
using MideRel.FacebookConnector.DataObjects;
using MideRel.FacebookConnector.Responses;
using MideRel.Logs;
#endregion

namespace MideRel.FacebookConnector.Utils {
	// useful for testing in editor
	public static class JBFBDebug {
		#region Properties
		private static bool _enabled;

		public static bool Enabled {
			get {
				return _enabled;
			}

			set {
				_enabled = value;
				JalsaVio.Log( "*** FBDebug - Enabled: {0} ***", JalsaVio.LogLevelType.Warn, _enabled );
			}
		}

		private static bool _isConnected;

		public static bool IsConnected {
			get {
				// Reads as false while disabled, even if true was stored before Enabled was turned
				// off.
				return Enabled && _isConnected;
			}

			set {
				if ( !Enabled )
					return;

				_isConnected = value;
				JalsaVio.Log( "*** FBDebug - Connected: {0} ***", JalsaVio.LogLevelType.Log, _isConnected );
			}
		}

		private static FBPlayingUserData _connectedUserData;

		public static FBPlayingUserData ConnectedUserData {
			get {
				if ( !Enabled )
					return null;

				return _connectedUserData;
			}

			set {
				if ( !Enabled )
					return;

				_connectedUserData = value;
			}
		}

		private static List<SimpleFacebookUser> _playingFriends;
		public static System.Collections.ObjectModel.ReadOnlyCollection<SimpleFacebookUser> PlayingFriends {
			get {
				if ( !Enabled || _playingFriends == null )
					return null;

				// The view wraps the live list, so friends added later also show through a view
				// returned earlier.
				return new System.Collections.ObjectModel.ReadOnlyCollection<SimpleFacebookUser>( _playingFriends );
			}
		}

		private static List<SimpleFacebookUser> _inviteableFriends;
		public static System.Collections.ObjectModel.ReadOnlyCollection<SimpleFacebookUser> InvitableFriends {
			get {
				if ( !Enabled || _inviteableFriends == null )
					return null;

				return new System.Collections.ObjectModel.ReadOnlyCollection<SimpleFacebookUser>( _inviteableFriends );
			}
		}

		private static Dictionary<string, SimpleFacebookUser> _friendsDictionary;
		/// <summary>
		/// Returned unwrapped, so callers can change the shared dictionary itself.
		/// </summary>
		public static Dictionary<string, SimpleFacebookUser> Friends {
			get {
				if ( !Enabled || _friendsDictionary == null )
					return null;

				return _friendsDictionary;
			}
		}

		#endregion

		#region Public methods

		public static void PopulateInviteableFriends( int amount ) {
			if ( !Enabled )
				return;

			// Replacing the dictionary drops any playing friends added before, although
			// _playingFriends still holds them.
			_friendsDictionary = new Dictionary<string, SimpleFacebookUser>();
			_inviteableFriends = new List<SimpleFacebookUser>( amount );

			// Counts down, so an amount of 3 adds ScopedIds "3", "2" and "1" in that order. Zero
			// adds none, and a negative amount throws at the list capacity above.
			for ( int i = amount; i > 0; i-- ) {
				SimpleFacebookUser tempFriend = new SimpleFacebookUser( i.ToString(), string.Format( "Inviteable #{0}", i ), null );
				_inviteableFriends.Add( tempFriend );
				_friendsDictionary.Add( tempFriend.ScopedId, tempFriend );
			}

			JalsaVio.Log( "*** FBDebug: Pouplated {0} fake invitable users", JalsaVio.LogLevelType.Trace, amount );
		}

		public static void AddPlayingFriend( SimpleFacebookUser toAdd ) {
			if ( !Enabled || toAdd == null )
				return;

			if ( _playingFriends == null )
				_playingFriends = new List<SimpleFacebookUser>();
			_playingFriends.Add( toAdd );

			if ( _friendsDictionary == null )
				_friendsDictionary = new Dictionary<string, SimpleFacebookUser>();
			// Dictionary.Add throws on a ScopedId already present, for example a playing friend
			// with ScopedId "1" after invitables were populated. It also throws on a null
			// ScopedId. The friend is added to the list before this line runs.
			_friendsDictionary.Add( toAdd.ScopedId, toAdd );
		}

		/// <summary>
		/// Leaves empty collections rather than null, so when enabled the getters return empty
		/// views instead of null.
		/// </summary>
		public static void ResetFriendLists() {
			_playingFriends = new List<SimpleFacebookUser>();
			_inviteableFriends = new List<SimpleFacebookUser>();
			_friendsDictionary = new Dictionary<string, SimpleFacebookUser>();
		}

		#endregion
	}
}
