/*
 * Pushes generic events, with the shared super properties, to the SQS queue set up in the
 * constructor; the other sender callbacks are empty, so transactions and player-data changes go
 * nowhere here.
 */
using System;
using System.Collections.Generic;

public class SQSAnalyticsSender : AbstarctAnalyticsSender
{
	public SQSAnalyticsSender (string sqsUrl)
	{
		SQSTracking.Init(sqsUrl);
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
		SQSTracking.SendEvent(eventId, parameters, AnalyticsManager.SuperProperties);
	}
	#endregion
}
