// Stand-in for the Mixpanel SDK: the analytics service; events, profile updates and transactions go to its log file.
using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Mixpanel's calls. Each event, profile update ("engage") and transaction is written as one JSON line to
/// <c>&lt;persistentDataPath&gt;/services/mixpanel.log</c>, with the project token.
/// </summary>
public static class Mixpanel
{
    private const string Service = "mixpanel";

    /// <summary>How a profile update changes the properties.</summary>
    public enum EngageOptions
    {
        set,
        set_once,
        add,
        append,
        union
    }

    #region Properties

    /// <summary>The project token the data is sent under.</summary>
    public static string Token { get; set; }

    #endregion

    #region Methods

    /// <summary>Sends an event with its properties and the super properties every event carries.</summary>
    public static void SendEvent(string eventName, Dictionary<string, object> properties, Dictionary<string, object> superProperties)
    {
        var merged = new Dictionary<string, object>();
        if (superProperties != null)
        {
            foreach (KeyValuePair<string, object> pair in superProperties)
            {
                merged[pair.Key] = pair.Value;
            }
        }
        if (properties != null)
        {
            foreach (KeyValuePair<string, object> pair in properties)
            {
                merged[pair.Key] = pair.Value;
            }
        }
        merged["token"] = Token;

        ServiceLog.Write(Service, "track", new Dictionary<string, object> { { "event", eventName }, { "properties", merged } });
    }

    /// <summary>Updates the player's profile properties in the given way.</summary>
    public static void SendEngage(EngageOptions option, Dictionary<string, object> properties)
    {
        ServiceLog.Write(Service, "engage", new Dictionary<string, object>
        {
            { "$token", Token },
            { "$" + option, properties }
        });
    }

    /// <summary>Records a transaction of the player's (an amount at a time).</summary>
    public static void SendTransaction(DateTime time, float amount)
    {
        ServiceLog.Write(Service, "engage", new Dictionary<string, object>
        {
            { "$token", Token },
            {
                "$append", new Dictionary<string, object>
                {
                    { "$transactions", new Dictionary<string, object> { { "$time", ParseDateTimeToString(time) }, { "$amount", amount } } }
                }
            }
        });
    }

    /// <summary>A time as Mixpanel writes it, e.g. "2015-06-26T13:45:00".</summary>
    public static string ParseDateTimeToString(DateTime time)
    {
        return time.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
    }

    #endregion
}
