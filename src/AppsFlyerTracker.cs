/*
 * Adapts the tracker base to the AppsFlyer plugin. Setup sets the key, turns off collection of
 * device identifiers and picks the app id. Events are forwarded by name, and conversion data is
 * requested with replies routed to a separate callbacks object.
 */
using System.Collections.Generic;
using UnityEngine;

public class AppsFlyerTracker : UserTrackerBase
{
    protected override void InitTracker()
    {
        Debugger.Log("Initializing AppsFlyer plugin", Debugger.LogLevelType.Log);

        AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");

        AppsFlyer.setCollectIMEI(false);
        AppsFlyer.setCollectAndroidID(false);

        AppsFlyer.setAppID(JellySingletonHolder<ICKMClient, CKMClient>.Instance.IsProduction ? "com.telralor.cashkingmobile" : "com.telralor.ckmdev");
    }

    protected override void SendEvent(UserTrackingEventType eventType, string value = "", string currency = "")
    {
        AppsFlyer.trackEvent(eventType.ToString(), value);
    }

    protected override void SendRichEvent(string eventName, Dictionary<string, string> values)
    {
        AppsFlyer.trackRichEvent(eventName, values);
    }

    protected override void SendAppOpenEvent()
    {

    }

    protected override void SendEvent(string eventName)
    {
        AppsFlyer.trackEvent(eventName, string.Empty);
    }

    protected override void GetTrackingData()
    {
        Debugger.Log("AppsFlyer: Loading conversion data for android.", Debugger.LogLevelType.Log);
        // The conversion reply is delivered by method name to the callbacks object, so these two
        // strings must match its methods. This runs after InitTracker because the base Initialize
        // calls the two in that order.
        AppsFlyer.loadConversionData(JellySingletonHolder<AppsFlyerTrackerCallbacks, AppsFlyerTrackerCallbacks>.Instance.name,
                                    "didReceiveConversionData",
                                     "didReceiveConversionDataWithError");

        AppsFlyer.trackAppLaunch();
    }
}
