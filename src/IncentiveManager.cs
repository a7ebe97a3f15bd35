using System;
using UnityEngine;

/// <summary>
/// Rewarded videos: the player watches a video through the Supersonic agent and the server awards
/// free spins for it (v3.2/incentivized/video/claimbonus). Counts the requested, available and
/// completed videos for the session analytics, and caps the videos of a day. Lives from the
/// preloader on (it is initialised there after login) through the main scene.
/// </summary>
public class IncentiveManager : JellySingleton<IncentiveManager, IncentiveManager>
{
    #region Constants

    private const string VIDEOS_TODAY_KEY = "incentiveVideosToday";
    private const string VIDEOS_DAY_KEY = "incentiveVideosDay";
    private const string DAY_FORMAT = "yyyy-MM-dd";
    #endregion

    #region Unity Editor Fields

    /// <summary>
    /// The application key of the ad network.
    /// </summary>
    public string AppKey = string.Empty;

    /// <summary>
    /// The placement the videos are shown in.
    /// </summary>
    public string PlacementName = "DefaultRewardedVideo";

    /// <summary>
    /// Rewarded videos a player may watch in a day.
    /// </summary>
    public int MaxVideosPerDay = 5;
    #endregion

    #region Variables

    private bool _isPluginInit;
    private bool _wasAvailable;
    /// <summary>
    /// The day the server last refused a video bonus: no more videos that day.
    /// </summary>
    private string _serverRefusedDay;
    #endregion

    #region Public Properties

    /// <summary>
    /// True while a video plays (the app is paused for it; that pause is not a session end).
    /// </summary>
    public bool IsPlayingVideo { get; private set; }

    /// <summary>
    /// Videos the player asked for since the analytics counters were reset.
    /// </summary>
    public int VideosRequested { get; private set; }

    /// <summary>
    /// Times a video became available since the analytics counters were reset.
    /// </summary>
    public int VideosAvailable { get; private set; }

    /// <summary>
    /// Videos watched to the end since the analytics counters were reset.
    /// </summary>
    public int VideosCompleted { get; private set; }

    /// <summary>
    /// True when no more videos may be watched today.
    /// </summary>
    public bool ReachedMaxCap
    {
        get { return VideosWatchedToday >= MaxVideosPerDay || _serverRefusedDay == Today; }
    }

    /// <summary>
    /// True when the agent has a video ready and the day's cap is not reached.
    /// </summary>
    public bool IsVideosAvailable
    {
        get
        {
            bool isAvailable = _isPluginInit && !ReachedMaxCap && SupersonicJellyProxy.Agent.isRewardedVideoAvailable();
            if (isAvailable && !_wasAvailable)
            {
                VideosAvailable++;
            }
            _wasAvailable = isAvailable;
            return isAvailable;
        }
    }
    #endregion

    #region Private Properties

    private static string Today
    {
        get { return DateTime.Now.ToString(DAY_FORMAT); }
    }

    private int VideosWatchedToday
    {
        get { return PlayerPrefs.GetString(VIDEOS_DAY_KEY, string.Empty) == Today ? PlayerPrefs.GetInt(VIDEOS_TODAY_KEY, 0) : 0; }
    }
    #endregion

    #region Public Functions

    public override void Init()
    {
        // One manager lives through both scenes; a second copy in the main scene goes away.
        if (!KeepOneCopyAcrossLevels())
        {
            return;
        }

        SupersonicJellyProxy.RewardedVideoRewarded += OnVideoRewarded;
        SupersonicJellyProxy.RewardedVideoClosed += OnVideoClosed;
    }

    /// <summary>
    /// Starts the ad agent for the logged-in player (once).
    /// </summary>
    public void InitPlugin()
    {
        if (_isPluginInit)
        {
            return;
        }

        string userId = LoginResponseContainer.LoginResponse != null ? LoginResponseContainer.LoginResponse.PublicID.ToString() : string.Empty;
        SupersonicJellyProxy.Agent.start();
        SupersonicJellyProxy.Agent.initRewardedVideo(AppKey, userId);
        _isPluginInit = true;

        Debugger.Log("SSA: rewarded video initialised", Debugger.LogLevelType.Log);
    }

    /// <summary>
    /// The main scene loaded: the availability is read again.
    /// </summary>
    public void RegisterGameLoad()
    {
        IsPlayingVideo = false;
        Debugger.Log("SSA: videos available at game load: " + IsVideosAvailable, Debugger.LogLevelType.Log);
    }

    /// <summary>
    /// Shows a rewarded video when one is available.
    /// </summary>
    public void PlayVideo()
    {
        VideosRequested++;

        if (!IsVideosAvailable)
        {
            Debugger.Log("SSA: no rewarded video available", Debugger.LogLevelType.Log);
            return;
        }

        IsPlayingVideo = true;
        SupersonicJellyProxy.Agent.showRewardedVideo(PlacementName);
    }

    public void ResetVideoAnalytics()
    {
        VideosRequested = 0;
        VideosAvailable = 0;
        VideosCompleted = 0;
    }
    #endregion

    #region Private Functions

    protected override void OnDestroy()
    {
        base.OnDestroy();
        SupersonicJellyProxy.RewardedVideoRewarded -= OnVideoRewarded;
        SupersonicJellyProxy.RewardedVideoClosed -= OnVideoClosed;
    }

    /// <summary>
    /// The video was watched: it counts towards the day's cap and the server is asked for the bonus.
    /// </summary>
    private void OnVideoRewarded()
    {
        VideosCompleted++;
        PlayerPrefs.SetInt(VIDEOS_TODAY_KEY, VideosWatchedToday + 1);
        PlayerPrefs.SetString(VIDEOS_DAY_KEY, Today);
        PlayerPrefs.Save();

        CKMClient.Instance.ReceiveVideoOfferBonus(OnVideoBonusClaimed);
    }

    private void OnVideoClosed()
    {
        IsPlayingVideo = false;
    }

    private void OnVideoBonusClaimed(VideoBonusClaimResponse response)
    {
        if (response == null || response.IsConnectionFailure)
        {
            Debugger.Log("SSA: video bonus claim failed to reach the server", Debugger.LogLevelType.Error);
            return;
        }

        if (!response.IsValid)
        {
            // The server gives no more bonuses today.
            _serverRefusedDay = Today;
            Debugger.Log("SSA: video bonus refused by the server", Debugger.LogLevelType.Warn);
            return;
        }

        AnalyticsManager.LogIncentiveRewards(response.IncentivizedResults);

        // The bonus spins show on the spin bar (and the side menu).
        JellySingletonHolder<SpinBar, SpinBar>.Instance.UpdateSpinsBarVisual(response.PlayerState.Spins);
    }
    #endregion
}
