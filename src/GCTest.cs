/*
 * Draws a column of buttons, and each one makes a single GameCenterManager call. The calls
 * initialize, check authentication, open the achievement or leaderboard screens, change progress
 * on achievement test01, reset achievements and request the user id. Only the authentication
 * result is logged.
 */
using UnityEngine;

public class GCTest : MonoBehaviour
{
	public void OnGUI()
	{
		GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height));
		GUILayout.BeginVertical();
		
		if(GUILayout.Button("Init"))
		{
			GameCenterManager.Initialize(false);
		}
		if(GUILayout.Button("Is authenticated?"))
		{
			Debug.Log(GameCenterManager.IsUserAuthenticated());
		}
		if(GUILayout.Button("Show achievements UI"))
		{
			GameCenterManager.ShowAchievementUI();
		}
		if(GUILayout.Button("Show leaderboard UI"))
		{
			GameCenterManager.ShowLeaderboardUI();
		}
		
		if(GUILayout.Button("Add 10% progress"))
		{
			GameCenterManager.AddAchievementProgress("test01", 10);
		}
		
		if(GUILayout.Button("Set 90% progress"))
		{
			GameCenterManager.ReportAchievementProgress("test01", 90);
		}
		
		if(GUILayout.Button("Reset achievements"))
		{
			GameCenterManager.ResetAchievements();
		}
		
		if(GUILayout.Button("Get username"))
		{
			GameCenterManager.GetUserID();
		}

		GUILayout.EndVertical();
		GUILayout.EndArea();
	}
}
