/*
 * Sends only generic events to a Kinesis stream, with the shared super properties attached;
 * transactions, player-data changes and timed-event stops are accepted but dropped.
 */
using System;
using System.Collections.Generic;

public class KinesisAnalyticSender : AbstarctAnalyticsSender
{
	public KinesisAnalyticSender (string streamName, string accessKey, string secretKey)
	{
		// Each new instance sets up KinesisTracking with the stream and credentials before any
		// event is sent.
		KinesisTracking.Init(streamName, accessKey, secretKey);
	}

	#region AbstarctAnalyticsSender implementation

	public override void OnPlayerTransaction (DateTime time, float price)
	{

	}

	public override void OnPlayerDataChange (AnalyticsManager.PlayerDataAction action, Dictionary<string, object> parameters)
	{

	}

	public override void OnStopTimedEvent (string eventId, Dictionary<string, object> parameters)
	{

	}

	public override void OnEvent (string eventId, bool isTimed, Dictionary<string, object> parameters)
	{
		KinesisTracking.SendEvent(eventId, parameters, AnalyticsManager.SuperProperties);
	}
	#endregion
}
