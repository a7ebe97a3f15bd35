// Stand-in for the CloudFront tracking service the game's analytics send to; what it would send goes to its log file.
using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// The CloudFront tracking service, with Mixpanel's shape: events, profile updates and transactions, each
/// written as one JSON line to <c>&lt;persistentDataPath&gt;/services/cloudfront.log</c>.
/// </summary>
public static class CloudFrontTracking
{
    private const string Service = "cloudfront";

    /// <summary>How a profile update changes the properties.</summary>
    public enum EngageOptions
    {
        set,
        set_once,
        add,
        append,
        union
    }

    #region Methods

    /// <summary>Sends an event with its properties and the super properties every event carries.</summary>
    public static void SendEvent(string eventName, Dictionary<string, object> properties, Dictionary<string, object> superProperties)
    {
        ServiceLog.Write(Service, "event", new Dictionary<string, object>
        {
            { "event", eventName },
            { "properties", properties },
            { "superProperties", superProperties }
        });
    }

    /// <summary>Updates the player's profile properties in the given way.</summary>
    public static void SendEngage(EngageOptions option, Dictionary<string, object> properties)
    {
        ServiceLog.Write(Service, "engage", new Dictionary<string, object>
        {
            { "option", option.ToString() },
            { "properties", properties }
        });
    }

    /// <summary>Records a transaction of the player's.</summary>
    public static void SendTransaction(DateTime time, float amount)
    {
        ServiceLog.Write(Service, "transaction", new Dictionary<string, object>
        {
            { "time", time.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture) },
            { "amount", amount }
        });
    }

    #endregion
}
