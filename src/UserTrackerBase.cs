/*
 * Fixes what each user milestone reports and leaves delivery to subclasses through protected
 * virtual hooks that do nothing by default. Initialize calls InitTracker before GetTrackingData,
 * so a subclass can configure itself before it requests data. Most Report methods send the event
 * both to the subclass and to the Facebook proxy, named after the enum member or a name built from
 * it.
 */
using System;
using System.Collections.Generic;
using MideRel.Logs;
using MideRel.Utils;

public class UserTrackerBase
{
	public enum UserTrackingEventType
	{
		Launch,
		FinishIsland,
		FBConnect,
		Sale,
		TutorialEnded,
		StartGame,
		PirateBought,
		InviteSent
	}

	protected virtual void InitTracker()
	{

	}

	protected virtual void SendEvent(UserTrackingEventType eventType, string value = "", string currency = "")
	{

	}

	protected virtual void SendAppOpenEvent()
	{
	}

	protected virtual void SendEvent(string eventName)
	{
	}

	protected virtual void GetTrackingData()
	{
	}

    public void Initialize()
	{
		InitTracker();
		GetTrackingData();
	}

	public void ReportAppOpened()
    {
		SendAppOpenEvent();
    }

	public void ReportFBConnect()
	{
		SendEvent(UserTrackingEventType.FBConnect);

		JBSingleton<FacebookProxy>.Instance.ReportFacebookEvent(UserTrackingEventType.FBConnect.ToString());
	}

	/// <summary>
	/// price is parsed with Convert.ToSingle in the current culture, so "4.99" becomes 4.99f. Text
	/// it cannot parse throws FormatException after the subclass event has already gone out.
	/// </summary>
	public void ReportInAppPurchase(string price, string currencyCode)
	{
		SendEvent(UserTrackingEventType.Sale, price, currencyCode);

		JBSingleton<FacebookProxy>.Instance.ReportFacebookEvent(UserTrackingEventType.Sale.ToString(), Convert.ToSingle(price));

		JBSingleton<FacebookProxy>.Instance.ReportFacebookPurchase(Convert.ToSingle(price), currencyCode);
	}

	public void ReportIslandFinish(int islandLevel)
	{
		// Builds names such as "FinishIsland_3" for level 3; the proxy also receives the level as
		// the value of the standard level-achieved event.
		string eventName = string.Format("{0}_{1}", UserTrackingEventType.FinishIsland, islandLevel);
		JBSingleton<FacebookProxy>.Instance.ReportFacebookEvent(eventName);
		JBSingleton<FacebookProxy>.Instance.ReportFacebookEvent("fb_mobile_level_achieved", islandLevel);
		SendEvent(eventName);
	}

	public void ReportSessionStart()
	{
		JBSingleton<FacebookProxy>.Instance.ReportFacebookEvent(UserTrackingEventType.StartGame.ToString());
		JBSingleton<FacebookProxy>.Instance.ReportFacebookEvent("fb_mobile_activate_app");
		SendEvent(UserTrackingEventType.StartGame.ToString());
	}

	public void ReportPirateBought()
	{
		JBSingleton<FacebookProxy>.Instance.ReportFacebookEvent(UserTrackingEventType.PirateBought.ToString());
		SendEvent(UserTrackingEventType.PirateBought.ToString());
	}

	public void ReportTutorialEnd()
	{
		SendEvent(UserTrackingEventType.TutorialEnded.ToString());
		JBSingleton<FacebookProxy>.Instance.ReportFacebookEvent(UserTrackingEventType.TutorialEnded.ToString());
		JBSingleton<FacebookProxy>.Instance.ReportFacebookEvent("fb_mobile_tutorial_completion");
	}

	public void ReportInvitesSent(int numberOfInvites)
	{
		JalsaVio.Log(string.Format("[User Tracker] sending invite sent event with: {0} invites", numberOfInvites), JalsaVio.LogLevelType.Trace);
		// The invite count travels as text in a rich event, so 5 becomes {"NumberOfInvites": "5"},
		// and as a float value to the proxy.
		Dictionary<string, string> values = new Dictionary<string, string>()
		{
			{"NumberOfInvites", numberOfInvites.ToString()},
		};
		JBSingleton<FacebookProxy>.Instance.ReportFacebookEvent(UserTrackingEventType.InviteSent.ToString(), (float)numberOfInvites);
		SendRichEvent(UserTrackingEventType.InviteSent.ToString(), values);
	}

	protected virtual void SendRichEvent(string EventNames, Dictionary<string, string> values)
	{
	}
}
