/*
 * Runs once on Start. Outside the editor it only removes itself. In the editor it first sets
 * JBFBDebug.Enabled to false, which logs a warning and makes JBFBDebug's getters return false or
 * null, and then removes itself.
 */
#region Using Statements
using UnityEngine;
using MideRel.FacebookConnector.Utils;
#endregion

public class JellyFacebookEditorDebugger : MonoBehaviour {
	#region Properties
	[SerializeField]
	private int _inviteableFriendsAmount = 50;

	[SerializeField]
	private string _fakeFacebookEmail = "Herpa@Derp.dip";

	[SerializeField]
	private string _fakeFacebookFirstName = "Herpa";

	[SerializeField]
	private string _fakeFacebookLastName = "Derp";

	[SerializeField]
	private string _fakeFacebookScopedId = "1234567890";

	[SerializeField]
	private string[] _fakeFriendsScopedIds = new string[] { "100000000000001", "100000000000002", "100000000000003", "100000000000004" };
	#endregion

	private void Start() {
		if ( !Application.isEditor ) {
			Destroy( this );
			return;
		}

		JBFBDebug.Enabled = false;

		Destroy( this );
	}
}
