using System;
using System.Collections.Generic;

/// <summary>
/// Base of the analytics back-ends (Mixpanel, CloudFront, SQS, Kinesis). AnalyticsManager subscribes
/// every registered sender to its four delegates, so each sender gets every event, timed-event end,
/// player-data change and transaction, and forwards what its back-end takes.
/// </summary>
public abstract class AbstarctAnalyticsSender
{
    /// <summary>
    /// An event; a timed one is ended later with OnStopTimedEvent.
    /// </summary>
    public abstract void OnEvent(string eventId, bool isTimed, Dictionary<string, object> parameters);

    /// <summary>
    /// The end of a timed event.
    /// </summary>
    public abstract void OnStopTimedEvent(string eventId, Dictionary<string, object> parameters);

    /// <summary>
    /// A change of the player's profile properties (set, add, append...).
    /// </summary>
    public abstract void OnPlayerDataChange(AnalyticsManager.PlayerDataAction action, Dictionary<string, object> parameters);

    /// <summary>
    /// A purchase, with its time and price.
    /// </summary>
    public abstract void OnPlayerTransaction(DateTime time, float price);
}
