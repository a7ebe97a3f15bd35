// Stand-in for the AppsFlyer SDK: the attribution and event-tracking service; what it would send goes to its log file.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// AppsFlyer's calls. Settings are kept; launches and events are written as JSON lines to
/// <c>&lt;persistentDataPath&gt;/services/appsflyer.log</c>. The install's conversion data is that of an organic
/// install, unless the install came through an ad: then it is the JSON object kept in
/// <c>&lt;persistentDataPath&gt;/appsflyer/conversion.json</c> (written by whoever stands for the ad's click).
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
    /// Asks for the install's conversion data, sent as JSON to the named object's method.
    /// </summary>
    public static void loadConversionData(string callbackObject, string callbackMethod, string callbackFailedMethod)
    {
        Send("loadConversionData", new Dictionary<string, object>
        {
            { "callbackObject", callbackObject },
            { "callbackMethod", callbackMethod },
            { "callbackFailedMethod", callbackFailedMethod }
        });
        string path = Path.Combine(Path.Combine(Application.persistentDataPath, "appsflyer"), "conversion.json");
        string conversionData = File.Exists(path) ? File.ReadAllText(path) : "{\"af_status\":\"Organic\"}";
        GameObject receiver = GameObject.Find(callbackObject);
        if (receiver != null)
        {
            receiver.SendMessage(callbackMethod, conversionData);
        }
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
