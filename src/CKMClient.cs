using Scripts.Config;
using Assets.Scripts.Web_Service;
using Assets.Scripts.Web_Service.ServerObjects;
using Assets.Scripts.Web_Service.ServerObjects.Requests;
using MideRel;
using MideRel.Extensions;
using MideRel.Logs;
using MideRel.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using LoginRequest = Assets.Scripts.Web_Service.ServerObjects.Requests.LoginRequest;

public partial class CKMClient : JellySingleton<ICKMClient, CKMClient>, ICKMClient
{
    public enum ServerType
    {
        Production,
        Review,
        Development,
        Local,
        Local_SSL,
        AWSDev
        , AWSProd, 
        QA
    }

    #region Constants

    private const string SERVER_BASE_ADDRESS_PROD = "https://prod.server.example/CKService.svc";
    private const string SERVER_BASE_ADDRESS_REVIEW = "https://review.server.example/CKService.svc";
    private const string SERVER_BASE_ADDRESS_DEVELOPMENT = "https://dev.server.example/CKService.svc";
    private const string SERVER_BASE_ADDRESS_LOCAL = "http://localhost:81/ckservice.svc/";
    private const string SERVER_BASE_ADDRESS_LOCAL_SSL = "https://localhost:4430/ckservice.svc/";
    private const string SERVER_BASE_ADDRESS_AWS_DEV = "https://aws-dev.server.example/ckservice.svc";
    private const string SERVER_BASE_ADDRESS_AWS_PROD = "https://aws-prod.server.example/ckservice.svc";
    private const string SERVER_BASE_ADDRESS_QA = "https://qa.server.example/ckservice.svc";


    /// <summary>
    /// Membership here drives IsDevelopment. Production and Review are outside the set, while
    /// AWSProd counts as a development type, so IsDevelopment and IsProduction can both be false.
    /// </summary>
    public static readonly HashSet<ServerType> DevelopmentServerTypes = new HashSet<ServerType>
    {
        ServerType.Local,
        ServerType.Local_SSL,
        ServerType.Development,
        ServerType.AWSDev,
        ServerType.AWSProd,
        ServerType.QA
    };

    #endregion Constants

    #region Unity Editor Fields

    /// <summary>
    /// Hidden from the inspector; when set, Init skips the single-instance check.
    /// </summary>
    [HideInInspector]
    public bool AllowMultipleCopies;

    #endregion Unity Editor Fields

    #region Events

    /// <summary>
    /// This event is fired when the game should change servers OR if the server info was changed by the debugger inspector. It is used for the GUI to update the Inspector.
    /// </summary>
    public event Action OnServerChange;

    /// <summary>
    /// This event is called when the Client returns from a server call with an IsSynced parameter evaluated as true.
    /// </summary>
    public event Action OnOutOfSync;

    /// <summary>
    /// This event is called when the Client returns a valid response from a server call. This is an event that us only relevant if you call subscriber
    /// to the client response flow. This is what the Server Listener talks to after the ServerError server listener returns without a complete connection failure.
    /// The rest of the server listeners also listen to this event... a bit counter-intuitive, but it works :)
    /// </summary>
    public event Action<BaseServerResponse> OnServerResponse;

    /// <summary>
    /// This event is fired when the request to the server has failed.
    /// </summary>
    public event Action OnCompleteConnectionFailure;

    /// <summary>
    /// This event is called when mainplayer object changes.
    /// </summary>
    public event Action<Player> OnPlayerStateChanged;

    /// <summary>
    /// This event is called when playerisland object has changed.
    /// </summary>
    public event Action<PlayerIsland> OnPlayerIslandChanged;

    /// <summary>
    /// This event is called when island on level changed.
    /// </summary>
    public event Action<PlayerIsland, WheelEconomy> OnPlayerIslandLevelChanged;

    public event Action OnTimeout;

    #endregion Events

    #region Variables

    /// <summary>
    /// Target server. Null indicates to take settings from config files.
    /// </summary>
    private ServerType? _targetServer;

    /// <summary>
    /// Owns the web service calls; every request here is run as a coroutine on this component.
    /// </summary>
    private ServerCommunicator _serverCommunicator;

    private bool _isInit;

    /// <summary>
    /// Specifies reties count on timeout
    /// </summary>
    public int MaxTimeoutRetries = 2;

	/// <summary>
	/// Time out plus syncronize between serer-client time
	/// </summary>
	public float RequestTimeout = 5.0f;

	/// <summary>
	/// Define minimal delay between request retries
	/// </summary>
	public float RetryMinDelay = 1.5f;

    /// <summary>
    /// -1 means no cache index has been received yet.
    /// </summary>
    private int _storedCacheIndex = -1;

	#endregion Variables

	#region Property

	/// <summary>
	/// Gets whether the communicator is calling the web service.
	/// </summary>
	public bool IsCallingWebService { get { return _serverCommunicator.IsCallingWebService; } }
            
	/// <summary>
	/// Gets the secret key.
	/// </summary>
	public string SecretKey { get; private set; }
	
    /// <summary>
	/// Gets the session token.
	/// </summary>
	public string SessionToken { get; private set; }

	/// <summary>
	/// Gets the business token.
	/// </summary>
	public string BusinessToken { get; private set; }

    /// <summary>
    /// Gets the latest player image.
    /// </summary>
    public Player LatestPlayerImage { get; private set; }

    /// <summary>
    /// Gets the latest player island image.
    /// </summary>
    public PlayerIsland LatestPlayerIslandImage { get; private set; }

    /// <summary>
    /// Gets the latest wheel economy.
    /// </summary>
    public WheelEconomy LatestWheelEconomy { get; private set; }

    /// <summary>
    /// shortcut of targetServer == Server.Production.
    /// </summary>
    public bool IsProduction { get { return TargetServer == ServerType.Production; } }

    /// <summary>
    /// shortcut for any of the development server types.
    /// </summary>
    public bool IsDevelopment
    {
        get
        {
            return DevelopmentServerTypes.Contains(TargetServer);
        }
    }

	/// <summary>
	/// Gets or sets the target server.
	/// </summary>
	/// <value>The target server.</value>
	public ServerType TargetServer
    {
        get
        {
            // The config value is read once, on first access, and then kept. Later changes to the
            // config are not seen until the setter assigns a new value.
            if (!_targetServer.HasValue)
                _targetServer = ConfigurationSettings.Config.ServerType;
            return _targetServer.Value;
        }
        set
        {
            _targetServer = value;
        }
    }

    /// <summary>
    /// Gets the base address of the server according to the target server.
    /// </summary>
    /// <value>The server base address.</value>
    private string ServerBaseAddress
    {
        get
        {
            // The override address from the prelogin data wins over TargetServer only when all
            // three hold: the data exists, the override string is non-empty, and
            // UseOverrideConnectionString is set. Clearing any one of them falls back to the
            // switch below.
            bool isOverride = JellySingletonHolder<PreloginManager, PreloginManager>.Instance.Data != null &&
                !string.IsNullOrEmpty(JellySingletonHolder<PreloginManager, PreloginManager>.Instance.Data.OverrideConnectionString) &&
                JellySingletonHolder<PreloginManager, PreloginManager>.Instance.Data.UseOverrideConnectionString;

            if (isOverride)
            {
                return JellySingletonHolder<PreloginManager, PreloginManager>.Instance.Data.OverrideConnectionString;
            }

            // Each ServerType maps to exactly one base address constant. A type with no case here
            // throws ArgumentOutOfRangeException when the address is requested.
            switch (TargetServer)
            {
                case ServerType.Production:
                    return SERVER_BASE_ADDRESS_PROD;
                case ServerType.Review:
                    return SERVER_BASE_ADDRESS_REVIEW;
                case ServerType.Development:
                    return SERVER_BASE_ADDRESS_DEVELOPMENT;
                case ServerType.Local:
                    return SERVER_BASE_ADDRESS_LOCAL;
                case ServerType.Local_SSL:
                    return SERVER_BASE_ADDRESS_LOCAL_SSL;
                case ServerType.AWSDev:
                    return SERVER_BASE_ADDRESS_AWS_DEV;
                case ServerType.AWSProd:
                    return SERVER_BASE_ADDRESS_AWS_PROD;
                case ServerType.QA:
                    return SERVER_BASE_ADDRESS_QA;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }

	#endregion Property

    #region Callbacks

    /// <summary>
    /// Events may have no subscribers, notably right after a scene load clears them, hence the null
    /// checks.
    /// </summary>
    private void OnTimeoutCalled()
    {
        if (OnTimeout != null)
            OnTimeout();
    }

    private void OnOutOfSyncCalled()
    {
        if (OnOutOfSync != null)
            OnOutOfSync();
    }

    private void OnCompleteConnectionFailureCalled()
    {
        if (OnCompleteConnectionFailure != null)
            OnCompleteConnectionFailure();
    }

    /// <summary>
    /// The target is switched before OnServerChange fires, so listeners already read Review from
    /// TargetServer.
    /// </summary>
    public void ChangeToReviewServer()
    {
        TargetServer = ServerType.Review;
        if (OnServerChange != null)
            OnServerChange();
    }

    #endregion Callbacks

    #region Initialization

    public override void Init()
    {
        // Init runs its body at most once per instance. A second call returns at once, even when
        // the first call destroyed this copy.
        if (_isInit)
        {
            return;
        }
        _isInit = true;

        //setup class
        if (!AllowMultipleCopies && JellySingletonHolder<ICKMClient, CKMClient>.Instance != this)
        {
            DestroyImmediate(gameObject);
            return;
        }

        // The client object outlives scene loads, but its events do not (see OnLevelWasLoaded).
        DontDestroyOnLoad(gameObject);
        Reinit();
    }

    #endregion Initialization

    #region Web Service Calls

    /// <summary>
    /// Sets the attribution data of the player.
    /// </summary>
    /// <param name="gameVersion">The game version.</param>
    /// <param name="appsFlyerId">The appsflyer ID.</param>
    /// <param name="rawAttributionData">The raw attribution data.</param>
    /// <param name="callback">The callback.</param>
    public void SetAttributionData(int gameVersion, string appsFlyerId, string rawAttributionData,
        Action<SetAttributionDataResponse> callback = null)
    {
        // Zero retries: the communicator gets one attempt for this call.
        int reties = 0;

        string methodName = "v3.3/change/attributiondata/";

        var platform = CalculatePlatformType();

        var request = new SetAttributionDataRequest(SecretKey, SessionToken, BusinessToken, appsFlyerId, rawAttributionData, gameVersion, platform);

        var data = SerializeRequest(request);

        var callbacks = GenerateCallbacksList(GenericResponseHandler<SetAttributionDataResponse>, callback);


        var wsCall = _serverCommunicator.WebServiceCall(methodName, data, callbacks, reties);

        StartCoroutine(wsCall);
    }

    /// <summary>
    /// Logins this player damnit!
    /// </summary>
    /// <param name="UID">The UID.</param>
    /// <param name="GCID">The game center id.</param>
    /// <param name="DeviceToken">The device token.</param>
    /// <param name="FBID">The fbid.</param>
    /// <param name="FBName">Name of the FB.</param>
    /// <param name="email">The email.</param>
    /// <param name="FriendFBIDs">The facebook friends.</param>
    /// <param name="gameVersion">The game version.</param>
    /// <param name="businessToken">The business token.</param>
    /// <param name="callback">The callback.</param>
    public void Login(string UID, string GCID, string DeviceToken, string FBID, string FBName, string email, string[] FriendFBIDs, string gameVersion, string businessToken, Action<LoginResponse> callback = null)
    {
        JalsaVio.Log("Started Login on: {0} with device token {1}", JalsaVio.LogLevelType.Log, Time.time, DeviceToken);
        // The index is reset before the request goes out, so a value from an earlier session is
        // never kept past a new login; -1 stands until a valid response sets it.
        _storedCacheIndex = -1;

        LoginRequest.PlatformType platform = CalculatePlatformType();

        // Colons are stripped from the Game Center id before sending. A null or empty id is passed
        // on unchanged.
        if (!String.IsNullOrEmpty(GCID))
            GCID = GCID.Replace(":", string.Empty);

        // Convert.ToInt32 throws on a non-numeric gameVersion before any request is sent, and
        // returns 0 for null.
        var request = new LoginRequest(UID, GCID, FBID, DeviceToken, FBName, Convert.ToInt32(gameVersion), platform, FriendFBIDs, email, businessToken, FacebookProxy.Instance.AccessToken);

        StartCoroutine(_serverCommunicator.WebServiceCall("v3.4/login", SerializeRequest(request), GenerateCallbacksList(OnLoginResponseHandler, callback), 0));
    }

    /// <summary>
    /// Spins the wheel damnit!
    /// </summary>
    /// <param name="callback">The callback.</param>
    public void SpinWheel(int expectedResult = -1, Action<SpinWheelResponse> callback = null)
    {
        var request = new SpinWheelRequest(SecretKey, SessionToken, BusinessToken, expectedResult);

        string methodName;
        // The endpoint depends on the flag from the last login, so LoginResponseContainer must
        // already hold a login response before a spin.
        if (LoginResponseContainer.LoginResponse.WEEnabled)
        {
            methodName = "v3.3/spin/wheel";
        }
        else
        {
            methodName = "v3.3/spin/wheelLegacy";
        }

        StartCoroutine(_serverCommunicator.WebServiceCall(methodName, SerializeRequest(request), GenerateCallbacksList(GenericResponseHandler<SpinWheelResponse>, callback), 0));
    }

    /// <summary>
    /// Gets the statistics about the players in the game damnit!
    /// </summary>
    /// <param name="callback">The callback.</param>
    public void GetStatistics(Action<GetStatisticsResponse> callback = null)
    {
        var request = new BasicPlayerRequest(SecretKey, SessionToken, BusinessToken);

        StartCoroutine(_serverCommunicator.WebServiceCall("v3.2/stats/get", SerializeRequest(request), GenerateCallbacksList(GenericResponseHandler<GetStatisticsResponse>, callback), 0));
    }

    /// <summary>
    /// Upgrades the island item damnit!
    /// </summary>
    /// <param name="toUpgrade">To upgrade.</param>
    /// <param name="callback">The callback.</param>
    public void UpgradeIslandItem(IslandItemType toUpgrade, Action<BuildResponse> callback = null)
    {
        // The enum member name is what gets sent, so renaming an IslandItemType member changes the
        // request payload.
        var request = new IslandItemRequest(SecretKey, SessionToken, BusinessToken, toUpgrade.ToString());

        StartCoroutine(_serverCommunicator.WebServiceCall("v3.2/island/upgrade", SerializeRequest(request), GenerateCallbacksList(GenericResponseHandler<BuildResponse>, callback), 0));
    }

    /// <summary>
    /// Sets the referral for the player damnit!
    /// </summary>
    /// <param name="referral">The referral.</param>
    /// <param name="deepLink">The deep link.</param>
    /// <param name="subPublisher">The sub publisher.</param>
    /// <param name="callback">The callback.</param>
    public void SetReferral(string referral, string deepLink, string subPublisher, Action<BaseServerResponse> callback = null)
    {
        // Uses its own platform strings instead of CalculatePlatformType. Platforms not listed are
        // sent as "0", and WebGL is not listed.
        string platform = "0";
        switch (Application.platform)
        {
            case RuntimePlatform.OSXWebPlayer:
            case RuntimePlatform.WindowsWebPlayer:
                platform = "Facebook";
                break;
            case RuntimePlatform.IPhonePlayer:
                platform = "IPhonePlayer";
                break;
            case RuntimePlatform.Android:
                platform = "Android";
                break;
        }

        var request = new SetReferralRequest(SecretKey, SessionToken, BusinessToken, referral, deepLink, subPublisher, platform);

        StartCoroutine(_serverCommunicator.WebServiceCall("v3.2/change/referral", SerializeRequest(request), GenerateCallbacksList(GenericResponseHandler<BaseServerResponse>, callback), 0));
    }

    /// <summary>
    /// Sets the push notifications for the player damnit!
    /// </summary>
    /// <param name="isEnabled">if set to <c>true</c> [is enabled].</param>
    /// <param name="callback">The callback.</param>
    public void SetPushNotifications(bool isEnabled, Action<BaseServerResponse> callback = null)
    {
        var request = new SetPushRequest(SecretKey, SessionToken, BusinessToken, isEnabled.ToString());

        StartCoroutine(_serverCommunicator.WebServiceCall("v3.2/change/notification", SerializeRequest(request), GenerateCallbacksList(GenericResponseHandler<BaseServerResponse>, callback), 0));
    }

    /// <summary>
    /// Inits the facebook purchase damnit!
    /// </summary>
    /// <param name="premiumItemId">The premium item id.</param>
    /// <param name="callback">The callback.</param>
    public void InitFacebookPurchase(string premiumItemId, Action<FacebookPrePurchaseResponse> callback = null)
    {
        var request = new FBPremiumInitRequest(SecretKey, SessionToken, BusinessToken, premiumItemId);

        StartCoroutine(_serverCommunicator.WebServiceCall("v3.2/facebook/purchase/init", SerializeRequest(request), GenerateCallbacksList(GenericResponseHandler<FacebookPrePurchaseResponse>, callback), 0));
    }

    /// <summary>
    /// Gets the facebook purchase status damnit!
    /// </summary>
    /// <param name="purchaseRequestId">The purchase request id.</param>
    /// <param name="callback">The callback.</param>
    public void GetFacebookPurchaseStatus(string purchaseRequestId, bool isLongPoll, Action<InAppPurchaseResponse> callback = null)
    {
        var request = new FBPremiumStatusRequest(SecretKey, SessionToken, BusinessToken, purchaseRequestId);

        StartCoroutine(_serverCommunicator.WebServiceCall("v3.2/facebook/purchase/status", SerializeRequest(request), GenerateCallbacksList(GenericResponseHandler<InAppPurchaseResponse>, callback), 0));
    }

    /// <summary>
    /// Finishes the current island for the player damnit!
    /// </summary>
    /// <param name="callback">The callback.</param>
    public void FinishIsland(string[] friendFBIDs = null, Action<FinishIslandResponse> callback = null)
    {
        var request = new FriendsListRequest(SecretKey, SessionToken, BusinessToken, friendFBIDs);
        StartCoroutine(_serverCommunicator.WebServiceCall("v3.3/island/finish", SerializeRequest(request), GenerateCallbacksList(OnFinishIslandResponseHandler, callback), 0));
    }

    /// <summary>
    /// Repairs the island item damnit!
    /// </summary>
    /// <param name="toRepair">To repair.</param>
    /// <param name="callback">The callback.</param>
    public void RepairIslandItem(IslandItemType toRepair, Action<BuildResponse> callback = null)
    {
        var request = new IslandItemRequest(SecretKey, SessionToken, BusinessToken, toRepair.ToString());

        StartCoroutine(_serverCommunicator.WebServiceCall("v3.2/island/repair", SerializeRequest(request), GenerateCallbacksList(GenericResponseHandler<BuildResponse>, callback), 0));
    }

    /// <summary>
    /// Attacks the random player damnit!
    /// </summary>
    /// <param name="toAttack">To attack.</param>
    /// <param name="callback">The callback.</param>
    public void AttackRandom(IslandItemType toAttack, Action<AttackResponse> callback = null)
    {
        var request = new IslandItemRequest(SecretKey, SessionToken, BusinessToken, toAttack.ToString());

        StartCoroutine(_serverCommunicator.WebServiceCall("v3.2/attack/random", SerializeRequest(request), GenerateCallbacksList(GenericResponseHandler<AttackResponse>, callback), 0));
    }

    /// <summary>
    /// Attacks a friend damnit!
    /// </summary>
    /// <param name="FriendFBID">The friend FBID.</param>
    /// <param name="toAttack">To attack.</param>
    /// <param name="callback">The callback.</param>
    public void AttackFriend(long FriendFBID, IslandItemType toAttack, Action<AttackResponse> callback = null)
    {
        var request = new AttackFriendRequest(SecretKey, SessionToken, BusinessToken, FriendFBID.ToString(), toAttack.ToString());

        StartCoroutine(_serverCommunicator.WebServiceCall("v3.2/attack/friend", SerializeRequest(request), GenerateCallbacksList(GenericResponseHandler<AttackResponse>, callback), 0));
    }

    /// <summary>
    /// Revenge Attack a player damnit!
    /// </summary>
    /// <param name="RevengeIndex">Index of the Revenge.</param>
    /// <param name="toAttack">To attack.</param>
    /// <param name="callback">The callback.</param>
    public void AttackRevenge(int RevengeIndex, IslandItemType toAttack, Action<AttackResponse> callback = null)
    {
        var request = new AttackRevengeRequest(SecretKey, SessionToken, BusinessToken, RevengeIndex.ToString(), toAttack.ToString());

        StartCoroutine(_serverCommunicator.WebServiceCall("v3.2/attack/revenge", SerializeRequest(request), GenerateCallbacksList(GenericResponseHandler<AttackResponse>, callback), 0));
    }

    /// <summary>
    /// Steals from others damnit!
    /// </summary>
    /// <param name="StealIndex">Index of the steal.</param>
    /// <param name="friendFBIDs">The friend FBIDs.</param>
    /// <param name="callback">The callback.</param>
    public void Steal(byte StealIndex, string[] friendFBIDs, Action<StealResponse> callback = null)
    {
        var request = new StealRequest(SecretKey, SessionToken, BusinessToken, StealIndex, friendFBIDs);

        StartCoroutine(_serverCommunicator.WebServiceCall("v3.2/attack/steal", SerializeRequest(request), GenerateCallbacksList(GenericResponseHandler<StealResponse>, callback), 0));
    }

    /// <summary>
    /// Views the island damnit!
    /// </summary>
    /// <param name="RevengeIndex">Index of the Revenge.</param>
    /// <param name="callback">The callback.</param>
    public void ViewRevengeIsland(int RevengeIndex, Action<ViewIslandResponse> callback = null)
    {
        var request = new ViewRevengeIslandRequest(SecretKey, SessionToken, BusinessToken, RevengeIndex.ToString());

        StartCoroutine(_serverCommunicator.WebServiceCall("v3.2/island/view/revenge", SerializeRequest(request), GenerateCallbacksList(GenericResponseHandler<ViewIslandResponse>, callback), 0));
    }

    /// <summary>
    /// Views the friend island damnit!
    /// </summary>
    /// <param name="FriendFBID">The friend FBID.</param>
    /// <param name="callback">The callback.</param>
    public void ViewFriendIsland(long FriendFBID, Action<ViewIslandResponse> callback = null)
    {
        var request = new ViewFriendIslandRequest(SecretKey, SessionToken, BusinessToken, FriendFBID.ToString());

        StartCoroutine(_serverCommunicator.WebServiceCall("v3.2/island/view/friend", SerializeRequest(request), GenerateCallbacksList(GenericResponseHandler<ViewIslandResponse>, callback), 0));
    }

    /// <summary>
    /// Views the top global player island damnit!
    /// </summary>
    /// <param name="topPlayerIndex">Index of the top player.</param>
    /// <param name="callback">The callback.</param>
    public void ViewTopGlobalPlayerIsland(int topPlayerIndex, Action<ViewIslandResponse> callback = null)
    {
        var request = new ViewTopPlayerIslandRequest(SecretKey, SessionToken, BusinessToken, topPlayerIndex);

        StartCoroutine(_serverCommunicator.WebServiceCall("v3.2/island/view/top", SerializeRequest(request), GenerateCallbacksList(GenericResponseHandler<ViewIslandResponse>, callback), 0));
    }

    /// <summary>
    /// Views the news player island damnit!
    /// </summary>
    /// <param name="newsIndex">The newsIndex.</param>
    /// <param name="callback">The callback.</param>
    public void ViewNewsPlayerIsland(int newsIndex, Action<ViewIslandResponse> callback = null)
    {
        var request = new ViewNewsIslandRequest(SecretKey, SessionToken, BusinessToken, newsIndex.ToString());

        StartCoroutine(_serverCommunicator.WebServiceCall("v3.2/island/view/news", SerializeRequest(request), GenerateCallbacksList(GenericResponseHandler<ViewIslandResponse>, callback), 0));
    }

    /// <summary>
    /// Gets the slot machine amount of free spins damnit!
    /// </summary>
    /// <param name="callback">The callback.</param>
    public void GetSlotMachineSpinsAmount(Action<GetSlotSpinsAmountResponse> callback = null)
    {
        var request = new BasicPlayerRequest(SecretKey, SessionToken, BusinessToken);

        StartCoroutine(_serverCommunicator.WebServiceCall("v3.2/spin/slot/get", SerializeRequest(request), GenerateCallbacksList(GenericResponseHandler<GetSlotSpinsAmountResponse>, callback), 0));
    }

    /// <summary>
    /// Spins the slot machine damnit!
    /// </summary>
    /// <param name="callback">The callback.</param>
    // ReSharper disable once InconsistentNaming
    public void SpinSlotMachine(Action<SlotSpinResponse> callback = null, SlotMachineResultType expectedResult = SlotMachineResultType.None)
    {
        var request = new SlotSpinRequest(SecretKey, SessionToken, BusinessToken, expectedResult);

        StartCoroutine(_serverCommunicator.WebServiceCall("v3.2/spin/slot", SerializeRequest(request), GenerateCallbacksList(GenericResponseHandler<SlotSpinResponse>, callback), 0));
    }

    public void OpenChest(Action<OpenChestResponse> callback = null)
    {
        var request = new BasicPlayerRequest(SecretKey, SessionToken, BusinessToken);

        StartCoroutine(_serverCommunicator.WebServiceCall("v3.2/slot/chest", SerializeRequest(request), GenerateCallbacksList(GenericResponseHandler<OpenChestResponse>, callback), 0));
    }

    public void HandleAppStorePurchase(string itemId, string transactionId, Action<InAppPurchaseResponse> callback = null)
    {
        var request = new AppStorePurchaseRequest(SecretKey, SessionToken, BusinessToken, itemId, transactionId);

        StartCoroutine(_serverCommunicator.WebServiceCall("v3.2/appstore", SerializeRequest(request), GenerateCallbacksList(GenericResponseHandler<InAppPurchaseResponse>, callback), 0));
	}

    public void HandleGoogleStorePurchase(string itemId, string receipt, string signature, Action<InAppPurchaseResponse> callback = null)
    {
        // Receipt and signature travel as one field joined by the literal separator, e.g.
        // "R-!-!-!S" for receipt R and signature S.
        string obj = string.Format("{0}-!-!-!{1}", receipt, signature);
        var request = new GooglePlayPurchaseRequest(SecretKey, SessionToken, BusinessToken, itemId, obj);

        StartCoroutine(_serverCommunicator.WebServiceCall("v3.2/googlestore", SerializeRequest(request), GenerateCallbacksList(GenericResponseHandler<InAppPurchaseResponse>, callback), 0));
    }

    public void GetPremiumItemInfo(string itemId, Action<InAppPurchaseResponse> callback = null, float callDelay = 0)
    {
        var request = new PremiumItemInfoRequest(SecretKey, SessionToken, BusinessToken, itemId);

        // The call is started after a fixed 1.5 second delay.
        StartCoroutine(_serverCommunicator.WebServiceCallWithDelay("v3.2/shop/info", SerializeRequest(request), GenerateCallbacksList(GenericResponseHandler<InAppPurchaseResponse>, callback), 0, 1.5f));
    }

    public void ChangePlayerSettings(byte newFlag, byte newAvatar, Action<BaseServerResponse> callback = null)
    {
        // Flag and avatar are sent as decimal strings, e.g. byte 7 becomes "7".
        var request = new ChangeSettingsRequest(SecretKey, SessionToken, BusinessToken, newFlag.ToString(), newAvatar.ToString());
        StartCoroutine(_serverCommunicator.WebServiceCall("v3.2/change/settings", SerializeRequest(request), GenerateCallbacksList(GenericResponseHandler<BaseServerResponse>, callback), 0));
    }

    public void ChangePlayerName(string newName, byte newAvatar, Action<EnterNameResponse> callback = null)
    {
        var request = new ChangeNameRequest(SecretKey, SessionToken, BusinessToken, newName, newAvatar.ToString());
        StartCoroutine(_serverCommunicator.WebServiceCall("v3.2/change/name", SerializeRequest(request), GenerateCallbacksList(GenericResponseHandler<EnterNameResponse>, callback), 0));
    }

    public void UsePromoCode(string promoCode, Action<PromoCodeResponse> callback = null)
    {
        // This call sends no serialized body; the secret key and promo code are passed to the
        // communicator as extra arguments instead.
        StartCoroutine(_serverCommunicator.WebServiceCall("promo/use", null, GenerateCallbacksList(GenericResponseHandler<PromoCodeResponse>, callback), 0, SecretKey, promoCode));
    }

    public void Cheat(Action<BaseServerResponse> callback = null)
    {
        var request = new BasicPlayerRequest(SecretKey, SessionToken, BusinessToken);

        StartCoroutine(_serverCommunicator.WebServiceCall("v3.2/cheat", SerializeRequest(request), GenerateCallbacksList(GenericResponseHandler<BaseServerResponse>, callback), 0));
    }

    public void ReceiveFullInviteBonus(Action<BaseServerResponse> callback = null)
    {
        var request = new BasicPlayerRequest(SecretKey, SessionToken, BusinessToken);

        StartCoroutine(_serverCommunicator.WebServiceCall("v3.2/invite/complete", SerializeRequest(request), GenerateCallbacksList(GenericResponseHandler<BaseServerResponse>, callback), 0));
    }


    public void ReceiveVideoOfferBonus(Action<VideoBonusClaimResponse> callback = null)
    {
        var request = new BasicPlayerRequest(SecretKey, SessionToken, BusinessToken);

        StartCoroutine(_serverCommunicator.WebServiceCall("v3.2/incentivized/video/claimbonus", SerializeRequest(request), GenerateCallbacksList(GenericResponseHandler<VideoBonusClaimResponse>, callback), 0));
    }

    public void UpgradeCompletedIsland(byte islandIndex, Action<UpgradeCompleteIslandResponse> callback = null)
    {
        var request = new UpgradeCompletedIslandRequest(SecretKey, SessionToken, BusinessToken, islandIndex);

        StartCoroutine(_serverCommunicator.WebServiceCall("v3.2/island/completed/upgrade", SerializeRequest(request), GenerateCallbacksList(GenericResponseHandler<UpgradeCompleteIslandResponse>, callback), 0));
    }

    public void ClaimCompletedIsland(Action<ClaimCompleteIslandsBucketResponse> callback = null)
    {
        var request = new BasicPlayerRequest(SecretKey, SessionToken, BusinessToken);

        StartCoroutine(_serverCommunicator.WebServiceCall("v3.2/island/completed/claim", SerializeRequest(request), GenerateCallbacksList(GenericResponseHandler<ClaimCompleteIslandsBucketResponse>, callback), 0));
    }

    #endregion Web Service Calls

    #region Private Methods

    /// <summary>
    /// Calculates the platform type of the running player.
    /// </summary>
    /// <returns>The platform type.</returns>
    private LoginRequest.PlatformType CalculatePlatformType()
    {
        // Both web players and WebGL report as Facebook; any other runtime reports Unknown.
        switch (Application.platform)
        {
            case RuntimePlatform.OSXWebPlayer:
            case RuntimePlatform.WindowsWebPlayer:
            case RuntimePlatform.WebGLPlayer:
                return LoginRequest.PlatformType.Facebook;
            case RuntimePlatform.IPhonePlayer:
                return LoginRequest.PlatformType.IPhonePlayer;
            case RuntimePlatform.Android:
                return LoginRequest.PlatformType.Android;
            default:
                return LoginRequest.PlatformType.Unknown;
        }
    }

    /// <summary>
    /// Serializes the request.
    /// </summary>
    /// <param name="request">The request.</param>
    /// <returns></returns>
    private static byte[] SerializeRequest(object request)
    {
        // JSON is sent as UTF-8 bytes, so any character outside ASCII, for example in a player
        // name, is kept intact.
        return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(request));
    }

    /// <summary>
    /// Sends a locally built response down the same path as a real one, so cached state and events
    /// update as if the server had replied.
    /// </summary>
    public void FakeResponse<T>(T response) where T : BaseServerResponse
    {
        GenericResponseHandler(response);
    }

    private void GenericResponseHandler<T>(T response) where T : BaseServerResponse
    {
        RaiseResponse(response);
    }

    /// <summary>
    /// The economy is replaced only when the response carries one; otherwise the previous economy
    /// is kept and passed to the level event. That event fires before RaiseResponse, so level
    /// listeners run before the player-state and island events.
    /// </summary>
    private void OnFinishIslandResponseHandler(FinishIslandResponse response)
    {
        if (response.WheelEconomy == null)
        {
            JellyServiceLocator.TraceLogManager.WriteEntry("Received null economy on finish-island.", "Main");
        }
        else
        {
            JellyServiceLocator.TraceLogManager.WriteEntry(
                "Got new wheel economy: " + response.WheelEconomy, "Main");
            // Stores a new WheelEconomy built from the response rather than keeping the response's
            // object.
            LatestWheelEconomy = new WheelEconomy(response.WheelEconomy);
        }

        if (OnPlayerIslandLevelChanged != null)
            OnPlayerIslandLevelChanged(response.Island, LatestWheelEconomy);

        // Magically let the response flow up :-D
        RaiseResponse(response);
    }

    private void OnLoginResponseHandler(LoginResponse loginResponse)
    {
        // A null login response returns without raising any event, so callers waiting on
        // OnServerResponse get nothing.
        if (loginResponse == null)
        {
            Debugger.Log("Received null login response!!!", Debugger.LogLevelType.Error, null);
            return;
        }

        var errors = loginResponse.GetErrors();
        if (errors.IsNullOrEmpty())
        {
            // Keys and tokens are replaced only when the response has no errors. On errors the
            // previous session values stay as they were.
            loginResponse.RecalculateCreateDate();
            SecretKey = loginResponse.Key;
            SessionToken = loginResponse.SessionToken;
            BusinessToken = FacebookProxy.Instance.BusinessToken;

            // The cache index is taken from login only when the response is valid; otherwise it
            // stays at the -1 set when login started.
            if (loginResponse.IsValid)
            {
                _storedCacheIndex = loginResponse.PlayerState.CacheIndex;
                Debugger.Log("New stored cache index received: " + _storedCacheIndex, Debugger.LogLevelType.Log, gameObject);
            }

            JellyServiceLocator.TraceLogManager.WriteEntry(
                "Got new wheel economy: " + loginResponse.WheelEconomy, "Main");
            LatestWheelEconomy = new WheelEconomy(loginResponse.WheelEconomy);
        }
        else
        {
            // Errors are tab-joined onto one trace entry rather than logged one by one.
            string result = "Login erros:\n";
            foreach (var error in errors)
                result += "\t" + error;
            JellyServiceLocator.TraceLogManager.WriteEntry(result, "Main");
        }

        // The two store packages are prepared together, once the cash package is present.
        if (loginResponse.CashStorePremiumPackage != null)
        {
            loginResponse.CashStorePremiumPackage.PopulateExtraData();
            loginResponse.SpinStorePremiumPackage.PopulateExtraData();
        }

        // The response is raised whether or not it had errors, so listeners must check it
        // themselves.
        RaiseResponse(loginResponse);
    }

    /// <summary>
    /// A null response is dropped and no event fires. Any other response always reaches
    /// OnServerResponse, including connection failures. The player and island images are stored,
    /// and their events raised, before that final event, so its listeners already see the new
    /// state.
    /// </summary>
    private void RaiseResponse(BaseServerResponse response)
    {
        if (response == null)
            return;

        // Connection failures carry no usable state, so the session check, the state caching and
        // the error log are all skipped for them.
        if (!response.IsConnectionFailure)
        {
            // The session-expired popup is shown only when a GUIManager instance exists; without
            // one the response still flows on with its error code.
            if (response.ErrorCode == ErrorCodeType.SessionExpired && JellySingletonHolder<GUIManager, GUIManager>.Instance != null)
            {
                response.ErrorCode = ErrorCodeType.SessionExpired;
                JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowMessagePopup(MessagePopup.PopupType.SessionExpired);
            }

            // The cache index follows the latest player state received from any call, not only
            // from login.
            if (response.PlayerState != null)
            {
                LatestPlayerImage = response.PlayerState;
                _storedCacheIndex = response.PlayerState.CacheIndex;
                if (OnPlayerStateChanged != null)
                    OnPlayerStateChanged(LatestPlayerImage);
            }

            if (response.Island != null)
            {
                LatestPlayerIslandImage = response.Island;
                if (OnPlayerIslandChanged != null)
                    OnPlayerIslandChanged(response.Island);
            }

            // An invalid response is still forwarded to OnServerResponse below; it is only logged
            // here.
            if (!response.IsValid)
            {
                Debugger.Log(string.Format("Received error from server: {0}", response.ErrorCode), Debugger.LogLevelType.Warn, gameObject);
            }
        }

        if (OnServerResponse != null)
            OnServerResponse(response);
    }

    /// <summary>
    /// Null entries are dropped, so passing no caller callback yields a one-item list. The internal
    /// handler is listed first, so client state is updated before the caller's callback runs.
    /// </summary>
    private List<Action<T>> GenerateCallbacksList<T>(params Action<T>[] callbacks) where T : BaseServerResponse
    {
        var result = new List<Action<T>>();
        foreach (var callback in callbacks)
            if (callback != null)
                result.Add(callback);
        return result;
    }

    /// <summary>
    /// Every scene load drops all subscribers to every event, while the cached player, island and
    /// economy images stay. Listeners in a newly loaded scene must subscribe again after the load.
    /// </summary>
    private void OnLevelWasLoaded(int level)
    {
        OnServerResponse = null;
        OnCompleteConnectionFailure = null;
        OnPlayerStateChanged = null;
        OnPlayerIslandChanged = null;
        OnPlayerIslandLevelChanged = null;
        OnServerChange = null;
        OnOutOfSync = null;
        OnTimeout = null;
    }
    #endregion private Methods
}
