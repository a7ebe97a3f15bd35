#region Using Statements
using UnityEngine;
#endregion

namespace MideRel.SaveManger {
	/// <summary>
	/// <para> This class provides utilities to save settings/preferences as flat key-value pairs. </para>
	/// <para> The underlying system is platform-dependent, but on PC is a registry key (named based on company and product). </para>
	/// </summary>
	public static class JellySaveManager {
		/// <summary>
		/// For specific key, removes unused value from PlayerPrefs.
		/// Commits saves, if specified.
        /// Should be used straight after data manipulation (delete, add etc.).
		/// </summary>
		/// <param name="key">- Save data key.</param>
		/// <param name="commitSaves">If set to <c>true</c> commit (write) saves to PlayerPrefs.</param>
		public static void DeleteKey( string key, bool commitSaves = false ) {
			// Empty or null keys are silently ignored across this class; loads return the default
			// for them.
			if ( string.IsNullOrEmpty( key ) ) {
				return;
			}

			PlayerPrefs.DeleteKey( key );

			if ( commitSaves ) {
				CommitSaves();
			}
		}

		/// <summary>
		/// For given key stores string to save into PlayerPrefs.
		/// Commits saves, if specified.
		/// Should be used straight after data manipulation (delete, add etc.).
		/// </summary>
		/// <param name="key">- Save data key.</param>
		/// <param name="toSave">Additional data.</param>
		/// <param name="commitSaves">If set to <c>true</c> commit (write) saves to PlayerPrefs.</param>
		public static void SaveString( string key, string toSave, bool commitSaves = false ) {
			// An empty or null string is not saved, so an existing value under the key stays as it
			// was.
			if ( string.IsNullOrEmpty( toSave ) || string.IsNullOrEmpty( key ) ) {
				return;
			}

			PlayerPrefs.SetString( key, toSave );

			if ( commitSaves ) {
				CommitSaves();
			}
		}

		/// <summary>
		/// For given key stores bool to save into PlayerPrefs.
		/// Commits saves, if specified.
		/// Should be used straight after data manipulation (delete, add etc.).
		/// </summary>
		/// <param name="key">- Save data key.</param>
		/// <param name="toSave">Additional data.</param>
		/// <param name="commitSaves">If set to <c>true</c> commit (write) saves to PlayerPrefs.</param>
		public static void SaveBool( string key, bool toSave, bool commitSaves = false ) {
			if ( string.IsNullOrEmpty( key ) ) {
				return;
			}

			// Stored as int 1 or 0, so read it back with the int Load and compare with 1.
			SaveInt( key, toSave ? 1 : 0 );

			if ( commitSaves ) {
				CommitSaves();
			}
		}

		/// <summary>
		/// For given key stores int to save into PlayerPrefs.
		/// Commits saves, if specified.
		/// Should be used straight after data manipulation (delete, add etc.).
		/// </summary>
		/// <param name="key">- Save data key.</param>
		/// <param name="toSave">Additional data.</param>
		/// <param name="commitSaves">If set to <c>true</c> commit (write) saves to PlayerPrefs.</param>
		public static void SaveInt( string key, int toSave, bool commitSaves = false ) {
			if ( string.IsNullOrEmpty( key ) ) {
				return;
			}

			PlayerPrefs.SetInt( key, toSave );

			if ( commitSaves ) {
				CommitSaves();
			}
		}

		/// <summary>
		/// For given key stores float to save into PlayerPrefs.
		/// Commits saves, if specified.
		/// Should be used straight after data manipulation (delete, add etc.).
		/// </summary>
		/// <param name="key">- Save data key.</param>
		/// <param name="toSave">Additional data.</param>
		/// <param name="commitSaves">If set to <c>true</c> commit (write) saves to PlayerPrefs.</param>
		public static void SaveFloat( string key, float toSave, bool commitSaves = false ) {
			if ( string.IsNullOrEmpty( key ) ) {
				return;
			}

			PlayerPrefs.SetFloat( key, toSave );

			if ( commitSaves ) {
				CommitSaves();
			}
		}

		/// <summary>
		/// For given key stores object to save into PlayerPrefs.
		/// Commits saves, if specified.
		/// Should be used straight after data manipulation (delete, add etc.).
		/// </summary>
		/// <param name="key">- Save data key.</param>
		/// <param name="toSave">Additional data.</param>
		/// <param name="commitSaves">If set to <c>true</c> commit (write) saves to PlayerPrefs.</param>
		public static void SaveObject( string key, object toSave, bool commitSaves = false ) {
			if ( toSave == null || string.IsNullOrEmpty( key ) ) {
				return;
			}

			// JSON goes through JsonUtil; reading it back needs Load<T> with a matching type.
			string serialized = JsonUtil.Serialize( toSave );
			if ( string.IsNullOrEmpty( serialized ) ) {
				Logs.JalsaVio.Log( "SaveManager.Save(object): Failed to serialize object {0}.", Logs.JalsaVio.LogLevelType.Error, toSave );
				return;
			}

			// Commit is handled below, not passed on, so it happens once.
			SaveString( key, serialized );

			if ( commitSaves ) {
				CommitSaves();
			}
		}

		/// <summary>
		/// Commits all current saves to platform.
        /// Should be used after group of save methods that require data commit straight after manipulation.
		/// </summary>
		public static void CommitSaves() {
			// Writes pending PlayerPrefs changes to storage; without it they can be lost if the
			// app stops abnormally.
			PlayerPrefs.Save();
		}

		/// <summary>
		/// Gets the string save under passed in key.
		/// </summary>
		/// <returns>The string.</returns>
		/// <param name="key">Key name for save query.</param>
		/// <param name="defaultValue">Default value, if no records are found under given key.</param>
		public static string Load( string key, string defaultValue ) {
			if ( string.IsNullOrEmpty( key ) ) {
				return defaultValue;
			}

            return PlayerPrefs.GetString( key, defaultValue );
		}

		/// <summary>
		/// Gets the int save under passed in key.
		/// </summary>
		/// <returns>The int save.</returns>
		/// <param name="key">Key name for save query.</param>
		/// <param name="defaultValue">Default value, if no record is found under given key.</param>
		public static int Load( string key, int defaultValue ) {
			if ( string.IsNullOrEmpty( key ) ) {
				return defaultValue;
			}

            return PlayerPrefs.GetInt( key, defaultValue );
		}

		/// <summary>
		/// Gets the float save under passed in key.
		/// </summary>
		/// <returns>The float.</returns>
		/// <param name="key">Key name for save query.</param>
		/// <param name="defaultValue">Default value, if no float is found under given key.</param>
		public static float Load( string key, float defaultValue ) {
			if ( string.IsNullOrEmpty( key ) ) {
				return defaultValue;
			}

			return PlayerPrefs.GetFloat( key, defaultValue );
		}

		/// <summary>
		/// Gets the object record in formated string save under passed in key.
		/// </summary>
		/// <param name="key">Key name for save query.</param>
		/// <param name="defaultValue">Default value, if no record is found under given key.</param>
		/// <typeparam name="T">Type of expected object record.</typeparam>
		public static T Load<T>( string key, T defaultValue ) where T : class {
			if ( string.IsNullOrEmpty( key ) ) {
				return defaultValue;
			}

			// A missing key and an empty stored string both give the default.
			string serialized = PlayerPrefs.GetString( key, (string)null );
            if ( string.IsNullOrEmpty( serialized ) ) {
                return defaultValue;
            }

			// Deserialization failures are not caught here.
			return JsonUtil.Deserialize<T>( serialized );
		}
	}
}
