using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Web_Service.ServerObjects;
using MideRel.Logs;
using MideRel;
using MideRel.FacebookConnector.DataObjects;
using static MideRel.FacebookConnector.DataObjects.JBFBTypes;
using MideRel.Utils;
using PirateKings.Managers.Analytics;
using PirateKings.Managers.Caching;
using PirateKings.Managers.GoogleAnalytics;
using PirateKings.Managers.Helpers;
using UnityEngine;
/// <summary>
/// Provides preloader functionality, loading dependencies and connecting to the servers.
/// </summary>
public class Preloader : MonoBehaviour
{
	#region Fields

	public const string HYPHEN = "-";

	public const string TEST_FAIRY_APP_TOKEN = "YOUR_TESTFAIRY_APP_TOKEN";

	private const int _retryButtonTimeOutSeconds = 5;

	private static readonly string[] LOADING_BAR_TEXTS = new[]
    {
		"Land ahoy", 
		"Discovering islands", 
		"Recruiting pirates", 
		"Burying treasures!",
		"Dropping anchor"
	};

	/// <summary>
	/// Loading bar widget.
	/// </summary>
	[SerializeField]
	private UILoadingBar _loadingBar;

	[SerializeField]
	private GameMidLoad _gameMidLoad;
		
	[SerializeField]
	private TemplatePopupManager _templatePopupManager;

	[SerializeField]
	private WebReferralManager _webReferralManager;

	private int _nextLoadingBarTextIndex;
	private static byte[] _rawDeviceToken;
	private static bool _didInitFB = false;
	private Action<Dictionary<string, string>> _getHttpRequestStringCallback;
    
    public Debugger.LogLevelType MinLogLevel;

    public Debugger.LogType LogType = Debugger.LogType.Console;

    private static bool _isFirstOpen = true;

    #endregion

    #region Unity Life cycle

	/// <summary>
	/// Unity's Start method, executed once at the beginning of each scene load.
	/// </summary>
	private void Start()
	{
        ChooseLoggingLevel();

        InitializeQualitySettingsAndNotifications();

        ChooseIfAppRunsInBackground();
        
		InitializeFacebookPlugin();

        InitializeGameCenter();

        AdjustTargetFramerate();

        InitializeTrackingManager();

        if (RuntimePlatformHelper.IsWeb)
        {
            // StartGameFlow is deferred until the referral parameters are parsed, so conversion
            // data is reported before any login happens.
            RetrieveWebParams();
        }
        else
        {
            // Native platforms skip referral parsing and go straight to the prelogin load; on web
            // the flow starts only from the referral callback, so it never runs twice.
            StartGameFlow();
        }
	}

    private void RetrieveWebParams()
    {
        _webReferralManager.ParseHttpParams(OnHttpGetParametersReceived);
    }

    private void OnHttpGetParametersReceived(Dictionary<string, string> httpGetParams)
    {
        string conversionData = AppsFlyerTrackerCallbacks.Instance.GenerateConversionDataForWebPlatform(httpGetParams);

        MideRel.JellyServiceLocator.TraceLogManager.WriteEntry("[OnHttpGetParamsRetreived]>>> conversion data: " + conversionData, "Main");

        // An empty or null conversion string means the web visit had no usable referral data, so
        // no conversion is reported; the game flow starts either way.
        if (!String.IsNullOrEmpty(conversionData))
        {
            AppsFlyerTrackerCallbacks.Instance.didReceiveConversionData(conversionData);
        }

        StartGameFlow();
    }

    private void StartGameFlow()
    {
        LoadPreloginData(BeginLoad);
    }

    private static int _FBTokenInvalidCount = 0;

    private void ClearExpiredCachedFiles()
    {
        var fileCacheManager = JellyServiceLocator.FileCacheManager;
        var preloginData = PreloginManager.Instance.Data;

        if (fileCacheManager.CanCacheLocaly)
        {
            // A non-positive server value falls back to the local default period, so zero or a
            // missing value never clears the whole cache by accident.
            int localCacheTime = preloginData.LocalCacheTime <= 0 ? fileCacheManager.CachingPeriodInDays : preloginData.LocalCacheTime;
            fileCacheManager.ClearCachedFiles(localCacheTime, fileCount => Debugger.Log(String.Format("FileCacheManager {0} files were cleared from cache", fileCount)));
        }
    }

	/// <summary>
	/// Starts the loading process, loading PreLoginData from the server.
	/// </summary>
	/// <param name="callback">Callback to be called once the data has been loaded.</param>
    public void LoadPreloginData(Action callback)
    {
        var preloginManager = PreloginManager.Instance;

        // Deep link data is loaded before the prelogin request starts, so it is already in place
        // when the callback runs.
        preloginManager.LoadDeepLinkData();
        StartCoroutine(preloginManager.LoadPreloginData(callback));
    }

    /// <summary>
    /// Initializes the quality settings and client side notifications for the given platform.
    /// </summary>
    public void InitializeQualitySettingsAndNotifications()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            // set antialiasing to 2 on android
            QualitySettings.antiAliasing = 2;
        }

     	ClientSideNotifications.ClearNotifications();        
    }


    private void ChooseLoggingLevel()
    {
        // The singleton is null-checked first; when it is missing the non-production branch runs
        // and the inspector log settings apply.
        if (JellySingletonHolder<ICKMClient, CKMClient>.Instance != null && JellySingletonHolder<ICKMClient, CKMClient>.Instance.IsProduction)
        {
            Debugger.InitLogger(Debugger.LogType.Console, Debugger.LogLevelType.Error);
            JalsaVio.MinLogLevel = JalsaVio.LogLevelType.Error;
        }
        else
        {
            Debugger.InitLogger(LogType, MinLogLevel);
            JalsaVio.MinLogLevel = JalsaVio.LogLevelType.Trace;
        }
    }

    private void ChooseIfAppRunsInBackground()
    {
    }

	/// <summary>
	/// Initializes the Google play services if the save manager used PGS in previous session.
	/// </summary>
    private void InitializeGameCenter()
    {
		if (SaveManager.IsUsingPGS())
        {
        	Debugger.Log("Initializing Play Games Service");
            GameCenterManager.Initialize(false);
        }
    }

	/// <summary>
	/// Initializes the facebook plugin.
	/// </summary>
    private void InitializeFacebookPlugin()
    {
		JellyServiceLocator.FB.InitFB();
    }


	/// <summary>
	/// Adjust the target framerate to 60 FPS.
	/// </summary>
	private void AdjustTargetFramerate()
	{
		Application.targetFrameRate = 60;
	}


    /// <summary>
    /// Initializes the tracking manager, which tracks device properties and app version.
    /// </summary>
    private void InitializeTrackingManager()
    {
        UserTrackingManager.Instance.Initialize();
    }


    private string GetArchBits()
    {
        if (IntPtr.Size == 4)
        {
            return "32bit";
        }
        else if (IntPtr.Size == 8)
        {
            return "64bit";
        }
        else
        {
            return "N/A";
        }
    }

    /// <summary>
    /// Masks a secret so that only its last characters are written to the log.
    /// </summary>
    private static string MaskSecret(string secret)
    {
        if (string.IsNullOrEmpty(secret))
        {
            return secret;
        }

        // Four characters or fewer are masked entirely, so a short key never shows in full. For
        // example "abcdef12" becomes "****ef12".
        return secret.Length <= 4 ? "****" : "****" + secret.Substring(secret.Length - 4);
    }

    /// <summary>
    /// Logs the previous session data (before restart).
    /// </summary>
    private void TraceLogPreviousSession()
    {
        var player = SaveManager.LoadPlayerImage();
        var island = SaveManager.LoadPlayerIslandImage();
        var tokens = SaveManager.LastSlotMachineTokenCount;
        var name = SaveManager.LastPlayerName;
        var ckid = SaveManager.LastPlayerCKID;

        // Both images must exist for a summary; a first launch or a cleared save only writes the
        // short notice.
        if (player == null || island == null)
        {
            JellyServiceLocator.TraceLogManager.WriteEntry("No previous session data.", "Main");
            return;
        }
        // Logging must never break loading, so formatting errors are swallowed on purpose.
        try
        {
            const string SUMMARY_TEXT = "Name:{0}\nSecret Key: {1}\nCoins: {2}\nSpins: {3}\nCash: {4}\nShields: {5}\nIsland: {6}";
            string summaryOfPreviousSession = string.Format(SUMMARY_TEXT, name ?? "Not specified yet!", MaskSecret(ckid), tokens, player.Spins, player.Cash, player.Shields, island);
            JellyServiceLocator.TraceLogManager.WriteEntry("Previous session summary:\n" + summaryOfPreviousSession, "Main");
        }
        catch (Exception)
        {
        }        
    }

    /// <summary>
    /// Logs the Client architecture and Version
    /// </summary>
    private void InitializeTraceLogging()
    {
        // Initialize trace log manager
        if (PreloginManager.Instance.Data != null && PreloginManager.Instance.Data.TraceLogSize > 0)
        {
            Debugger.Log(String.Format("Initializing trace log with size: {0}, Lvl: {1}", 
                PreloginManager.Instance.Data.TraceLogSize,
                PreloginManager.Instance.Data.TraceLogUnityLogLevel));
            try
            {
                // Verbose trace output is enabled only off production; a failure here is logged
                // and loading continues without trace logging.
                JellyServiceLocator.TraceLogManager.Initialize(PreloginManager.Instance.Data.TraceLogSize, !JellySingletonHolder<ICKMClient, CKMClient>.Instance.IsProduction);
            }
            catch (Exception ex)
            {
                Debugger.Log("Failed initializing TraceLogManager: " + ex.Message);
            }
        }
        else
        {
            Debugger.Log("Trace logging is disabled (0 log size)");
        }
    }

    private void TraceLogClientArchAndVersion()
    {
        var arch = GetArchBits();
        string newGameTraceLog = "-=================" +
                                "{ Game is loading, " +
                                  "arch: " + CurrentBundleVersion.UnformattedVersion + " " + Application.platform + "-" + arch + 
                                  " Device Time: " + DateTime.Now +
                                  "}================-";
        JellyServiceLocator.TraceLogManager.WriteEntry(newGameTraceLog, "Main");
    }
	/// <summary>
	/// Starts the loading process
	/// </summary>
    private void BeginLoad()
    {
        var arch = GetArchBits();

        Debugger.Log("Begin load (arch=" + arch + ")");
        // The trace log is set up first so that the next two entries are written to it.
        InitializeTraceLogging();
        TraceLogPreviousSession();

        TraceLogClientArchAndVersion();
        
        // Initialize error reporting services.
        if (ErrorReportingManager.Instance != null)
        {
            ErrorReportingManager.Instance.InitLogger(PreloginManager.Instance.Data);
        }

        if (TutorialManager.Instance != null)
        {
            // Any tutorial singleton left over from a previous session is destroyed before a new
            // login.
            TutorialManager.Instance.DestroySingletone(true);
        }

        // Clear expired files from local cache
        ClearExpiredCachedFiles();

        AdvanceLoadingText();
        
        StartGame();
    }

	/// <summary>
	/// Starts the game, either Logging into facebook, or continuing into the game loading.
	/// </summary>
	public void StartGame()
	{
        // If the save has no known login type, nothing here continues the flow, and the preloader
        // stays on the current screen.
        if (SaveManager.IsConnectedToFacebook)
        {
            ConnectToFacebook();
        }
		else if ( SaveManager.IsConnectedRegular || SaveManager.IsConnectedToGameCenter )
		{
			ContinueLoading();
		}
	}

	/// <summary>
	/// Connects to facebook.
	/// </summary>
	public void ConnectToFacebook()
	{
        FacebookProxy.Instance.Login(OnFBLoginComplete);
	}

	/// <summary>
	/// Raises the FB login complete event.
	/// </summary>
	/// <param name='didSucceed'>
	/// Result of the FB login.
	/// </param>
	/// <param name='reason'>
	/// Reason for login failure.
	/// </param>
	private void OnFBLoginComplete (bool didSucceed, string reason)
	{
        if (!didSucceed)
        {
            JalsaVio.Log("Error response during login to facebook: " + reason, JalsaVio.LogLevelType.Exception);
        }
		// The callback can arrive after this object was destroyed or disabled, so nothing touches
		// the scene after that point.
		if (!this || !gameObject || !gameObject.activeSelf)
		{
			return;
		}

		JalsaVio.Log("Preloader: Got Facebook Callback");

		if (didSucceed)
		{
			ContinueLoading ();
		} 
		else
		{
			// The permission case is recognized only by this exact reason text; any other failure
			// reason shows the connection error popup.
			if (reason == "Critical permission [user_friends] is missing.")
			{
                JalsaVio.Log("Got permission error on facebook");
                DisplayFBPermissionErrorPopup();
			} 
			else
			{
                JalsaVio.Log("Got Connection error on facebook");
                DisplayFBConnectErrorPopup();
			}
		}
    }

    /// <summary>
    /// Displays the FB permission error popup.
    /// </summary>
    private void DisplayFBPermissionErrorPopup()
    {
        var popupTemplate = TemplatePopupManager.PopupTemplateType.FbPermissionFailMobile;

        var headerTemplate = _templatePopupManager.LoadPopupTemplate(
            popupTemplate,
            null);

        // The popup config must know whether the template actually contains a cancel button.
        var hasCancelButton = headerTemplate.TryGetElement("CancelButton") != null;
        var config = TemplateConfigPresets.FBConnectError(_gameMidLoad, hasCancelButton);

        config.ApplyToPopup(headerTemplate);
        JellyServiceLocator.TraceLogManager.WriteEntry("Displaying Facebook permission error popup", "Main");
    }

    /// <summary>
    /// Displays the FB connection error popup.
    /// </summary>
    private void DisplayFBConnectErrorPopup()
    {
        var popupTemplate = TemplatePopupManager.PopupTemplateType.FbConnectFailMobile;

        var headerTemplate = _templatePopupManager.LoadPopupTemplate(
            popupTemplate,
            null);

        var hasCancelButton = headerTemplate.TryGetElement("CancelButton") != null;

        var config = TemplateConfigPresets.FBConnectError(_gameMidLoad, hasCancelButton);
        
        config.ApplyToPopup(headerTemplate);
        JellyServiceLocator.TraceLogManager.WriteEntry("Displaying Facebook connection error popup", "Main");

    }

	/// <summary>
	/// Initializes the GCM services.
	/// </summary>
    private void InitializeNotificationServices()
	{
		// Enable C2DM on devices that support it
		GCMManager.Initialize();
	}

	/// <summary>
	/// Continues the loading.
	/// Can be either due to fail or by success of facebook connection
	/// </summary>
	public void ContinueLoading()
	{
		SetLoadingBarVisibility(true);
		AdvanceLoadingText();
	    
        InitializeNotificationServices();

        // The save expects a Facebook session but none is active, so loading stops here and the
        // error popup offers the way forward.
        if (SaveManager.IsConnectedToFacebook && !FacebookProxy.Instance.IsLoggedIn)
        {
            JalsaVio.Log("Requested to connect to facebook, but facebook reports we're not logged in");
            DisplayFBConnectErrorPopup();
            return;
        }
        
		AchievementManager.Initialize();

		// Progress is set one frame later so the bar, just reactivated above, exists before it is
		// updated.
		SetProgressBarProgressOnNextFrame(0.25f);

    	StartCoroutine(LoadNeededLoginData());
	}


	private void SetProgressBarProgressOnNextFrame(float p)
	{
        StartCoroutine(SetProgressBarProgressOnNextFrameCoro(p));
	}

    private IEnumerator SetProgressBarProgressOnNextFrameCoro(float p)
    {
        yield return new WaitForEndOfFrame();

        SetProgressBarProgress(p);
    }
    
    public static bool CheckForHigherLogin()
    {
        SaveManager.SavedLoginType highestRank = SaveManager.HighestLoginSaved;

        // A negative rank or no saved login means there is nothing higher to offer.
        if ((highestRank == SaveManager.SavedLoginType.None) || (SaveManager.HighestLoginRank < 0))
        { // low login or no rank
            return false;
        }

        // The highest saved login is Game Center and it is already authenticated, so no
        // higher-login popup is needed.
        if (GameCenterManager.IsUserAuthenticated() && (highestRank == SaveManager.SavedLoginType.GameCenter)) // high already logged in
        {
            return false;
        }

        // else (higher rank with no or low login, or game center not authenticated on high real)
        return true;
    }

	/// <summary>
	/// Updates the UI components when progress value is changes.
	/// </summary>
	/// <param name='currentValue'>
	///    Current loading progress value in range [0.0; 1.0].
	/// </param>
	private void OnProgressValueChange(float currentValue)
	{
        SetProgressBarProgress(currentValue);
	}

	/// <summary>
	/// Advances the loading text index. 
	/// Advancing index will change the loading text at the bottom of the screen
	/// </summary>
	private void AdvanceLoadingText()
	{
        // The modulo wraps the index, so calls beyond the five texts cycle again from the first
        // one.
        string newText = LOADING_BAR_TEXTS[_nextLoadingBarTextIndex % LOADING_BAR_TEXTS.Length];
        _nextLoadingBarTextIndex++;

        ChangeLoadingText(newText);
    }

    private void ChangeLoadingText(string newText)
    {
        MideRel.Logs.JalsaVio.Log("Changing loading bar text: " + newText);

        // Loading text may change from late callbacks after the object is gone, so the UI is only
        // touched while active.
        if (!this || !gameObject || !gameObject.activeSelf)
        {
            MideRel.Logs.JalsaVio.Log("Failed Changing loading bar text - null or inactive gameobject", JalsaVio.LogLevelType.Warn);
            return;
        }

        _loadingBar.UpdateText(newText);
    }

	/// <summary>
	/// Unity's Update method. Executed once per frame.
	/// </summary>
	private void Update()
	{
		// Back exits only while scene 0, the preloader, is loaded.
		if (Application.loadedLevel == 0 && Input.GetKeyUp (KeyCode.Escape))
		{
			Debugger.Log("Closing application because back was pressed during preloader");
			Application.Quit();
		}
	}

	/// <summary>
	/// Sets the progress bar progress value in range [0.0 ; 1.0].
	/// The progress is slowly taken towards the progress value.
	/// </summary>
	/// <param name='progress'>
	/// progress Progress value in range [0.0 ; 1.0].
	/// </param>
	private void SetProgressBarProgress(float progress)
	{
		_loadingBar.UpdateProgress(progress);
	}

	/// <summary>
	/// Sets the progress bar progress to a value immediately.
	/// </summary>
	/// <param name='progress'>
	/// Progress value in range [0.0; 1.0].
	/// </param>
	private void SetProgressBarProgressImmediate(float progress)
	{
		_loadingBar.UpdateProgress(progress, true);
	}


    public float GameCenterTimeout = 5;

	/// <summary>
	/// Wait for all data to return, to be able to advance to Server connect
	/// </summary>
	/// <returns>The needed login data.</returns>
	private IEnumerator LoadNeededLoginData()
	{
		yield return new WaitForEndOfFrame();

        // Game Center gets at most GameCenterTimeout seconds (5 by default) to finish
        // initializing; after that login goes ahead without waiting.
        float gcTimeLimit = Time.time + GameCenterTimeout;
        while (!GameCenterManager.DidFinishInit && (Time.time < gcTimeLimit)) {
            yield return new WaitForEndOfFrame();
        }

        AdvanceLoadingText();
		SetProgressBarProgress(0.2f);

		_rawDeviceToken = null;
        // The coroutine is awaited so deviceToken is set before ConnectToServer sends it.
        yield return StartCoroutine(GCMManager.GetRegistrationId(id => deviceToken = id));
		SetProgressBarProgress(0.7f);

		AdvanceLoadingText();
		ConnectToServer();
	}
    
    private string deviceToken;
    private static bool _shouldShowHigherLoginPopup;

	/// <summary>
	/// Connects to server.
	/// </summary>
	private void ConnectToServer()
	{
        if (SaveManager.IsConnectedToFacebook)
        {
            JellyServiceLocator.TraceLogManager.WriteEntry("Saved game was connected to facebook", "Main");
            // A user ID of "0" is treated the same as a missing one.
            if (!FacebookProxy.Instance.IsLoggedIn || string.IsNullOrEmpty(FacebookProxy.Instance.UserID) 
                    || FacebookProxy.Instance.UserID == "0")
            {
                JellyServiceLocator.TraceLogManager.WriteEntry("Error: No facebook data loaded", "Main");
                Debug.Log(string.Format( "Tried connecting to server, supposed to be connected to FB - but no FB details loaded "
                        + "(ILI: {0} UserID: {1})", FacebookProxy.Instance.IsLoggedIn, FacebookProxy.Instance.UserID) );
                DisplayFBConnectErrorPopup ();
                return;
            }
        }
        else
        {
            JellyServiceLocator.TraceLogManager.WriteEntry("Saved game was NOT connected to facebook", "Main");

            // The static flag survives the scene reload, so the restart happens only once per
            // process and cannot loop.
            if (CheckForHigherLogin() && (!_shouldShowHigherLoginPopup))
            {
                JellyServiceLocator.TraceLogManager.WriteEntry("Higher login exists - restarting game to show the higher login popup", "Main");
                StopAllCoroutines();

                _shouldShowHigherLoginPopup = true; // another chance for GC Login -> recheck later...
                // Game Center is marked disconnected before scene 0 reloads.
                SaveManager.IsConnectedToGameCenter = false;

                // StopAllCoroutines above keeps pending loading steps from running while scene 0
                // reloads.
                Application.LoadLevel(0);
                return;
            }
        }

		SetProgressBarProgress(0.9f);
	    var gameCenterId = GameCenterManager.GetUserID();
        JellyServiceLocator.TraceLogManager.WriteEntry("Game center Id = " + (gameCenterId ?? "*NONE*"), "Main");
	    JellySingletonHolder<ICKMClient, CKMClient>.Instance.Login(SystemInfo.deviceUniqueIdentifier,
	        gameCenterId,
	        deviceToken,
	        FacebookProxy.Instance.GetUserID(),
	        FacebookProxy.Instance.FullName,
	        FacebookProxy.Instance.Email,
	        FacebookProxy.Instance.PlayingFriendIDsIfShouldSend,
	        CurrentBundleVersion.Version,
            FacebookProxy.Instance.BusinessToken,
            OnServerLoginComplete);
	}

    private void ReconnectToReviewServer()
    {
        JellySingletonHolder<ICKMClient, CKMClient>.Instance.ChangeToReviewServer();

        var gameCenterId = GameCenterManager.GetUserID();
        JellySingletonHolder<ICKMClient, CKMClient>.Instance.Login(SystemInfo.deviceUniqueIdentifier,
            gameCenterId,
            deviceToken,
            FacebookProxy.Instance.GetUserID(),
            FacebookProxy.Instance.FullName,
            FacebookProxy.Instance.Email,
            FacebookProxy.Instance.PlayingFriendIDsIfShouldSend,
            CurrentBundleVersion.Version,
            FacebookProxy.Instance.BusinessToken,
            OnServerLoginComplete);
    }

	/// <summary>
	/// Shows the loading bar and tries connecting to the server with "no connection" popup closing.
	/// </summary>
	public void TryReconnectingToServer()
	{
		SetLoadingBarVisibility(true);
		ConnectToServer();
	}

	/// <summary>
	/// Raises the server login complete event.
	/// Will deal with the fail cases, advance loading process or finish the login to load the main game
	/// </summary>
	/// <param name='loginResponse'>
	/// Login response.
	/// </param>
	private void OnServerLoginComplete(LoginResponse loginResponse)
	{
		// A login callback from a run before the scene reloaded can still arrive, so it is dropped
		// unless this preloader is alive and scene 0 is loaded.
		if (!this || !gameObject || Application.loadedLevel != 0)
		{ // Found issue where everything was destroyed, and the application was restarted, but the callback from previous running got invoked just now - we want to skip it
			Debug.LogError("Server login complete, but something is wrong! Please verify that the scenes are in the correct order in the build-settings!");
			return;
		}

	    // A connection failure returns before StopAllCoroutines, the response store and the trace
	    // entry, so the retry popup starts a fresh attempt.
	    if (loginResponse.IsConnectionFailure)
	    {
		    ShowRetryConnectionPopup();
			SetLoadingBarVisibility(false);
			return;
	    }

        TraceLogTheLoginResult(loginResponse);
		StopAllCoroutines();
		LoginResponseContainer.LoginResponse = loginResponse;

	    SetupTheExpirationTime(loginResponse);
		
		// Fail case
		if (!loginResponse.IsValid)
	    {
            if (loginResponse.ErrorCode == ErrorCodeType.AttemptToFBConnectOnNewUser)
            {
                // This branch only logs out; it shows no popup and does not continue loading.
                FacebookProxy.Instance.Logout();
                return;
            }
            else if (loginResponse.ErrorCode == ErrorCodeType.OldGameClient)
            {
                SetLoadingBarVisibility(false);
                var headerTemplate = _templatePopupManager.LoadPopupTemplate(TemplatePopupManager.PopupTemplateType.UpdateClient, null);
                var config = TemplateConfigPresets.GetUpdateClient();
                config.ApplyToPopup(headerTemplate);
            }
            else if (loginResponse.ErrorCode == ErrorCodeType.OldGameServer &&
                     (JellySingletonHolder<ICKMClient, CKMClient>.Instance.TargetServer != CKMClient.ServerType.Review))
            {
                ReconnectToReviewServer();
                Debugger.Log("Redirecting to review server");
            }
            else if (loginResponse.ErrorCode == ErrorCodeType.FBTokenInvalid) // need to ask for FB token
            {
                DisplayFBConnectErrorPopup();
            }
            else
            {
                Debugger.Log("Failed to connect to server.", Debugger.LogLevelType.Error);
                ShowRetryConnectionPopup();
            }
            return;
	    }

        // A device-only login stores its key and name for later; a Facebook login clears them only
        // when the stored key equals this account's key.
        if (loginResponse.IsConnectedToFacebook == false)
        {
            SaveManager.IsConnectedRegular = true;
            SaveManager.RegularUserName = loginResponse.PlayerMetaData.Name;

            SaveManager.RegularSecretKey = loginResponse.Key;
        }
        else // reset (easier) to make sure there's no issues with wrong IDs
        {
            SaveManager.IsConnectedRegular = false;

            if (loginResponse.Key == SaveManager.RegularSecretKey)
            {
                SaveManager.RegularSecretKey = string.Empty;
                SaveManager.RegularUserName = string.Empty;
            }
        }

	    IncentiveManager.Instance.InitPlugin();
	    RegisterReferralAnalytics(loginResponse);

        if (loginResponse.DidReceiveFBBonus)
        {
            UserTrackingManager.Instance.ReportFBConnect();
        }

        UserTrackingManager.Instance.ReportSessionStart();

		// Google Analytics
		GALevel galevel = new GALevel( "Game" );
		GoogleAnalytics.Instance.Add( galevel );

		GAEvent evt = new GAEvent( "GameEvent", "Launch" );
		GoogleAnalytics.Instance.Add( evt );

		GoogleAnalytics.Instance.Dispatch();

        //AppsFlyer registration
	    AppsFlyerTrackerCallbacks.Instance.ProcessLoginResponse(loginResponse);

		AdvanceLoadingText();
		SetProgressBarProgress(1);
		
		SaveManager.AddSecretKeyToLog(loginResponse.Key);
		SaveManager.LastPlayerCKID = loginResponse.Key;
		SaveManager.LastPlayerName = loginResponse.PlayerMetaData.Name;

		// These snapshots feed TraceLogPreviousSession on the next launch.
		SaveManager.StorePlayerImage(loginResponse.PlayerState);
		SaveManager.StorePlayerIslandImage(loginResponse.Island);

		// loginResponse is valid, move ahead to load the maps from resources
		StartCoroutine(LoadExtension(loginResponse));
	}

    private static void SetupTheExpirationTime(LoginResponse loginResponse) {
        // The server may override the delay; the default is 12960000 seconds, which is 150 days.
        // An unparsable value leaves Unity's current expiration delay unchanged.
        var expirationTimeVar = loginResponse.GetDynamicParameterByName("ExpirationDelay", "12960000");
        int expirationTime;
        if (Int32.TryParse(expirationTimeVar, out expirationTime))
        {
            Debugger.Log("Got expiration delay of " + expirationTime + " seconds");
			UnityEngine.Caching.expirationDelay = expirationTime;
        }
        else
        {
            Debugger.Log("Couldn't parse expiration delay: " + expirationTimeVar, Debugger.LogLevelType.Warn);
        }
    }

	/// <summary>
	/// Traces player details to log file
	/// </summary>
    private void TraceLogTheLoginResult(LoginResponse loginResponse)
    {
        // Formatting errors are swallowed so the trace entry can never stop the login.
        try
		{
			var msgToLog = String.Format("Login: name: {0}, key {1}, Island: {2}, cash: {3}, spins: {4}, shields: {5}, slot coins: {6}, has free coin? {7}",
				loginResponse.PlayerMetaData != null ? loginResponse.PlayerMetaData.Name : "<null ref>",
				MaskSecret(loginResponse.Key),
				loginResponse.Island,
				loginResponse.PlayerState != null ? loginResponse.PlayerState.Cash : -1,
				loginResponse.PlayerState != null ? loginResponse.PlayerState.Spins : -1,
				loginResponse.PlayerState != null ? loginResponse.PlayerState.Shields : -1,
				loginResponse.SlotSpinTokens,
				loginResponse.HasFreeSlotSpin);
			MideRel.JellyServiceLocator.TraceLogManager.WriteEntry(msgToLog, "Main");
		}
		catch (Exception)
		{

		}        
    }

    private void ShowRetryConnectionPopup()
    {
		var popupTemplateType = TemplatePopupManager.PopupTemplateType.RetryConnectionMobile;
        var headerTemplate = _templatePopupManager.LoadPopupTemplate(popupTemplateType, null);
        // The retry button stays locked for _retryButtonTimeOutSeconds (5) seconds.
        var config = TemplateConfigPresets.RetryConnection(this, _retryButtonTimeOutSeconds);
        config.ApplyToPopup(headerTemplate);

        JellyServiceLocator.TraceLogManager.WriteEntry("Displaying connection retry popup", "Main");
	}

    private void RegisterReferralAnalytics(LoginResponse loginResponse)
    {
        if (loginResponse.AttributionData == null)
        {
            MideRel.Logs.JalsaVio.Log("[Preloader] Got null referral data in login response", MideRel.Logs.JalsaVio.LogLevelType.Warn);
        }

        // This runs even when attribution data is null; only a warning is logged.
        AnalyticsManager.InitializeUserTrackingProperties(loginResponse.AttributionDataDictionary);
    }

    /// <summary>
    /// Loads the external dependencies - 1st the resource-bundle, and then the map files from the resources
    /// </summary>
    /// <param name="loginResponse">Login response object from the service</param>
    /// <returns>a coroutine</returns>
    private IEnumerator LoadExtension(LoginResponse loginResponse)
    {
        // The total is the sum of all world versions, so lists [1, 2, 3] give 6.
        var mapIslandLevel = 0;
        foreach (int worldVersion in loginResponse.WorldVersions)
        {
            mapIslandLevel += worldVersion;
        }
        ResourceManager.Instance.LoadAllIslands(
            loginResponse.WorldVersions, loginResponse.Island.Level, mapIslandLevel, 
            OnPlayerIslandLoaded);

        yield break;
    }

    /// <summary>
    /// Loads the game level - island 1.
    /// </summary>
    private void OnPlayerIslandLoaded()
    {
        Debugger.Log("Player island loaded.");
        StartCoroutine(LoadGameLevel());
    }

    /// <summary>
    /// Loads the game level.
    /// </summary>
    /// <returns>a coroutine</returns>
    private IEnumerator LoadGameLevel()
    {
        // Waiting one frame lets the progress bar draw at 100% before scene 1 replaces the
        // preloader.
        yield return new WaitForEndOfFrame();
        Application.LoadLevel(1);
    }
	#endregion
	
    #region Utilities

	 /// <summary>
    /// Turns the loading bar widget's visibility to the given value
    /// </summary>
    /// <param name="visible">True for making visible, and false for making non-visible</param>
    public void SetLoadingBarVisibility(bool visible)
    {
        _loadingBar.gameObject.SetActive(visible);
    }

    #endregion
}
