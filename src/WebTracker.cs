/*
 * Funnels every event kind into one private SendTrackingEvent call that carries a name, a value
 * and a currency. App open is reported as the Launch event, and there is no setup or tracking data
 * request.
 */
using MideRel;
using MideRel.Logs;
using PirateKings.Managers.Analytics;

public class WebTracker : UserTrackerBase
{
    protected override void SendEvent(UserTrackingEventType eventType, string value = "", string currency = "")
    {
        SendTrackingEvent(eventType.ToString(), value, currency);
    }

	protected override void SendAppOpenEvent()
	{
		SendTrackingEvent(UserTrackingEventType.Launch.ToString(), string.Empty, string.Empty);
	}

	protected override void SendEvent(string eventName)
	{
		SendTrackingEvent(eventName, string.Empty, string.Empty);
	}

    protected override void GetTrackingData()
    {
	}

	private static void SendTrackingEvent(string eventname, string valuestr, string currency = "")
	{
	}
}
