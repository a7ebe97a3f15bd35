/*
 * Forwards analytics sender calls to CloudFrontTracking. Transactions and events pass straight
 * through, with the shared super properties attached to events. Player-data changes are translated
 * into engage options. Stopping a timed event is not forwarded, and isTimed is not used.
 */
using System;
using System.Collections.Generic;
public class CloudFrontSender : AbstarctAnalyticsSender
{
    #region Overrides

    public override void OnPlayerTransaction(DateTime time, float price)
    {
        CloudFrontTracking.SendTransaction(time, price);
    }

    public override void OnPlayerDataChange(AnalyticsManager.PlayerDataAction action, Dictionary<string, object> parameters)
    {
        // Any action without its own case below falls back to this default of set.
        CloudFrontTracking.EngageOptions opt = CloudFrontTracking.EngageOptions.set;

        switch (action)
        {
            case AnalyticsManager.PlayerDataAction.Set_Once:
                opt = CloudFrontTracking.EngageOptions.set_once;
                break;
            case AnalyticsManager.PlayerDataAction.Add:
                opt = CloudFrontTracking.EngageOptions.add;
                break;
            case AnalyticsManager.PlayerDataAction.Append:
                opt = CloudFrontTracking.EngageOptions.append;
                break;
            case AnalyticsManager.PlayerDataAction.Union:
                opt = CloudFrontTracking.EngageOptions.union;
                break;
        }

        CloudFrontTracking.SendEngage(opt, parameters);
    }

    public override void OnStopTimedEvent(string eventId, Dictionary<string, object> parameters)
    {

    }

    public override void OnEvent(string eventId, bool isTimed, Dictionary<string, object> parameters)
    {
        // Super properties are read from AnalyticsManager at send time, so each event carries
        // their current values.
        CloudFrontTracking.SendEvent(eventId, parameters, AnalyticsManager.SuperProperties);
    }

    #endregion
}
