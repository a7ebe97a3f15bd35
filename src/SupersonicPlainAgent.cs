// Stand-in for the Supersonic ad SDK's native agent: it initialises and never has an ad or a video to show.
using UnityEngine;

/// <summary>
/// The Supersonic agent of a device with no ad network: every call is accepted and logged, and no
/// rewarded video, interstitial or offerwall is ever available, so no video result is ever reported.
/// </summary>
public class SupersonicPlainAgent : SupersonicIAgent
{
    #region Variables

    private bool _isPaused;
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
        Debug.Log("Supersonic: rewarded video initialised, no video available");
    }

    public void showRewardedVideo()
    {
        showRewardedVideo(null);
    }

    public bool isRewardedVideoAvailable()
    {
        return false;
    }

    public void showRewardedVideo(string placementName)
    {
        Debug.Log("Supersonic: no rewarded video to show");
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
