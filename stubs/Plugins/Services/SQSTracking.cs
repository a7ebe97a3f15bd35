// Stand-in for the SQS queue the game's analytics send to; what it would send goes to its log file.
using System.Collections.Generic;

/// <summary>
/// The SQS tracking queue: events, each written as one JSON line (with the queue's address) to
/// <c>&lt;persistentDataPath&gt;/services/sqs.log</c>.
/// </summary>
public static class SQSTracking
{
    private const string Service = "sqs";

    private static string _queueUrl;

    #region Methods

    /// <summary>Sets the queue the events are sent to.</summary>
    public static void Init(string queueUrl)
    {
        _queueUrl = queueUrl;
    }

    /// <summary>Sends an event with its properties and the super properties every event carries.</summary>
    public static void SendEvent(string eventName, Dictionary<string, object> properties, Dictionary<string, object> superProperties)
    {
        ServiceLog.Write(Service, "event", new Dictionary<string, object>
        {
            { "queue", _queueUrl },
            { "event", eventName },
            { "properties", properties },
            { "superProperties", superProperties }
        });
    }

    #endregion
}
