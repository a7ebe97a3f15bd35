using System;

/// <summary>
/// The game's bridge to the Supersonic rewarded-video agent: holds the agent, forwards the app's
/// pause and resume to it, and passes the agent's video results (rewarded, closed) on to whoever
/// listens (IncentiveManager).
/// </summary>
public static class SupersonicJellyProxy
{
    #region Variables

    private static SupersonicIAgent _agent;
    #endregion

    #region Events

    /// <summary>
    /// The player watched a rewarded video to its end.
    /// </summary>
    public static event Action RewardedVideoRewarded;

    /// <summary>
    /// The video screen closed (watched or not).
    /// </summary>
    public static event Action RewardedVideoClosed;
    #endregion

    #region Public Properties

    /// <summary>
    /// The ad agent. The plain agent's rewarded video plays in no time.
    /// </summary>
    public static SupersonicIAgent Agent
    {
        get
        {
            if (_agent == null)
            {
                _agent = new SupersonicPlainAgent();
            }
            return _agent;
        }
    }
    #endregion

    #region Public Functions

    /// <summary>
    /// Tells the agent that the app went to the background (true) or came back (false).
    /// </summary>
    public static void ReportAppPause(bool didPause)
    {
        if (didPause)
        {
            Agent.onPause();
        }
        else
        {
            Agent.onResume();
        }
    }

    /// <summary>
    /// Called by the agent when a rewarded video was watched to its end.
    /// </summary>
    public static void ReportVideoRewarded()
    {
        if (RewardedVideoRewarded != null)
        {
            RewardedVideoRewarded();
        }
    }

    /// <summary>
    /// Called by the agent when the video screen closed.
    /// </summary>
    public static void ReportVideoClosed()
    {
        if (RewardedVideoClosed != null)
        {
            RewardedVideoClosed();
        }
    }
    #endregion
}
