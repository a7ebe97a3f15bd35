// Stand-in for the AppsFlyer SDK: the attribution and event-tracking service; what it would send goes to its log file.
using System.Collections.Generic;

/// <summary>
/// AppsFlyer's calls. Settings are kept; launches and events are written as JSON lines to
/// <c>&lt;persistentDataPath&gt;/services/appsflyer.log</c>. Conversion data is never sent back (an organic
/// install with nothing to report), so the callback object is not called.
/// </summary>
public static class AppsFlyer
{
    private const string Service = "appsflyer";

    private static string _appsFlyerKey;
    private static string _appId;
    private static bool _collectImei = true;
    private static bool _collectAndroidId = true;

    #region Settings

    /// <summary>Sets the developer key the events are sent with.</summary>
    public static void setAppsFlyerKey(string key)
    {
        _appsFlyerKey = key;
    }

    /// <summary>Sets the id of the app the events are reported under.</summary>
    public static void setAppID(string appleAppId)
    {
        _appId = appleAppId;
    }

    /// <summary>Sets whether the device's IMEI is sent.</summary>
    public static void setCollectIMEI(bool shouldCollect)
    {
        _collectImei = shouldCollect;
    }

    /// <summary>Sets whether the device's Android id is sent.</summary>
    public static void setCollectAndroidID(bool shouldCollect)
    {
        _collectAndroidId = shouldCollect;
    }

    #endregion

    #region Tracking

    /// <summary>Reports that the app was launched.</summary>
    public static void trackAppLaunch()
    {
        Send("trackAppLaunch", null);
    }

    /// <summary>Reports an event with a value.</summary>
    public static void trackEvent(string eventName, string eventValue)
    {
        Send("trackEvent", new Dictionary<string, object> { { "event", eventName }, { "value", eventValue } });
    }

    /// <summary>Reports an event with several values.</summary>
    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        Send("trackRichEvent", new Dictionary<string, object> { { "event", eventName }, { "values", eventValues } });
    }

    /// <summary>
    /// Asks for the install's conversion data, to be sent to the named object's methods. There is none to send,
    /// so nothing is called back.
    /// </summary>
    public static void loadConversionData(string callbackObject, string callbackMethod, string callbackFailedMethod)
    {
        Send("loadConversionData", new Dictionary<string, object>
        {
            { "callbackObject", callbackObject },
            { "callbackMethod", callbackMethod },
            { "callbackFailedMethod", callbackFailedMethod }
        });
    }

    private static void Send(string call, Dictionary<string, object> payload)
    {
        var entry = payload ?? new Dictionary<string, object>();
        entry["appId"] = _appId;
        entry["devKey"] = _appsFlyerKey;
        entry["collectIMEI"] = _collectImei;
        entry["collectAndroidID"] = _collectAndroidId;
        ServiceLog.Write(Service, call, entry);
    }

    #endregion
}
