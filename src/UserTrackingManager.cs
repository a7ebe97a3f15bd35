/*
 * Owns one user tracker for the app, chosen by platform, and exposes the reporting calls the rest
 * of the game uses. Every Report method returns silently until Initialize has created the tracker,
 * so events fired earlier are lost rather than queued.
 */
using MideRel.Utils;
using PirateKings.Managers.Helpers;
using UnityEngine;

public class UserTrackingManager : JellySingleton<UserTrackingManager, UserTrackingManager>
{
    private const string USD_CURRENCY_CODE = "USD";

    private UserTrackerBase _userTracker;
    private bool _isInitialized;

    public float AppsFlyerTimeoutSeconds = 15f;

    public override void Init()
    {
        KeepOneCopyAcrossLevels();
    }

    public void Initialize()
    {
        // Repeat calls are ignored, so only one tracker is ever created (AppsFlyer's, or the web's in a browser).
        if (_isInitialized) return;
        _isInitialized = true;
        // The cast lets the conditional expression unify the two subclass types as
        // UserTrackerBase.
        _userTracker = RuntimePlatformHelper.IsWeb ? (UserTrackerBase)new WebTracker() : new AppsFlyerTracker();

        // Runs the chosen tracker's setup and its tracking data request straight after creation.
        _userTracker.Initialize();
    }

    public void ReportIslandFinish(int finishedIslandLevel)
	{
		// Each Report method below repeats this guard for calls made before Initialize.
		if (_userTracker == null)
			return;

        _userTracker.ReportIslandFinish(finishedIslandLevel);
	}

	public void ReportFBConnect()
	{
		if (_userTracker == null)
			return;

		_userTracker.ReportFBConnect();
	}

	public void ReportSessionStart()
	{
		if (_userTracker == null)
			return;

		_userTracker.ReportSessionStart();
	}

	public void ReportPirateBought()
	{
		if (_userTracker == null)
			return;

		_userTracker.ReportPirateBought();
	}

	public void ReportInAppPurchase(string price, string currencyCode)
	{
		if (_userTracker == null)
			return;

		_userTracker.ReportInAppPurchase(price, USD_CURRENCY_CODE);
	}

	public void ReportTutorialEnd()
	{
		if (_userTracker == null)
			return;

		_userTracker.ReportTutorialEnd();
	}

	public void ReportInviteSent(int numberOfInvites)
	{
		if (_userTracker == null)
			return;

		_userTracker.ReportInvitesSent(numberOfInvites);
	}

	public void ReportAppOpen()
    {
		if (_userTracker == null)
			return;

		_userTracker.ReportAppOpened();
	}
}
