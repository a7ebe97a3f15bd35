// Stand-in for the Kinesis stream the game's analytics send to; what it would send goes to its log file.
using System.Collections.Generic;

/// <summary>
/// The Kinesis tracking stream: events, each written as one JSON line (with the stream's name; the keys are not
/// written) to <c>&lt;persistentDataPath&gt;/services/kinesis.log</c>.
/// </summary>
public static class KinesisTracking
{
    private const string Service = "kinesis";

    private static string _streamName;

    #region Methods

    /// <summary>Sets the stream and the keys the events are sent with.</summary>
    public static void Init(string streamName, string accessKey, string secretKey)
    {
        _streamName = streamName;
    }

    /// <summary>Sends an event with its properties and the super properties every event carries.</summary>
    public static void SendEvent(string eventName, Dictionary<string, object> properties, Dictionary<string, object> superProperties)
    {
        ServiceLog.Write(Service, "event", new Dictionary<string, object>
        {
            { "stream", _streamName },
            { "event", eventName },
            { "properties", properties },
            { "superProperties", superProperties }
        });
    }

    #endregion
}
