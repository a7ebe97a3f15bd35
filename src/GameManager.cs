/*
 * Sets up the game scene from the stored login response and then keeps the player's shields, spins
 * and spin countdown current. Init sends the game back to scene 0 when there is no login response.
 * Otherwise it starts the Initialize coroutine, which copies login data into fields and managers,
 * subscribes to wheel and server events, and spaces the UI updates out with short waits. Server
 * responses reset the spin deadline, and a repeating once-a-second invoke turns elapsed intervals
 * into granted spins and NextSpinTime. News callbacks and app pause or resume drive attack and
 * steal effects, analytics sessions and relogin.
 */
using System.Collections;
using Assets.Scripts.Web_Service;
using UnityEngine;
using System;
using System.Collections.Generic;
using MideRel;
using PirateKings;
using MideRel.Utils;
using MideRel.Logs;
public class GameManager : JellySingleton<GameManager, GameManager> 
{
	/// <summary>
	/// Initialize passes this to the AppsFlyer wait, so the session is logged after at most this
	/// many seconds even if processing never finishes.
	/// </summary>
	public const float APPSFLYER_LOGIN_PROCESSING_TIMEOUT_SECONDS = 5f;

    /// <summary>
    /// Raised once at the very end of Initialize, after every staggered UI update, with the same
    /// response that was used to build the scene.
    /// </summary>
    public Action<LoginResponse> LoggedIn;
    /// <summary>
    /// Raised on every catch-up pass in UpdateTimeToSpinClaim, even when Spins was already at the
    /// maximum and did not change.
    /// </summary>
    public Action<int> SpinsChanged;
    /// <summary>
    /// Set before Initialize's first yield, so OnApplicationPause starts reacting to pauses only
    /// after the login data has been copied in.
    /// </summary>
    public bool IsInit { get; private set; }
    public SimplePlayer PlayerMetadata;

    /// <summary>
    /// Time left until the next spin, rounded up to whole seconds and rewritten on every tick of
    /// UpdateTimeToSpinClaim.
    /// </summary>
    public TimeSpan NextSpinTime { get; set; }
    public string InviteSpinBonus { get; private set; }
    public string InviteSpinBonusFormatted { get; private set; }

    /// <summary>
    /// Absolute local time of the next spin grant, always truncated to a whole second.
    /// </summary>
    private DateTime _nextSpinReceiveTime;
    [HideInInspector]
    public int  Shields;
    /// <summary>
    /// Backing field for Spins; the property adds no checks, so both names read and write the same
    /// value.
    /// </summary>
    [HideInInspector]
    public int _spins;
    [HideInInspector]
    public int Cash;
	/// <summary>
	/// Recorded when the app pauses and compared with the clock on resume.
	/// </summary>
	private DateTime _pauseTime;

    public int Spins
    {
        get { return _spins; }
        set { _spins = value; }
    }

    public bool CanUseCheat;
	/// <summary>
	/// Stored by BeginStealSequence before the steal transition starts.
	/// </summary>
	public bool StealForcedAfterDisconnection;

    //**** post session constans - inited here to block new instance allocation on update
    public readonly ParticleSystem.Particle[] EmptyParticles = new ParticleSystem.Particle[0];

	//**** Pause
	public float MinPauseMinutesReconnect = 5;
	//**** Pause

	public float CashKingRefreshTimeSeconds = 600;

	public override void Init()
	{
        // Without a login response, scene 0 is loaded and Init returns, so prefs, Initialize and
        // the news subscription are all skipped.
        if (LoginResponseContainer.LoginResponse == null)
        {
            Application.LoadLevel(0);
            return;
        }

		SaveManager.LoadPlayerPrefs();

        // StartCoroutine runs Initialize immediately up to its first yield, so the fields, IsInit
        // and the manager setup are done before the rest of Init executes.
        StartCoroutine(Initialize(LoginResponseContainer.LoginResponse));
        
        if (Application.isEditor || CKMClient.Instance.IsDevelopment)
        {
            CanUseCheat = true;
        }

        FBExtention.SetFastSwitch(false);

        // Subscribed in Init, before Initialize reaches its ProcessNews call.
        NewsManager.Instance.OnProcessNews += OnProcessNewsCallback;
	} // End of JellySingleton.Init()

    /// <summary>
    /// Steps run in a fixed order: fields first, then managers, an analytics wait, tutorial setup,
    /// server event subscriptions, island and spin state, and finally staggered UI refreshes ending
    /// with LoggedIn.
    /// </summary>
    IEnumerator Initialize(LoginResponse loginResponse)
    {
        //**** set global vars
        FacebookProxy.Instance.FriendsScores = loginResponse.FriendScores;
        PlayerMetadata = loginResponse.PlayerMetaData;
        Shields = loginResponse.PlayerState.Shields;
        Spins = loginResponse.PlayerState.Spins;
        InviteSpinBonus = loginResponse.Variables.invite_spins_amount_bonus.ToString("N0");
        InviteSpinBonusFormatted = string.Format("+{0}", InviteSpinBonus);

        CompletedIslandsDataManager.Init(loginResponse.CompletedIslandEconomies, loginResponse.CompletedIslandsROIDays,
                                         loginResponse.CompletedIslandsData, loginResponse.CurrentBucketCashAmount);

        IsInit = true;

		FindObjectOfType<GameMidLoad>().Show();
        ShopManager.Instance.Initialize();

        AtlasManager.Instance.Initialize();

        GUIManager.Instance.LoadProfileSettings();

        SlotMachine.Instance.OnLoggedIn(loginResponse);
        Wheel.Instance.WheelButton.OnReceivedSpinResult += OnReceivedSpinResult;
        Wheel.Instance.OnFinishSpin += OnFinishSpin;

        AnalyticsManager.Init(loginResponse);

        // Waits for AppsFlyer login processing, bounded by the timeout constant, before the
        // session is logged.
        yield return AppsFlyerTrackerCallbacks.Instance.WaitUntilLoginResponseIsProcessed(APPSFLYER_LOGIN_PROCESSING_TIMEOUT_SECONDS);

        AnalyticsManager.LogSession();

        yield return new WaitForEndOfFrame();

        // after everything loaded start new clean tutorial animation states
        TutorialManager.Instance.Initialize();

        yield return new WaitForEndOfFrame();

        // Server events are hooked only after the tutorial frames, so responses that arrive
        // earlier do not update the spin countdown.
        CKMClient.Instance.OnCompleteConnectionFailure += OnCompleteConnectionFailure;
        CKMClient.Instance.OnServerResponse += OnServerResponse;
        CKMClient.Instance.OnOutOfSync +=OutOfSync;

        //**** Island
        Wheel.Instance.AdjustToIsland(loginResponse.Island, new WheelEconomy(loginResponse.WheelEconomy), true);
        Wheel.Instance.SpinBar.Initialize(loginResponse);

        IslandManager.Instance.InitializePlayerIsland(loginResponse.Island);
        IslandManager.Instance.UpdateShopPrices(loginResponse.IslandShopPrice);
        
        NewsManager.Instance.ProcessNews(loginResponse.News);

        // Starts the spin countdown from the login's seconds-until-next-spin value.
        UpdateNextSpinClaimTime(loginResponse.NextSpinClaimSeconds);

        // Starts the repeating cash king refresh timer.
        RegisterCKRefresh();

        AttackMenu.Instance.UpdateFriendsList(loginResponse.FriendScores, true);

        GUIManager.Instance.InitVisual(loginResponse.PlayerMetaData.Name, loginResponse.PlayerState);

        // The five 0.3 s waits put the following updates on separate frames, so LoggedIn fires no
        // sooner than about 1.5 s after this point.
        yield return new WaitForSeconds(0.3f);
        // Started as its own coroutine and not awaited, so Initialize carries on while the shop
        // updates.
        StartCoroutine(IslandShop.Instance.UpdateShop(loginResponse.Island, false));

        yield return new WaitForSeconds(0.3f);
        IslandCashCollector.Instance.UpdateNotifications(IslandManager.Instance.PlayerIsland.CurrentLevel);

        yield return new WaitForSeconds(0.3f);
        Leaderboards.Instance.UpdateGlobalLeaderboards(loginResponse.GlobalHighScores, true);

        yield return new WaitForSeconds(0.3f);
        Leaderboards.Instance.UpdateFriendsLeaderboards(loginResponse.FriendScores, true);

        yield return new WaitForSeconds(0.3f);
        StatisticsCamera.Instance.UpdateStatistics(loginResponse.Statistics);

        if (loginResponse.IsConnectedToFacebook)
            AchievementManager.OnFBConnect();

        UserTrackingManager.Instance.ReportAppOpen();

        if (LoggedIn != null)
        {
            LoggedIn(loginResponse);
        }

        StartCoroutine(ExternalDecalManager.LoadDecals());
    }

    private void OutOfSync()
    {
        // Reloads scene 0 whenever the client reports being out of sync.
        Application.LoadLevel(0);
    }

    private void OnServerResponse(BaseServerResponse baseServerResponse)
    {
        // The first two checks use Unity's overloaded bool to drop events once this object is
        // destroyed. Responses whose NextSpinClaimSeconds is zero or less are ignored completely,
        // including the saving of player images.
        if (!this || !gameObject || baseServerResponse.NextSpinClaimSeconds <= 0)
            return;

        UpdateNextSpinClaimTime(baseServerResponse.NextSpinClaimSeconds);

        StorePlayerAndIslandImageToPlayerPrefs(baseServerResponse);
    }

    private void StorePlayerAndIslandImageToPlayerPrefs(BaseServerResponse baseServerResponse)
    {
        SaveManager.StorePlayerImage(baseServerResponse.PlayerState);

        // The island image is saved only when the response carries one, while the player image is
        // always saved.
        if (baseServerResponse.Island != null)
        {
            SaveManager.StorePlayerIslandImage(baseServerResponse.Island);
        }
    }

    private void OnFinishSpin(WheelSegmentEconomy resultEconomy)
    {
        // Reads the client's latest player image rather than the local Spins field.
        if (CKMClient.Instance.LatestPlayerImage.Spins == 0)
        {
            AnalyticsManager.LogSimpleEvent(AnalyticsManager.SimpleEventType.Out_Of_Spins);
        }
    }

    /// <summary>
    /// Cancels any pending refresh and schedules a new one CashKingRefreshTimeSeconds later, so
    /// every call restarts the full interval.
    /// </summary>
    private void RegisterCKRefresh()
    {
        CancelInvoke("RefreshCashKing");
        Invoke(RefreshCashKing, CashKingRefreshTimeSeconds);
    }

    private void OnReceivedSpinResult(WheelSegmentEconomy resultEconomy)
    {
        // A steal result pushes the next cash king refresh a full interval away.
        if (resultEconomy.EconomyType == WheelEconomyType.Steal)
        {
            RegisterCKRefresh();
        }
    }

    private void RefreshCashKing()
    {
        // Reschedules itself first, which keeps the refresh chain going every interval.
        RegisterCKRefresh();

        if (TransitionManager.Instance.CurrentState == TransitionManager.TransitionState.Steal)
            return;
    }

    public void LogOutFacebook()
    {
        InvitePopup.Instance.ClearFriendsListItems();

        FacebookProxy.Instance.Logout();
    }

    private void OnCompleteConnectionFailure()
    {
        // Failures are ignored while the statistics camera object is active.
        if (!this || !gameObject || StatisticsCamera.Instance.gameObject.activeSelf)
            return;

        JellyServiceLocator.TraceLogManager.WriteEntry("Complete connection failure to game server.", "Main");

        StartCoroutine(GUIManager.Instance.SimpleTextPopup.Show(SimpleTextPopup.MessageTextType.ConnectionFailure, false, 4f));
    }

	public void BeginStealSequence(bool forcedAfterDisconnection)
	{
	    // The flag is stored before logging so that analytics and later readers see this steal's
	    // value.
	    this.StealForcedAfterDisconnection = forcedAfterDisconnection;

	    JellyServiceLocator.TraceLogManager.WriteEntry("Starting steal (after disconnect?    " + forcedAfterDisconnection + ")", "Main");
        
        AnalyticsManager.LogStealStarted(this.StealForcedAfterDisconnection);
		// The transition runs as a coroutine and calls IslandManager's OnReachedSteal when it
		// reaches the steal state.
		StartCoroutine(TransitionManager.Instance.TransitionTo(TransitionManager.TransitionState.Steal, TransitionManager.TransitionTrigger.None, 
			IslandManager.Instance.OnReachedSteal));
	}

	public void ConnectToFacebook(AnalyticsManager.ExtraData buttonId)
	{
		AnalyticsManager.LogFbConnectEvent(AnalyticsManager.ComplexEventType.FB_Connect_Button_Clicked, buttonId);

        // Input is switched off and loading visuals are shown because the scene reload below ends
        // this scene.
        PirateKings.Input.LegacyInputManager.Instance.SetInputMode(PirateKings.Input.InputMode.None, true);

		LoadingIcon.Instance.Show();
		DarkBackgrounds.Instance.Show(DarkBackgrounds.BackgroundType.PopupBackground);

        // Whatever its previous value, the regular flag ends up false and the Facebook flag true
        // before scene 0 loads.
        if (SaveManager.IsConnectedRegular)
        {
            SaveManager.IsConnectedRegular = false;
        }

        SaveManager.IsConnectedToFacebook = true;

		Application.LoadLevel(0);
	}

    private void OnFacebookLogin()
	{
		Application.LoadLevel(0);
	}

	public void Relogin()
	{
		Application.LoadLevel(0);
	}

    private void OnServerLoginComplete(LoginResponse loginResponse)
    {
        // An invalid response is logged and dropped, and the stored container is left unchanged.
        if (!loginResponse.IsValid)
        {
            Debug.LogError("Failed to connect to server.");
            return;
        }

        LoginResponseContainer.LoginResponse = loginResponse;
        // Stores the response and then runs the whole Initialize sequence again with it.
        StartCoroutine(Initialize(LoginResponseContainer.LoginResponse));
    }

	private void Update()
	{
	}


	//**** Pause/Resume
	private void OnApplicationPause(bool didPause)
	{
		// Pauses before initialization are ignored, so _pauseTime is never set for them.
		if (!IsInit) return;

		GC.Collect();
        SupersonicJellyProxy.ReportAppPause(didPause);
		if (didPause)
		{
			_pauseTime =  DateTime.Now;
            // While an incentive video plays, no session end is logged, so the video's pause does
            // not split the session.
            if (!IncentiveManager.Instance.IsPlayingVideo)
            {
                JalsaVio.Log("Game Was paused, logging end session", JalsaVio.LogLevelType.Log);
                AnalyticsManager.LogEndSession();
            }
		}
		else
		{

			TimeSpan passed = DateTime.Now - _pauseTime;

            GameCenterManager.CheckForRelogin();

			// With the default 5 minutes, a 6-minute pause reloads scene 0 through Relogin, while
			// a 3-minute pause only logs a new session.
			if (passed.TotalMinutes >= MinPauseMinutesReconnect)
            {
			    Relogin();
            }
		    else
		    {
                if (!IncentiveManager.Instance.IsPlayingVideo)
                {
                    JalsaVio.Log("Game Was unpaused, logging start session", JalsaVio.LogLevelType.Log);
                    AnalyticsManager.LogSession();
                }
            }
		}
	}

	private void OnApplicationQuit()
	{
	}

    public void UpdateNextSpinClaimTime(int nextSpinClaimSeconds)
    {
        // Example: a time of 12:00:00.750 plus 90 s gives 12:01:30.750, which the next line
        // truncates to 12:01:30.000.
        _nextSpinReceiveTime = DateTime.Now.AddSeconds(nextSpinClaimSeconds);
        _nextSpinReceiveTime = _nextSpinReceiveTime.AddMilliseconds(-_nextSpinReceiveTime.Millisecond);

        CancelInvoke("UpdateTimeToSpinClaim");
        // Restarts the once-a-second tick with no initial delay, and the CancelInvoke above keeps
        // two tick loops from running at once.
        InvokeRepeating("UpdateTimeToSpinClaim", 0, 1f);
    }

    private void UpdateTimeToSpinClaim()
    {
        DateTime now = DateTime.Now;
        // Both times are truncated to whole seconds, so the difference is counted in whole
        // seconds.
        now = now.AddMilliseconds(-now.Millisecond);

        TimeSpan timeToClaimReward = _nextSpinReceiveTime - now;

        if (timeToClaimReward.Milliseconds > 0)
        {
            // Rounds a partial second up. For example, 4.300 s plus (1 s minus 300 ms) gives 5.000
            // s.
            timeToClaimReward = timeToClaimReward.Add(new TimeSpan(0, 0, 0, 1, -timeToClaimReward.Milliseconds));
        }

        // Catches up on every missed interval. For example, if the deadline passed 10 s ago and
        // NextSpinSeconds is 60, one pass grants ExtraSpinsAmount (only below MaxSpins) and leaves
        // 50 s remaining.
        while (timeToClaimReward.TotalSeconds < 0)
        {
            if (Spins < SpinBar.Instance.MaxSpins)
                Spins += SpinBar.Instance.ExtraSpinsAmount;

            // Also written to the client's latest player image, which OnFinishSpin reads for its
            // out-of-spins check.
            CKMClient.Instance.LatestPlayerImage.Spins = Spins;
            SpinBar.Instance.UpdateSpinsBarVisual(Spins);

            if (SpinsChanged != null)
                SpinsChanged(Spins);

            _nextSpinReceiveTime = _nextSpinReceiveTime.AddSeconds(SpinBar.Instance.NextSpinSeconds);
            timeToClaimReward = _nextSpinReceiveTime - now;
        }

        NextSpinTime = timeToClaimReward;
    }


    /// <summary>
    /// Very Naughty function, Please Don't use...
    /// </summary>
    /// <param name="coroutine"></param>
    /// <returns></returns>
    public Coroutine StartCoroutineHelper(IEnumerator coroutine)
    {
        // Lets other code run coroutines on this component.
        return StartCoroutine(coroutine);
    }

    #region News Processing Methods
	                                                          /// <param name="newsItems">The news items.</param>
	                                                          /// <param name="newNewsCount">How many of the new items are unread.</param>
	                                                          /// <param name="receivedWhilePlaying">Was the query called with the LiveNews value?</param>
    private void OnProcessNewsCallback(INewsItem[] newsItems, int newNewsCount, bool receivedWhilePlaying,  double secondsSinceLastReadNews)
    {
        // Items are processed from the last array entry to the first.
        for (int i = newsItems.Length - 1; i >= 0; --i)
        {
            ProcessSingleNewsItem(newsItems[i], receivedWhilePlaying);
        }

        // Logged after all items have been processed.
        TraceLogProcessedNews(newsItems, receivedWhilePlaying, secondsSinceLastReadNews);
    }

    private void TraceLogProcessedNews(INewsItem[] newsItems, bool receivedWhilePlaying, double secondsSinceLastReadNews)
    {
        string newsLogEntry = "News:";

        foreach (var newsItem in newsItems)
        {
            // An item counts as unread when it arrived live or when it is newer than the last
            // read. For example, news last read 3600 s ago marks a 600 s old item as unread.
            bool isUnread = (receivedWhilePlaying || secondsSinceLastReadNews > newsItem.SecondsAgo);
            string unreadTag = "\n\t[" + (isUnread ? "Unread" : "Read") + "] ";
            
            // A null item is written as "<null>" in the log.
            newsLogEntry += unreadTag + (newsItem == null ? "<null>" : newsItem.ToString());
        }

        JellyServiceLocator.TraceLogManager.WriteEntry(newsLogEntry, "Main");
    }

    #region Live News Methods
    private void ProcessLiveAttackNews(SimplePlayer attacker, AttackNewsData attackData)
    {
        switch (attackData.Result)
        {
            case AttackResult.Shield:
                AudioManager.Instance.PlayFX(AudioManager.SoundFXType.AttackShieldCrack);

                // Decremented locally and pushed straight to the GUI, without waiting for a server
                // image.
                Shields--;
                GUIManager.Instance.UpdateShields(Shields);
                break;

            case AttackResult.DamagedItem:
            case AttackResult.DestroyedItem:
                if (CKMClient.Instance.LatestPlayerIslandImage == null)
                {
                    JalsaVio.Log("Received attack news with no island image!", JalsaVio.LogLevelType.Error);
                }
                else
                {
                    AudioManager.Instance.PlayFX(AudioManager.SoundFXType.AttackBoom);

                    if (IslandShop.Instance.DraggbleUI.IsOpen)
						IslandShop.Instance.DraggbleUI.Slide(false);

                    // The item's new state is taken from the client's latest island image and
                    // placed at the position for its level.
                    IslandItem newItem = CKMClient.Instance.LatestPlayerIslandImage[attackData.AttackedItem];

                    IslandManager.Instance.PlayerIsland[attackData.AttackedItem].SetItem(
                        newItem, Island.IslandType.MyIsland, IslandManager.Instance.PlayerIsland.GetItemPosition(attackData.AttackedItem, newItem.Level));
                }
                break;
        }

        // The popup, the animation and the camera shake run for every attack result, including
        // those the switch does not match.
        GUIManager.Instance.ActionPopup.ShowAttackedBy(attacker.Name, attackData);
        IslandManager.Instance.PlayerIsland.PlayAttackAnimation(attackData.Result, Vector3.zero, attackData.AttackedItem);
        CameraShake.Instance.Shake();
    }

    private void ProcessLiveStealNews(SimplePlayer thief, StealNewsData stealData)
    {
        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.WheelWinSteal);

        GUIManager.Instance.ActionPopup.ShowRobbedBy(thief.Name, stealData.StolenAmount);

        // The cash label is refreshed only when the game is in neither the attack nor the steal
        // state.
        bool isInSteal = (TransitionManager.Instance.CurrentState == TransitionManager.TransitionState.Attack ||
                          TransitionManager.Instance.CurrentState == TransitionManager.TransitionState.Steal);

        if (!isInSteal)
        {
            GUIManager.Instance.UpdateCash(CKMClient.Instance.LatestPlayerImage.Cash, true);
        }
    }

    private void ProcessSingleLiveNewsItem(INewsItem newsItem)
    {
        switch (newsItem.Type)
        {
            case NewsType.Attack:
		        ProcessLiveAttackNews(newsItem.ByWhom, newsItem.AttackData);
			    break;
		    case NewsType.Steal:
		        ProcessLiveStealNews(newsItem.ByWhom, newsItem.StealData);
                break;
        }
    }
    #endregion

    private void ProcessSingleNewsItem(INewsItem newsItem, bool receivedWhilePlaying)
    {
        // Live items get their immediate effects first, while Defend items trigger the achievement
        // whether or not they arrived live.
        if (receivedWhilePlaying)
        {
            ProcessSingleLiveNewsItem(newsItem);
        }

        switch (newsItem.Type)
        {
            case NewsType.Defend:
                AchievementManager.OnDefend();
                break;
        }
    }
    #endregion

}
