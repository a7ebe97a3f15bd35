// Stand-in for the Supersonic ad SDK's native agent: once initialised it always has a rewarded video, which plays in no time and is reported watched; it never has an interstitial or an offerwall.
using UnityEngine;

/// <summary>
/// The Supersonic agent of a device with no ad network: every call is accepted and logged. A rewarded
/// video is available once the rewarded videos are initialised; showing it reports at once, through
/// SupersonicJellyProxy, that it was watched and then closed. No interstitial or offerwall is ever
/// available.
/// </summary>
public class SupersonicPlainAgent : SupersonicIAgent
{
    #region Variables

    private bool _isPaused;
    private bool _isRewardedVideoInit;
    #endregion

    #region SupersonicIAgent

    public void start()
    {
        Debug.Log("Supersonic: agent started");
    }

    public void onResume()
    {
        _isPaused = false;
    }

    public void onPause()
    {
        _isPaused = true;
    }

    public void setAge(int age)
    {
    }

    public void setGender(string gender)
    {
    }

    public void initRewardedVideo(string appKey, string userId)
    {
        _isRewardedVideoInit = true;
        Debug.Log("Supersonic: rewarded video initialised");
    }

    public void showRewardedVideo()
    {
        showRewardedVideo(null);
    }

    public bool isRewardedVideoAvailable()
    {
        return _isRewardedVideoInit;
    }

    public void showRewardedVideo(string placementName)
    {
        if (!_isRewardedVideoInit)
        {
            Debug.Log("Supersonic: no rewarded video to show");
            return;
        }

        Debug.Log("Supersonic: rewarded video " + placementName + " watched");
        SupersonicJellyProxy.ReportVideoRewarded();
        SupersonicJellyProxy.ReportVideoClosed();
    }

    /// <summary>
    /// No placement is configured, so every name answers null.
    /// </summary>
    public SupersonicPlacement getPlacementInfo(string name)
    {
        return null;
    }

    public void initInterstitial(string appKey, string userId)
    {
    }

    public void showInterstitial()
    {
    }

    public bool isInterstitialAdAvailalbe()
    {
        return false;
    }

    public void initOfferwall(string appKey, string userId)
    {
    }

    public void showOfferwall()
    {
    }

    public bool isOfferwallAvailable()
    {
        return false;
    }

    public void getOfferwallCredits()
    {
    }
    #endregion
}
