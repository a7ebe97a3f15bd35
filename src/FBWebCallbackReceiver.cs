#region Using Statements
using System;
using UnityEngine;
#endregion

/// <summary>
/// Component creates on scene stage for handling callback from web dialogs.
/// </summary>
public class FBWebCallbackReceiver : MonoBehaviour {
	/// <summary>
	/// Only the last handler set is kept; each call replaces the previous one.
	/// </summary>
	private Action<string> _onCallbackReceived;

	public void InitCallbackHandler( Action<string> callbackReceiver ) {
		_onCallbackReceived = callbackReceiver;
	}

	/// <summary>
	/// Used inside of SendMessageHere. to Unity.
	/// </summary>
	/// <param name='response'>
	/// Response.
	/// </param>
	public void OnReceivedCallback( string response ) {
		// Responses that arrive before InitCallbackHandler are dropped.
		if ( _onCallbackReceived != null ) {
			_onCallbackReceived( response );
		}
	}
}
