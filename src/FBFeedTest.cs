/*
 * Draws a full-screen form of editable text fields for a feed post's target id, link, name,
 * caption, description, picture and action. The values are kept in string fields between frames.
 * The init, login and result handlers only log what they receive.
 */
using UnityEngine;

public class FBFeedTest : MonoBehaviour
{
	string toId = "100000000000001";
	string link = "https://social.example/appcenter/game";
	string linkName = "NAME";
	string linkCaption = "CAPTION";
	string linkDesc = "DESC";
	string picUrl = "https://cdn.example/images/feed_picture.png";
	string actionName = "ACTION NAME";
	string actionUrl = "https://social.example/appcenter/game?a";

	// Use this for initialization
	void Start()
	{
	
	}

	void OnInitComplete()
	{
		Debug.Log("Init complete");
	}

	void OnLoggedIn(FBResult result)
	{
		Debug.Log("logged in: "+result.Text);
	}

	void OnGUI()
	{
		GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height));
		GUILayout.BeginVertical();

		// Each field is reassigned from its text area on every OnGUI call; without this, typed
		// edits would be lost on the next repaint.
		toId = GUILayout.TextArea(toId);
		link = GUILayout.TextArea(link);
		linkName = GUILayout.TextArea(linkName);
		linkCaption = GUILayout.TextArea(linkCaption);
		linkDesc = GUILayout.TextArea(linkDesc);
		picUrl = GUILayout.TextArea(picUrl);
		actionName = GUILayout.TextArea(actionName);
		actionUrl = GUILayout.TextArea(actionUrl);
		if(GUILayout.Button("Post"))
		{
		}

		GUILayout.EndVertical();
		GUILayout.EndArea();
	}

	void Callback(FBResult result)
	{
		Debug.Log(string.Format("Callback : {0} Error: {1}", result.Text, result.Error));
	}
}
