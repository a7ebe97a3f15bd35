/*
 * Bridges the analytics sender interface to Mixpanel. Transactions and events go straight through,
 * and events carry the shared super properties. Player-data actions are mapped onto Mixpanel
 * engage options, and timed-event stops are ignored.
 */
using System;
using System.Collections.Generic;
public class MixPanelSender : AbstarctAnalyticsSender
{
    #region Overrides

    public override void OnPlayerTransaction(DateTime time, float price)
    {
        Mixpanel.SendTransaction(time, price);
    }

    public override void OnPlayerDataChange(AnalyticsManager.PlayerDataAction action, Dictionary<string, object> parameters)
    {
        // Set is the fallback for any action without its own case below.
        Mixpanel.EngageOptions opt = Mixpanel.EngageOptions.set;

        switch (action)
        {
            case AnalyticsManager.PlayerDataAction.Set_Once:
                opt = Mixpanel.EngageOptions.set_once;
                break;
            case AnalyticsManager.PlayerDataAction.Add:
                opt = Mixpanel.EngageOptions.add;
                break;
            case AnalyticsManager.PlayerDataAction.Append:
                opt = Mixpanel.EngageOptions.append;
                break;
            case AnalyticsManager.PlayerDataAction.Union:
                opt = Mixpanel.EngageOptions.union;
                break;
        }

        Mixpanel.SendEngage(opt, parameters);
    }

    public override void OnStopTimedEvent(string eventId, Dictionary<string, object> parameters)
    {

    }

    public override void OnEvent(string eventId, bool isTimed, Dictionary<string, object> parameters)
    {
        // isTimed is not passed on, so timed and untimed events are sent the same way.
        Mixpanel.SendEvent(eventId, parameters, AnalyticsManager.SuperProperties);
    }

    #endregion
}
