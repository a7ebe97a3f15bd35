/*
 * Collects gameplay, purchase and session facts into string-keyed dictionaries and fans them out
 * through four public multicast delegates to whatever analytics senders Init registers from the
 * login response's dynamic parameters. Init has to run with a non-null login response before
 * anything is sent: it wires the senders once, rebuilds SuperProperties and pushes the player's
 * profile data. On every event, OnPreEvent runs ahead of the senders and refreshes SuperProperties
 * with live balances and a per-login event counter. Many Log methods work in start and end pairs
 * through shared static fields (session, attack, steal, daily bonus, store, invite), so the start
 * call must come before the end call for durations and counters to be meaningful. Event and
 * parameter names are the enum member names taken from ToString, and attribution data is accepted
 * once after each Init.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using Assets.Scripts.Web_Service;
using MideRel;
using MideRel.Extensions;
using MideRel.Utils;
using Assets.Scripts.Web_Service.ServerObjects;
using ServerParameter = MideRel.ServerParameter;
using Facebook.MiniJSON;


/// <summary>
/// All state lives in static fields, so values persist across scenes and logins for the whole app
/// run. Only the specific Init or Log method that touches a field resets it; nothing clears the
/// class wholesale.
/// </summary>
public static class AnalyticsManager
{

    #region Constants
    public const string ORGANIC_REFERRAL_VALUE = "Mob :: Brand";
    /// <summary>
    /// InitializeUserTrackingProperties reads this key. When its value equals
    /// REFERRAL_ORGANIC_VALUE the install counts as organic, and this key is left out of the
    /// per-key referral properties pushed afterwards.
    /// </summary>
    public const string REFERRAL_ORGANIC_KEY = "af_status";
    public const string REFERRAL_ORGANIC_VALUE = "Organic";

    /// <summary>
    /// OnServerChange picks between these two: the prod key only when the client targets the
    /// production server, and the dev key for every other server.
    /// </summary>
    private const string MIXPANEL_PROD_KEY = "YOUR_MIXPANEL_PROD_TOKEN";
    private const string MIXPANEL_DEV_KEY = "YOUR_MIXPANEL_DEV_TOKEN";
    #endregion

    #region Data Type Enums

    /// <summary>
    /// Events sent with no parameter dictionary. GetEventName turns the member name into the event
    /// id with ToString, so renaming a member changes the name the senders receive.
    /// </summary>
    public enum SimpleEventType
    {
        Tutorial_Started,
        Tutorial_First_Time_On_Island,
        Tutorial_First_Time_In_Shop,
        Tutorial_First_Time_Return_To_Wheel,
        Tutorial_View_Island,
        Out_Of_Spins,
        Daily_Bonus_Open_PayTable,
        Daily_Bonus_Buy_Coins_Clicked,
        Attack_Open_Revenge_List,
        Attack_Open_Friends_List,
        Store_View_Cash_Page,
        Store_View_Spins_Page,
        Rating_User_Canceled
    }

    /// <summary>
    /// Events sent with a parameter dictionary. Names reach the senders verbatim through
    /// GetEventName, and LogSpin also uses General_Total_Spins as a prefix, producing ids such as
    /// General_Total_Spins_120.
    /// </summary>
    public enum ComplexEventType
    {
        LeaderBoard_Close,
        General_Total_Spins,
        Shop_Item_Bought,
        Shop_Item_Fixed,
        Tutorial_Enter_Name,
        Tutorial_Shop_Item_Bought,
        Tutorial_Shop_Item_Fixed,
        Out_Of_Spins_Popup_Buy_Item,
        FB_Connect_Button_Clicked,
        FB_Connect_User_Gave_Permissions,
        FB_Connect_Premissions_Canceled,
        FB_Connect_Connection_Error,
        InApp_Purchase_Popup_Opened,
        InApp_Purchase_Canceled,
        InApp_Purchase_Fail,
        InApp_Purchase_Approved,
        Daily_Bonus_Enter_Scene,
        Daily_Bonus_Exit_Scene,
        Daily_Bonus_Start_Spin,
        Daily_Bonus_Locked_Chest_Clicked,
        Attack_End,
        Attack_View_Island,
        Steal_End,
        Steal_Start,
        LeaderBoard_View_Island,
        Invite_Open,
        Invite_Close,
        Invite_Show_FB_Popup,
        Invite_FB_Invites_Sent,
        Invite_FB_Invites_Canceled,
        Other_On_Error,
        Store_Close,
        Wheel_Spin,
        Daily_Bonus_Chest_Opened,
        Popup_Opened,
        Popup_Closed,
        Attack_Start,
        Profile_Avatar_Flag_Change,
        Store_Open,
        General_End_Session,
        General_New_Session,
        General_Move_To_New_Island,
        Tutorial_Ended,
        Rating_User_Rated,
        Promo_Popup_Opened,
        Promo_Popup_Closed,
        Claim_Cash,
        Pirate_Bought,
        Incentive_Complete,
        AutoSpin_Start,
        AutoSpin_End
    }

    /// <summary>
    /// Keys for profile properties and super properties. Each one is converted with ToString before
    /// use, so the exact member spelling, including lower-case members such as name and created, is
    /// the key the senders receive.
    /// </summary>
    public enum PlayerData
    {
        name,
        PublicID,
        LatestProfile,
        TotalSessions,
        TotalInvitesSent,
        TotalSpins,
        ApplicationPlatform,
        iPhoneGeneration,
        SystemLanguage,
        OperatingSystem,
        LatestVersion,
        Profile,
        Version,
        PlayedVersions,
        Transactions,
        created,
        AvatarID,
        FlagID,
        ConnectedToFb,
        TotalStars,
        TotalDailySpins,
        TotalChestsOpened,
        TestID,
        LatestTest,
        IslandID,
        UserIslandLevel,
        PreloadConnectedToFb,
        IsOrganic,
        AdsNetwork,
        AdsReference,
        AdsDeepLink,
        AdsSubPublisher,
        CreationDate,
        IsViral,
        FriendAmount,
        CKID,
        FB_Gender,
        FB_Birthday,
        FB_Location,
        FB_ThirdPartyId,
        FB_MinAge,
        FB_MaxAge,
        NotificationsAttackStealDisabled,
        NotificationsGeneralDisabled,
        CashBalance,
        SessionNumber,
        StarBalance,
        ShieldBalance,
        PirateBalance,
        SpinsAmount,
        SpinsBalance,
        BucketBalance,
        SaleLive,
        SaleCashPackage,
        SaleSpinPackage,
        SaleButtonLive,
        SaleButtonWithTimer,
        SaleTimerLeft,
        AndroidDevice,
        UserCashRate,
        RemainingIslands,
        ads_AppsFlyerId,
        AutoSpinDisabled
    }

    /// <summary>
    /// Parameter keys for complex events, converted by GetParamName with plain ToString. OnPreEvent
    /// also writes EventNumber into SuperProperties, so it appears alongside the player data keys.
    /// </summary>
    public enum AnalyticsParams
    {
        UserPlaceInGlobalLeaderboard,
        UserPlaceInFriendsLeaderboard,
        UserPlaceInLeaderboard,
        SeenAllLists,
        InAppTrigger,
        InAppTriggerData,
        VideoOfferRequested,
        VideoOfferAvailable,
        VideoOfferComplete,
        CoinsBalance,
        DailyBonusSlotMachinePrize,
        DailyBonusChestPrize,
        EventNumber,
        IslandLevel,
        AttackIslandLevel,
        StealIslandLevel,
        IslandItemType,
        AttackItemType,
        IslandItemLevel,
        AttackItemLevel,
        IslandItemId,
        AttackItemId,
        AttackDuration,
        AttackedUserStars,
        AttackOpenFriendsList,
        AttackOpenRevengeList,
        AttackViewIsland,
        AvatarId,
        StoreItemId,
        InAppItemId,
        FbButtonId,
        Trigger,
        DailyHasFreeSpin,
        DailyCanOpenChest,
        DailyUsedFreeSpin,
        DailyOpenedChest,
        DailyIsFreeCoin,
        DailySpinButtonId,
        DailyLockedChestNumberOfDaysLeft,
        AttackedUserType,
        AttackResult,
        WasAfterDisconnection,
        UserStars,
        StealIslandId,
        StealFromCashKing,
        LeaderboardUserType,
        PlaceInLeaderboard,
        InviteButtonId,
        InviteSent,
        NumberOfInvites,
        ErrorId,
        TotalInAppItemsBought,
        SpinResult,
        DefaultAvatarChanged,
        SpinId,
        PopupType,
        Condition,
        StackTrace,
        ErrorType,
        PopupActionTaken,
        InAppItemType,
        InAppData,
        FlagId,
        StoreOpenTrigger,
        SessionLength,
        TotalSpinsInSession,
        AmountStolen,
        StolenFromFriend,
        StealDuration,
        SpinsAmount,
        TotalCashEarned,
        CashEarnedFromSlotMachine,
        CompleteIslandLevel,
        CashLeft,
        RatingValue,
        InvitedAll,
        PlayerHasName,
        InAppItemPrice,
        InAppItemOldPrice,
        InAppItemAmount,
        InAppDiscountPrecent,
        InAppFreeAmount,
        DefaultNameSkipped,
        PromoPopupId,
        PromoActionType,
        PromoTrigger,
        PromoActionTaken,
        PromoTimeInPop,
        SpinAmountStart,
        SrcScene,
        IsItemFix,
        IslandItemPrice,
        IslandAllItemsLevel,
        DefaultNameChanged,
        ShieldAmountStart,
        CashRateStart,
        PirateAmountStart,
        TotalClaimsInSession,
        TotalCashClaimed,
        ClaimAmount,
        CashBucketCapacity,
        IsBucketFullAtClaim,
        PirateIslandLevel,
        PirateLevel,
        PiratePrice,
        PirateCashRate,
        ExtraData,
        PublicID,
        TargetID,
        PromotionalExtraData,
        PredictedAmountStolen,
        StoreTriggerData,
        InAppItemSrc,
        PushNotificationId,
        AutoSpinID,
        TotalAutoSpinUsed,
        AutoSpinStopbyUser,
        ContinuousPress
    }

    /// <summary>
    /// Tells the senders how to apply a profile change. UpdatePlayerData wraps the value in a
    /// one-element array only for Union; Set, Set_Once, Add and Append pass the bare value.
    /// </summary>
    public enum PlayerDataAction
    {
        Set,
        Set_Once,
        Add,
        Append,
        Union
    }

    /// <summary>
    /// Labels for the UI element or outcome behind an action, such as buttons, popups and store
    /// pages. They are reported as their names, and Empty is LogInAppEvent's default trigger.
    /// </summary>
    public enum ExtraData
    {
        AttackScreen,
        LeaderBoard,
        Error,
        Login,
        OutOfSpinsPopup,
        AfterFacebookConnect,
        DailySpinButton,
        DailySpinHandle,
        AttackFbConnect,
        LeaderBoardFbConnect,
        PaytableFbConnect,
        SettingsFbConnect,
        ProfileFbConnect,
        ConnectToFbPopup,
        FbConnectGeneralButton,
        ProfileInviteBtn,
        NoFriendsInviteBtn,
        PopupCanceled,
        BuyCash,
        BuySpins,
        DisconnectFromFb,
        ConnectToFb,
        ResetPlayer,
        PopupClosed,
        Empty,
        SpinBar,
        Menu,
        GUI,
        PromotionalPopup,
        OpenedOfferwall,
        GotVideoLimit,
        CloseMaxReached,
        CloseNoMaxReached,
        AttackNoFacebook,
        TopMenuNoFacebook,
        Attack,
        TopMenu
    }


    #endregion

    #region Delegate Methods
    /// <summary>
    /// Every sender's event handler must match this signature. parameters stays null for simple
    /// events because LogSimpleEvent passes only the id and the flag.
    /// </summary>
    public delegate void OnEventDelegate(string eventId, bool isTimed, Dictionary<string, object> parameters = null);

    /// <summary>
    /// Stops a timed event that was started with isTimed true under the same eventId string.
    /// </summary>
    public delegate void OnStopTimingEventDelegate(string eventId, Dictionary<string, object> parameters = null);

    /// <summary>
    /// Receives one change per call: UpdatePlayerData always builds a dictionary holding a single
    /// key.
    /// </summary>
    public delegate void OnPlayerDataChangeDelegate(PlayerDataAction action, Dictionary<string, object> parameters);

    public delegate void OnPlayerTransactionDelegate(DateTime time, float price);
    #endregion

    /// <summary>
    /// Invocation list built by Init, with OnPreEvent added first and each enabled sender after it,
    /// so the super-property refresh runs before any sender. The field stays null until Init, and
    /// every invocation of it in this class is null-checked, so events logged before Init are
    /// dropped rather than queued.
    /// </summary>
    public static OnEventDelegate OnEvent = null;

    public static OnStopTimingEventDelegate OnStopTimedEvent = null;

    /// <summary>
    /// Also null before Init, so UpdatePlayerData discards profile changes made before any sender
    /// subscribes.
    /// </summary>
    public static OnPlayerDataChangeDelegate OnPlayerDataChange = null;

    public static OnPlayerTransactionDelegate OnPlayerTransaction = null;

    /// <summary>
    /// Becomes true at the end of the first Init that gets a non-null login response. It guards
    /// sender registration so later logins don't add the same senders again, and it gates
    /// attribution and referral pushes.
    /// </summary>
    private static bool _isInitialized;

    /// <summary>
    /// Makes InitializeUserTrackingProperties run once per app run; later calls return immediately
    /// even when they pass different referral data.
    /// </summary>
    private static bool _didSetUserTrackingProperties = false;

    /// <summary>
    /// _cashEarned sums every positive amount passed to AddEarnings, while the slot field sums only
    /// amounts flagged fromSlotMachine. LogSession resets both and SendEndSession reports both.
    /// </summary>
    private static int _cashEarned = 0;
    private static int _cashEarnedFromSlotinSession = 0;

    /// <summary>
    /// Raised by LogAttackOpenedFriends and LogAttackOpenedRevenge; LogAttackEnded reports and
    /// clears them, so each value covers only the current attack.
    /// </summary>
    private static bool _attackOpenFriendsList = false;
    private static bool _attackOpenRevengeList = false;

    private static string _trackingData;

    /// <summary>
    /// Counts approved in-app purchases since the store last opened: LogStoreOpen zeroes it,
    /// LogInAppEvent increments it on InApp_Purchase_Approved, and LogStoreClose reports it.
    /// </summary>
    private static int _totalInAppItemsBought = 0;

    /// <summary>
    /// Invites sent while the invite popup is open. It is zeroed on open and again after close, and
    /// only Invite_FB_Invites_Sent events increment it.
    /// </summary>
    private static int _totalInvitesSent = 0;

    /// <summary>
    /// Code outside the class can only write this. SendEndSession is the only reader, sending it as
    /// ContinuousPress, and LogSession resets it to false at the start of each session.
    /// </summary>
    public static bool IsAutoSpinContinuousPress
    {
        private get;
        set;
    }

    /// <summary>
    /// Refreshed from loginResponse.Key on every non-null Init; the same value is stored as the
    /// CKID super property.
    /// </summary>
    public static string DistinctID
    {
        get; private set;
    }

    public static string PublicIP
    {
        get; private set;
    }

    /// <summary>
    /// Kept exactly as InitializeUserTrackingProperties received it; null there means the install
    /// counts as organic.
    /// </summary>
    private static Dictionary<string, string> _referralData;

    /// <summary>
    /// Set once and never cleared in this class, so Daily_Bonus_Locked_Chest_Clicked is logged at
    /// most once per app run.
    /// </summary>
    private static bool _lockedChestClicked = false;

    /// <summary>
    /// Daily bonus visit flags. LogDailyChestOpened sets this one, LogDailySpin sets the next one
    /// for free spins only, and LogDailyBonusExit reports both and then clears them.
    /// </summary>
    private static bool _openedChest = false;

    private static bool _usedFreeSpin = false;
 
    /// <summary>
    /// Properties meant to ride along with every event. Init replaces the whole dictionary and
    /// fills it with Add; OnPreEvent overwrites the live balances through the indexer before each
    /// event. Because the field is public and assignable, code outside this class can read or
    /// replace the instance.
    /// </summary>
    public static Dictionary<string, object> SuperProperties = new Dictionary<string, object>();

    /// <summary>
    /// Set from the login island level in Init. OnPreEvent reports it and derives RemainingIslands
    /// from it; LogMoveToNewIsland does not change it.
    /// </summary>
    public static int CurrentUserIsland { get; set; }

    /// <summary>
    /// Remembered from the last FB_Connect_Button_Clicked so the later connect events of that flow
    /// (permissions given, canceled, error) report the button that started it.
    /// </summary>
    private static ExtraData _latestFbButtonType;

    /// <summary>
    /// Wall-clock time taken in LogSession; LogEndSession subtracts it to get SessionLength in
    /// whole seconds.
    /// </summary>
    private static DateTime _sessionStartDate;

    /// <summary>
    /// Incremented once per LogSpin, and reset by both LogSession and LogEndSession.
    /// </summary>
    private static int _totalSpinsInSession = 0;

    private static int _totalFriendsToInvite = 0;

    /// <summary>
    /// Spins balance captured in LogSession and reported as SpinAmountStart.
    /// </summary>
    private static int _spinsAtSessionsStart = 0;

    /// <summary>
    /// Time.time recorded by LogAttackStarted. LogAttackEnded floors the difference into
    /// AttackDuration, so a start at 12.0 and an end at 19.7 gives 7.
    /// </summary>
    private static float _timeStartedAttack;

    /// <summary>
    /// Set by LogAttackViewIsland and reported, then cleared, by LogAttackEnded.
    /// </summary>
    private static bool _attackViewIsland = false;

    /// <summary>
    /// Time.time recorded by LogStealStarted and used for the floored StealDuration in
    /// LogStealEnded.
    /// </summary>
    private static float _stealStartTime;

    private static ExtraData _storeOpenButtonId;

    /// <summary>
    /// Scene state captured when the store opens; LogStoreClose reports it as SrcScene.
    /// </summary>
    private static TransitionManager.TransitionState _storeSourceState;

    /// <summary>
    /// Starts at -1 and is replaced with the shield count in LogSession, so an end-session report
    /// showing -1 means no LogSession ran in this app run.
    /// </summary>
    private static int _shieldAmountStart = -1;

    /// <summary>
    /// Computed in InitializeUserTrackingProperties. It is true when there is no referral data, or
    /// when the organic key holds the organic value.
    /// </summary>
    private static bool _isOrganic = false;

    /// <summary>
    /// The cash rate and, on the next field, the pirate count are captured in LogSession so the
    /// end-session report can compare against the start of the session.
    /// </summary>
    private static int _cashRateStart;

    private static int _pirateAmountStart;

    /// <summary>
    /// Runs once per app run. The install counts as organic when referralData is null, or when it
    /// holds REFERRAL_ORGANIC_KEY with a value that is exactly REFERRAL_ORGANIC_VALUE under
    /// case-sensitive Equals. Profile updates go out only if Init already finished; otherwise the
    /// result is only stored, and because every later call returns at the top, this method never
    /// pushes it afterwards.
    /// </summary>
    public static void InitializeUserTrackingProperties(Dictionary<string, string> referralData)
    {
        if (_didSetUserTrackingProperties)
        {
            return;
        }

        _didSetUserTrackingProperties = true;
        _referralData = referralData;

        // A null dictionary short-circuits to organic, and that result also keeps the loop below
        // from reading a null dictionary.
        _isOrganic = _referralData == null;
        if (!_isOrganic)
        {
            // A dictionary without the key counts as non-organic; for example, one holding only a
            // campaign entry gives false.
            _isOrganic = _referralData.ContainsKey(REFERRAL_ORGANIC_KEY) &&
                         _referralData[REFERRAL_ORGANIC_KEY].Equals(REFERRAL_ORGANIC_VALUE);
        }
        if (_isInitialized)
        {
            UpdatePlayerData(PlayerData.IsOrganic.ToString(), PlayerDataAction.Set, _isOrganic);
            if (!_isOrganic)
            {
                // Each referral entry becomes its own Set profile property. The organic marker is
                // skipped because IsOrganic already carries it.
                foreach (string key in _referralData.Keys)
                {
                    if (key.Equals(REFERRAL_ORGANIC_KEY))
                    {
                        continue;
                    }
                    UpdatePlayerData(key, PlayerDataAction.Set, _referralData[key]);
                }
            }
        }
    }

    public static bool IsInitialized
    {
        get { return _isInitialized; }
    }

    /// <summary>
    /// Subscribes one sender to all four channels. Senders join in the order Init registers them,
    /// after OnPreEvent, and nothing in this class unsubscribes them.
    /// </summary>
    private static void RegisterAnalyticsSender(AbstarctAnalyticsSender toRegister)
    {
        OnEvent += toRegister.OnEvent;
        OnStopTimedEvent += toRegister.OnStopTimedEvent;

        OnPlayerDataChange += toRegister.OnPlayerDataChange;

        OnPlayerTransaction += toRegister.OnPlayerTransaction;
    }

    /// <summary>
    /// Enum arguments are sent as their names, and extraData goes in under the generic ExtraData
    /// key.
    /// </summary>
    public static void LogPromoPopupOpened(string popupId, PromotionalPopupType popupType, ImagePopup.PromotionalPopupTriggerType trigger, string extraData)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.PromoPopupId)] = popupId;
        parameters[GetParamName(AnalyticsParams.PromoActionType)] = popupType.ToString();
        parameters[GetParamName(AnalyticsParams.PromoTrigger)] = trigger.ToString();
        parameters[GetParamName(AnalyticsParams.ExtraData)] = extraData;

        LogComplexEvent(ComplexEventType.Promo_Popup_Opened, false, parameters);
    }

    /// <summary>
    /// showTime is floored to whole seconds, so 4.9 reports 4. extraData goes in under
    /// PromotionalExtraData here, a different key from the one the open event uses.
    /// </summary>
    public static void LogPromoPopupClosed(string popupId, PromotionalPopupType popupType, ImagePopup.PromotionalPopupTriggerType trigger, ImagePopup.ActionTakenType actionTaken, float showTime, string extraData)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.PromoPopupId)] = popupId;
        parameters[GetParamName(AnalyticsParams.PromoActionType)] = popupType.ToString();
        parameters[GetParamName(AnalyticsParams.PromoTrigger)] = trigger.ToString();
        parameters[GetParamName(AnalyticsParams.PromoActionTaken)] = actionTaken.ToString();
        parameters[GetParamName(AnalyticsParams.PromoTimeInPop)] = Mathf.FloorToInt(showTime);
        parameters[GetParamName(AnalyticsParams.PromotionalExtraData)] = extraData;

        LogComplexEvent(ComplexEventType.Promo_Popup_Closed, false, parameters);
    }


    /// <summary>
    /// Subscribed to the client's server-change event in the first successful Init and also called
    /// right away, so the Mixpanel token matches the current server and follows later switches.
    /// </summary>
    private static void OnServerChange()
    {
        if (CKMClient.Instance.TargetServer == StaticParameters.CK_PRODUCTION_SERVER)
        {
            Mixpanel.Token = MIXPANEL_PROD_KEY;
        }
        else
        {
            Mixpanel.Token = MIXPANEL_DEV_KEY;
        }
    }

    /// <summary>
    /// Per-login event counter. It is -1 until Init, and every Init call resets it to 0, even one
    /// that gets a null response. OnPreEvent then sends the current value as EventNumber and
    /// increments it, giving 0, 1, 2 and so on.
    /// </summary>
    private static int _sessionSequence = -1;

    /// <summary>
    /// Called with each login response. A null response only resets the event counter. The first
    /// non-null call reads the dynamic parameters to choose senders; every non-null call rebuilds
    /// SuperProperties, refreshes DistinctID and PublicIP, and pushes profile data. The initialized
    /// and attribution flags become true only at the very end, after everything above has run.
    /// </summary>
    public static void Init(LoginResponse loginResponse)
    {

        _sessionSequence = 0;
        if (loginResponse == null)
        {
            return;
        }
        if (!_isInitialized)
        {
            // Mixpanel is on by default because a missing parameter reads as "1". Any other value,
            // including "true", turns it off.
            bool mixpanelEnabled = "1".Equals(loginResponse.GetDynamicParameterByName(DynamicParameterStrings.IS_MIXPANEL_ENABLED, "1"));
            // CloudFront is enabled by any non-empty value other than "0"; a missing parameter
            // defaults to "0", which leaves it off.
            string cloudfrontCDR = loginResponse.GetDynamicParameterByName(DynamicParameterStrings.IS_CLOUDFRONT_ENABLED, "0");
            // The SQS and Kinesis settings default to null, so both stay off unless configured.
            // Kinesis needs all three values, stream, access key and secret key, to be non-empty.
            string sqsUrl = loginResponse.GetDynamicParameterByName(DynamicParameterStrings.SQS_TRACKING_URL, null);
            string kinesisStream = loginResponse.GetDynamicParameterByName(DynamicParameterStrings.KINESIS_TRACKING_STREAM, null);
            string kinesisSecretKey = loginResponse.GetDynamicParameterByName(DynamicParameterStrings.KINESIS_SECRET_KEY, null);
            string kinesisAccessKey = loginResponse.GetDynamicParameterByName(DynamicParameterStrings.KINESIS_ACCESS_KEY, null);
            // Added before any sender so it sits first in the invocation list and runs ahead of
            // every sender registered below.
            OnEvent += OnPreEvent;

            if (mixpanelEnabled)
            {
                Debugger.Log("Registering events to MixPanel");
                RegisterAnalyticsSender(new MixPanelSender());
            }

            if (!string.IsNullOrEmpty(cloudfrontCDR) && cloudfrontCDR != "0")
            {
                Debugger.Log("Registering events to CloudFront");
                RegisterAnalyticsSender(new CloudFrontSender());
            }

            if (!string.IsNullOrEmpty(sqsUrl))
            {
                Debugger.Log("Registering events to SQS to: " + sqsUrl);
                RegisterAnalyticsSender(new SQSAnalyticsSender(sqsUrl));
            }

            if (!string.IsNullOrEmpty(kinesisStream) && !string.IsNullOrEmpty(kinesisAccessKey) && !string.IsNullOrEmpty(kinesisSecretKey))
            {
                Debugger.Log(
                    string.Format("Registering events to Kinesis to stream '{0}', AK '{1}'.", kinesisStream, kinesisAccessKey));
                RegisterAnalyticsSender(new KinesisAnalyticSender(kinesisStream, kinesisAccessKey, kinesisSecretKey));
            }

            CKMClient.Instance.OnServerChange += OnServerChange;
            OnServerChange();
        }

        // A fresh dictionary on each login, so the Add calls below cannot collide with keys from
        // an earlier login. Keys added elsewhere, such as attribution data, are dropped here.
        SuperProperties = new Dictionary<string, object>();

        DistinctID = loginResponse.Key;
        PublicIP = loginResponse.IP;

        SuperProperties.Add(PlayerData.TestID.ToString(), loginResponse.TestID);
        SuperProperties.Add(PlayerData.Profile.ToString(), loginResponse.ProfileID);
        SuperProperties.Add(PlayerData.Version.ToString(), CurrentBundleVersion.UnformattedVersion);
        SuperProperties.Add(PlayerData.ApplicationPlatform.ToString(), Application.platform.ToString());
        SuperProperties.Add(PlayerData.SystemLanguage.ToString(), Application.systemLanguage.ToString());
        SuperProperties.Add(PlayerData.OperatingSystem.ToString(), SystemInfo.operatingSystem);
        SuperProperties.Add(PlayerData.ConnectedToFb.ToString(), FacebookProxy.Instance.IsLoggedIn);
        SuperProperties.Add(PlayerData.CreationDate.ToString(), Mixpanel.ParseDateTimeToString(loginResponse.CreatedDate));
        SuperProperties.Add(PlayerData.CKID.ToString(), loginResponse.Key);
        SuperProperties.Add(PlayerData.UserIslandLevel.ToString(), loginResponse.Island.Level);
        SuperProperties.Add(PlayerData.CashBalance.ToString(), CKMClient.Instance.LatestPlayerImage.Cash);
        SuperProperties.Add(PlayerData.SessionNumber.ToString(), loginResponse.SessionNumber);
        SuperProperties.Add(PlayerData.StarBalance.ToString(), CKMClient.Instance.LatestPlayerImage.RankPoints);
        // SaleLive is true for any sale type other than None. The package IDs below are added only
        // for the matching types, and CashSpins adds both.
        SuperProperties.Add(PlayerData.SaleLive.ToString(), loginResponse.PremiumStoreSaleType != PremiumStore.SaleType.None);
        if ((loginResponse.PremiumStoreSaleType == PremiumStore.SaleType.Cash) ||
            (loginResponse.PremiumStoreSaleType == PremiumStore.SaleType.CashSpins))
        {
            SuperProperties.Add(PlayerData.SaleCashPackage.ToString(), loginResponse.CashStorePremiumPackage.ID);
        }

        if ((loginResponse.PremiumStoreSaleType == PremiumStore.SaleType.Spins) ||
            (loginResponse.PremiumStoreSaleType == PremiumStore.SaleType.CashSpins))
        {
            SuperProperties.Add(PlayerData.SaleSpinPackage.ToString(), loginResponse.SpinStorePremiumPackage.ID);
        }
        // SaleButtonWithTimer is added only when promotional icon data exists, so a missing key
        // means there is no sale button, not a button without a timer.
        SuperProperties.Add(PlayerData.SaleButtonLive.ToString(), loginResponse.PromotionalIconData != null);
        if (loginResponse.PromotionalIconData != null)
        {
            SuperProperties.Add(PlayerData.SaleButtonWithTimer.ToString(), (loginResponse.PromotionalIconData.TimerEnabled));
        }

        CurrentUserIsland = loginResponse.Island.Level;

        // Facebook fields go into super properties whenever the player is logged in, even empty
        // ones; the profile pushes further down skip empty strings.
        if (FacebookProxy.Instance.IsLoggedIn)
        {
            SuperProperties.Add(PlayerData.FriendAmount.ToString(), FacebookProxy.Instance.FriendAmount);
            SuperProperties.Add(PlayerData.FB_Gender.ToString(), FacebookProxy.Instance.Gender);
            SuperProperties.Add(PlayerData.FB_Birthday.ToString(), FacebookProxy.Instance.Birthday);
            SuperProperties.Add(PlayerData.FB_Location.ToString(), FacebookProxy.Instance.Location);
            SuperProperties.Add(PlayerData.FB_ThirdPartyId.ToString(),  FacebookProxy.Instance.ThirdPartyId);
            SuperProperties.Add(PlayerData.FB_MinAge.ToString(), FacebookProxy.Instance.MinAge);
            SuperProperties.Add(PlayerData.FB_MaxAge.ToString(), FacebookProxy.Instance.MaxAge);
        }

        // IsViral is added only when true, so non-viral players simply lack the key.
        if (loginResponse.IsViral)
        {
            SuperProperties.Add(PlayerData.IsViral.ToString(), true);
        }


        bool didConnectToFacebook = GameMidLoad.DidConnectToFacebook;

        UpdatePlayerData(PlayerData.name.ToString(), PlayerDataAction.Set, loginResponse.PlayerMetaData.Name);
        // Sent with Set_Once, as are CKID and the Facebook fields below, while the remaining
        // fields use Set or Union; the senders decide how each action is applied.
        UpdatePlayerData(PlayerData.PreloadConnectedToFb.ToString(), PlayerDataAction.Set_Once, didConnectToFacebook);
        UpdatePlayerData(PlayerData.LatestTest.ToString(), PlayerDataAction.Set, loginResponse.TestID);
        UpdatePlayerData(PlayerData.LatestProfile.ToString(), PlayerDataAction.Set, loginResponse.ProfileID);
        // IslandID holds the current level here. LogMoveToNewIsland later overwrites it with the
        // completed level plus one.
        UpdatePlayerData(PlayerData.IslandID.ToString(), PlayerDataAction.Set, loginResponse.Island.Level);
        UpdatePlayerData(PlayerData.LatestVersion.ToString(), PlayerDataAction.Set, CurrentBundleVersion.UnformattedVersion);
        // The Union calls reach the senders as one-element arrays built by UpdatePlayerData, e.g.
        // ["Android"], while the Set calls pass the bare value.
        UpdatePlayerData(PlayerData.ApplicationPlatform.ToString(), PlayerDataAction.Union, Application.platform.ToString());
        UpdatePlayerData(PlayerData.SystemLanguage.ToString(), PlayerDataAction.Union, Application.systemLanguage.ToString());
        UpdatePlayerData(PlayerData.OperatingSystem.ToString(), PlayerDataAction.Union, SystemInfo.operatingSystem);
        UpdatePlayerData(PlayerData.PlayedVersions.ToString(), PlayerDataAction.Union, CurrentBundleVersion.UnformattedVersion);
        UpdatePlayerData(PlayerData.AvatarID.ToString(), PlayerDataAction.Set, loginResponse.PlayerMetaData.Avatar);
        UpdatePlayerData(PlayerData.FlagID.ToString(), PlayerDataAction.Set, loginResponse.PlayerMetaData.Flag);
        UpdatePlayerData(PlayerData.ConnectedToFb.ToString(), PlayerDataAction.Set, FacebookProxy.Instance.IsLoggedIn);
        UpdatePlayerData(PlayerData.CKID.ToString(), PlayerDataAction.Set_Once, loginResponse.Key);
        UpdatePlayerData(PlayerData.PublicID.ToString(), PlayerDataAction.Set, loginResponse.PublicID);

        if (FacebookProxy.Instance.IsLoggedIn)
        {
            UpdatePlayerData(PlayerData.FriendAmount.ToString(), PlayerDataAction.Set, FacebookProxy.Instance.FriendAmount);
            if (!string.IsNullOrEmpty(FacebookProxy.Instance.Gender))
            {
                UpdatePlayerData(PlayerData.FB_Gender.ToString(), PlayerDataAction.Set_Once, FacebookProxy.Instance.Gender);
            }
            if (!string.IsNullOrEmpty(FacebookProxy.Instance.Birthday))
            {
                UpdatePlayerData(PlayerData.FB_Birthday.ToString(), PlayerDataAction.Set_Once, FacebookProxy.Instance.Birthday);
            }
            if (!string.IsNullOrEmpty(FacebookProxy.Instance.Location))
            {
                UpdatePlayerData(PlayerData.FB_Location.ToString(), PlayerDataAction.Set_Once, FacebookProxy.Instance.Location);
            }
            if (!string.IsNullOrEmpty(FacebookProxy.Instance.ThirdPartyId))
            {
                UpdatePlayerData(PlayerData.FB_ThirdPartyId.ToString(), PlayerDataAction.Set_Once, FacebookProxy.Instance.ThirdPartyId);
            }
            if (!string.IsNullOrEmpty(FacebookProxy.Instance.MinAge))
            {
                UpdatePlayerData(PlayerData.FB_MinAge.ToString(), PlayerDataAction.Set_Once, FacebookProxy.Instance.MinAge);
            }
            if (!string.IsNullOrEmpty(FacebookProxy.Instance.MaxAge))
            {
                UpdatePlayerData(PlayerData.FB_MaxAge.ToString(), PlayerDataAction.Set_Once, FacebookProxy.Instance.MaxAge);
            }
        }

        UpdatePlayerData(PlayerData.TotalStars.ToString(), PlayerDataAction.Set, loginResponse.PlayerMetaData.RankPoints);

        // The deviceModel string is recorded under the AndroidDevice key on every platform, both
        // as a super property and as a Union profile field.
        SuperProperties.Add(PlayerData.AndroidDevice.ToString(), SystemInfo.deviceModel);
        UpdatePlayerData(PlayerData.AndroidDevice.ToString(), PlayerDataAction.Union, SystemInfo.deviceModel);

        // Set last so SetAttributionData works only on a fully built SuperProperties. Each Init
        // turns attribution back on after an earlier SetAttributionData switched it off.
        _isInitialized = true;
        CanSetAttributionData = true;
    }

    /// <summary>
    /// True after each non-null Init and false after a SetAttributionData call with non-null data,
    /// so attribution is applied at most once per login.
    /// </summary>
    public static bool CanSetAttributionData
    {
        get; private set;
    }

    /// <summary>
    /// Requires Init first and CanSetAttributionData. A null array returns without using up the
    /// permission, so a later call with real data still goes through. jellyIsOrganic is sent as
    /// IsOrganic with Set_Once, separately from InitializeUserTrackingProperties' own value. Each
    /// DynamicParameter becomes both a super property and a Set_Once profile field under its own
    /// Name.
    /// </summary>
    public static void SetAttributionData(string appsFlyerId, DynamicParameter[] attributionData, bool jellyIsOrganic)
    {
        if (!_isInitialized)
        {
            Debugger.Log("[AnalyticsManager] Analytics manager has yet to initialize, cannot sent attribution data", Debugger.LogLevelType.Error);
            return;
        }
        if (!CanSetAttributionData)
        {
            Debugger.Log("[AnalyticsManager] Analytics manager does not yet allow to set attribution data", Debugger.LogLevelType.Error);
            return;
        }

        if (attributionData == null)
        {
            return;
        }


        string id = PlayerData.IsOrganic.ToString();
        UpdatePlayerData(id, PlayerDataAction.Set_Once, jellyIsOrganic);
        SuperProperties.Add(id, jellyIsOrganic);

        string appsFlyerIdKey = PlayerData.ads_AppsFlyerId.ToString();

        // The id is recorded only when it is non-empty, both in the profile and among the super
        // properties.
        if (!string.IsNullOrEmpty(appsFlyerId))
        {
            
            UpdatePlayerData(appsFlyerIdKey, PlayerDataAction.Set_Once, appsFlyerId);
            SuperProperties.Add(appsFlyerIdKey, appsFlyerId);
        }
        
        foreach (DynamicParameter pair in attributionData)
        {             
            SuperProperties.Add(pair.Name, pair.Value);
            UpdatePlayerData(pair.Name, PlayerDataAction.Set_Once, pair.Value);
        }
        CanSetAttributionData = false;
    }




    /// <summary>
    /// Runs as the first OnEvent handler and ignores its arguments; its only job is refreshing
    /// SuperProperties. Balances are copied only while a player image exists, and pirate and bucket
    /// figures only while the cash collector exists, is enabled and is unlocked. Otherwise the
    /// previous values stay in place.
    /// </summary>
    private static void OnPreEvent(string eventId, bool isTimed, Dictionary<string, object> parameters)
    {
        // Post-increment: this event gets the current number and the next event gets one more.
        SuperProperties[AnalyticsParams.EventNumber.ToString()] = _sessionSequence++;
        if (CKMClient.Instance.LatestPlayerImage != null)
        {
            SuperProperties[PlayerData.UserIslandLevel.ToString()] = CurrentUserIsland;
            SuperProperties[PlayerData.ShieldBalance.ToString()] = CKMClient.Instance.LatestPlayerImage.Shields;
            SuperProperties[PlayerData.CashBalance.ToString()] = CKMClient.Instance.LatestPlayerImage.Cash;
            SuperProperties[PlayerData.StarBalance.ToString()] = CKMClient.Instance.LatestPlayerImage.RankPoints;
            SuperProperties[PlayerData.SpinsBalance.ToString()] = CKMClient.Instance.LatestPlayerImage.Spins;
            // Derived from CurrentUserIsland rather than the player image; with a maximum of 10
            // and island 4 the result is 6.
            SuperProperties[PlayerData.RemainingIslands.ToString()] = Island.MaxIslandLevel - CurrentUserIsland;
        }

        if (IslandCashCollector.Instance != null &&
            IslandCashCollector.Instance.IsEnabled &&
            !IslandCashCollector.Instance.IsLocked)
        {
            SuperProperties[PlayerData.PirateBalance.ToString()] = CompletedIslandsDataManager.GetTotalPirateAmount();
            SuperProperties[PlayerData.BucketBalance.ToString()] = CompletedIslandsDataManager.GetCurrentBucketCashAmount();
            SuperProperties[PlayerData.UserCashRate.ToString()] = CompletedIslandsDataManager.GetTotalCashRate();
        }

        // Reads the stored login response from the container, not the one passed to Init. The
        // value is floored seconds: RemainingSaleSeconds 3600 at realtime 100.4 gives 3499, and it
        // is set to null whenever no timer runs.
        if (LoginResponseContainer.LoginResponse.PromotionalIconData != null &&
            LoginResponseContainer.LoginResponse.PromotionalIconData.TimerEnabled)
        {
            SuperProperties[PlayerData.SaleTimerLeft.ToString()] = Mathf.FloorToInt(LoginResponseContainer.LoginResponse.RemainingSaleSeconds - Time.realtimeSinceStartup);
        }
        else
        {
            SuperProperties[PlayerData.SaleTimerLeft.ToString()] = null;
        }
    }

    /// <summary>
    /// Clears the per-visit daily bonus totals. LogDailyBonusEnter calls it so each visit's exit
    /// report starts from zero; the session slot total is left alone.
    /// </summary>
    public static void ResetDailyEarnings()
    {
        _cashEarnedFromSlotinScene = 0;
        _dailyChestEarnings = 0;
    }

    /// <summary>
    /// The scene slot total accumulates in AddEarnings, while SetChestEarningAmount overwrites the
    /// chest amount instead of adding to it.
    /// </summary>
    private static int _cashEarnedFromSlotinScene = 0;
    private static int _dailyChestEarnings = 0;

    public static void SetChestEarningAmount(int amount)
    {
        _dailyChestEarnings = amount;
    }

    /// <summary>
    /// Zero and negative amounts are ignored, so losses never lower the totals. A slot-machine
    /// amount counts toward the session slot, scene slot and overall totals: AddEarnings(50, true)
    /// followed by AddEarnings(20) leaves 50, 50 and 70.
    /// </summary>
    public static void AddEarnings(int amount, bool fromSlotMachine = false)
    {
        if (amount <= 0)
        {
            return;
        }

        if (fromSlotMachine)
        {
            _cashEarnedFromSlotinSession += amount;
            _cashEarnedFromSlotinScene += amount;
        }
        _cashEarned += amount;

    }

    /// <summary>
    /// Accepts only the two notification keys; any other PlayerData value returns without sending
    /// anything.
    /// </summary>
    public static void UpdateNotificationPrefs(PlayerData notificationType, bool status)
    {
        if (notificationType != PlayerData.NotificationsAttackStealDisabled &&
            notificationType != PlayerData.NotificationsGeneralDisabled)
        {
            return;
        }

        UpdatePlayerData(notificationType.ToString(), PlayerDataAction.Set, status);
    }

    /// <summary>
    /// Builds a one-key dictionary per call, so each profile change is a separate
    /// OnPlayerDataChange call. Union wraps the value in an object array, e.g. "Android" becomes
    /// ["Android"]. Without subscribers, as before Init, the change is dropped rather than queued.
    /// </summary>
    private static void UpdatePlayerData(string dataId, PlayerDataAction action, object value)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        if (action == PlayerDataAction.Union)
        {
            parameters[dataId] = new[] { value };
        }
        else
        {
            parameters[dataId] = value;
        }
        if (OnPlayerDataChange != null)
        {
            OnPlayerDataChange(action, parameters);
        }
    }

    public static void UpdateAutoSpinPrefs(bool isDisabled)
    {
        UpdatePlayerData(PlayerData.AutoSpinDisabled.ToString(), PlayerDataAction.Set, isDisabled);
    }

    private static void LogTransaction(DateTime time, float price)
    {
        if (OnPlayerDataChange != null)
        {
            OnPlayerTransaction(time, price);
        }
    }

    #region Simple events

    /// <summary>
    /// Sends the enum name with no parameters. isTimed true starts a timer that EndSimpleTimedEvent
    /// closes when called with the same type.
    /// </summary>
    public static void LogSimpleEvent(SimpleEventType eventType, bool isTimed = false)
    {
        string eventName = GetEventName(eventType);
        if (OnEvent != null)
        {
            OnEvent(eventName, isTimed);
        }
    }

    /// <summary>
    /// String overload for ids that are not in SimpleEventType; unlike the enum overload, isTimed
    /// has no default here.
    /// </summary>
    public static void LogSimpleEvent(string eventId, bool isTimed)
    {
        if (OnEvent != null)
        {
            OnEvent(eventId, isTimed);
        }
    }

    /// <summary>
    /// Closes the timer by name only, so it stops whatever timed event used that enum name.
    /// </summary>
    public static void EndSimpleTimedEvent(SimpleEventType eventType)
    {
        string eventName = GetEventName(eventType);
        if (OnStopTimedEvent != null)
        {
            OnStopTimedEvent(eventName);
        }
    }
    #endregion


    #region complex events
    /// <summary>
    /// String overload used by LogSpin for composed names such as General_Total_Spins_10.
    /// </summary>
    private static void LogComplexEvent(string eventId, bool isTimed, Dictionary<string, object> parameters)
    {
        if (OnEvent != null)
        {
            OnEvent(eventId, isTimed, parameters);
        }
    }

    private static void LogComplexEvent(ComplexEventType eventType, bool isTimed, Dictionary<string, object> parameters)
    {
        string eventName = GetEventName(eventType);
        if (OnEvent != null)
        {
            OnEvent(eventName, isTimed, parameters);
        }
    }

    /// <summary>
    /// Used by the close and exit logs to stop the timer their matching open call started, for
    /// example Popup_Opened from LogPopupClosed; parameters default to null.
    /// </summary>
    private static void EndComplexTimedEvent(ComplexEventType eventType, Dictionary<string, object> parameters = null)
    {
        string eventName = GetEventName(eventType);
        if (OnStopTimedEvent != null)
        {
            OnStopTimedEvent(eventName, parameters);
        }
    }
    #endregion

    /// <summary>
    /// Claim totals for one session: LogCashClaim adds to them, LogSession zeroes them and
    /// SendEndSession reports them.
    /// </summary>
    private static int _totalClaimAmount = 0;
    private static int _totalClaims = 0;

    /// <summary>
    /// Starts a session. It does nothing when the client instance is missing; otherwise it resets
    /// every per-session counter and captures the start values before sending General_New_Session,
    /// so the matching LogEndSession reports figures for this session only. It also adds 1 to
    /// TotalSessions, and expects the player image, the preloader's deep link handler and the login
    /// container to be available.
    /// </summary>
    public static void LogSession()
    {
        if (CKMClient.Instance == null)
        {
            return;
        }

        ResetRemoteAnalyticCounters();
        _totalSpinsInSession = 0;

        _shieldAmountStart = CKMClient.Instance.LatestPlayerImage.Shields;
        _cashEarnedFromSlotinSession = 0;
        _cashEarned = 0;
        _sessionStartDate = DateTime.Now;
        _spinsAtSessionsStart = CKMClient.Instance.LatestPlayerImage.Spins;
        _cashRateStart = CompletedIslandsDataManager.GetTotalCashRate();
        _pirateAmountStart = CountPirates();
        _totalClaimAmount = 0;
        _totalClaims = 0;

        IsAutoSpinContinuousPress = false;

        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.SpinsAmount)] = CKMClient.Instance.LatestPlayerImage.Spins;
        // The push notification id is attached only when the deep link handler holds a non-empty
        // id.
        string lsDeepLinkId = PreloginManager.Instance.PushNotificationDeepLinkHandler.DeepLinkNotificationData.Id;
        if (!lsDeepLinkId.IsNullOrEmpty())
        {
            parameters[GetParamName(AnalyticsParams.PushNotificationId)] = lsDeepLinkId;
        }
        
        LogComplexEvent(ComplexEventType.General_New_Session, false, parameters);
        UpdatePlayerData(PlayerData.TotalSessions.ToString(), PlayerDataAction.Add, 1);
    }

    private static void ResetRemoteAnalyticCounters()
    {
        IncentiveManager.Instance.ResetVideoAnalytics();
    }

    /// <summary>
    /// Sums the upgrade levels of islands 1 through the current level minus one. Level 4 sums
    /// islands 1, 2 and 3, and level 1 gives 0.
    /// </summary>
    private static int CountPirates()
    {
        int sum = 0;
        for (int i = 1; i < LoginResponseContainer.LoginResponse.Island.Level; i++)
        {
            sum += CompletedIslandsDataManager.GetCompletedIslandUpgradeLevel(i);
        }
        return sum;
    }

    /// <summary>
    /// The session length is whole seconds since LogSession, truncated, so 95.8 seconds gives 95.
    /// Only the spin counter is cleared here; the other session totals keep their values until the
    /// next LogSession.
    /// </summary>
    public static void LogEndSession()
    {
        SendEndSession((int)(DateTime.Now - _sessionStartDate).TotalSeconds, _totalSpinsInSession);
        _totalSpinsInSession = 0;

    }
    
    /// <summary>
    /// Combines the counters kept in this class with live values read from the slot machine and the
    /// incentive manager at the moment of the call.
    /// </summary>
    private static void SendEndSession(int totalSeconds, int totalSpinsInSession)
    {

        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.CoinsBalance)] = SlotMachine.Instance.CoinCount;
        parameters[GetParamName(AnalyticsParams.VideoOfferRequested)] = IncentiveManager.Instance.VideosRequested;
        parameters[GetParamName(AnalyticsParams.VideoOfferAvailable)] = IncentiveManager.Instance.VideosAvailable;
        parameters[GetParamName(AnalyticsParams.VideoOfferComplete)] = IncentiveManager.Instance.VideosCompleted;
        parameters[GetParamName(AnalyticsParams.SessionLength)] = totalSeconds;
        parameters[GetParamName(AnalyticsParams.TotalSpinsInSession)] = totalSpinsInSession;
        parameters[GetParamName(AnalyticsParams.TotalCashEarned)] = _cashEarned;
        parameters[GetParamName(AnalyticsParams.CashEarnedFromSlotMachine)] = _cashEarnedFromSlotinSession;
        parameters[GetParamName(AnalyticsParams.SpinAmountStart)] = _spinsAtSessionsStart;
        parameters[GetParamName(AnalyticsParams.ShieldAmountStart)] = _shieldAmountStart;
        parameters[GetParamName(AnalyticsParams.CashRateStart)] = _cashRateStart;
        parameters[GetParamName(AnalyticsParams.PirateAmountStart)] = _pirateAmountStart;
        parameters[GetParamName(AnalyticsParams.TotalClaimsInSession)] = _totalClaims;
        parameters[GetParamName(AnalyticsParams.TotalCashClaimed)] = _totalClaimAmount;
        parameters[GetParamName(AnalyticsParams.ContinuousPress)] = IsAutoSpinContinuousPress;

        LogComplexEvent(ComplexEventType.General_End_Session, false, parameters);
    }

    /// <summary>
    /// Always returns false.
    /// </summary>
    public static bool AttemptLogStoredEndSession()
    {
        return false;
    }

    public static void LogCloseGame()
    {
    }

    /// <summary>
    /// Every spin increments the session count and sets TotalSpins to spinID, but the event goes
    /// out only at milestones: every spin below 50, then each multiple of 10 below 500, then each
    /// multiple of 100. For example 37, 120 and 600 are sent, while 55 and 510 are not.
    /// </summary>
    public static void LogSpin(int spinID, WheelSegmentEconomy resultEconomy)
    {
        _totalSpinsInSession++;

        UpdatePlayerData(PlayerData.TotalSpins.ToString(), PlayerDataAction.Set, spinID);

        if (spinID >= 50 && (spinID < 500 ? spinID % 10 != 0 : spinID % 100 != 0))
        {
            return;
        }

        // The event name is the enum name plus the spin id, e.g. General_Total_Spins_120.
        string eventName = string.Format("{0}_{1}", GetEventName(ComplexEventType.General_Total_Spins), spinID);

        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.SpinResult)] = resultEconomy.ToString();
        parameters[GetParamName(AnalyticsParams.PlayerHasName)] = !string.IsNullOrEmpty(LoginResponseContainer.LoginResponse.PlayerMetaData.Name);
        LogComplexEvent(eventName, false, parameters);
    }


    /// <summary>
    /// Only inTutorial picks the event, Tutorial_Shop_Item_Bought or Shop_Item_Bought; whether the
    /// item was a repair goes in the IsItemFix parameter.
    /// </summary>
    public static void LogBuyRepairItem(int islandLevel, IslandItemType islandItemType, int islandItemLevel, string islandItemId, bool isRepair, bool inTutorial, bool isFirstTime, int amountPaid, string itemsLevel)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.IslandItemType)] = islandItemType.ToString();
        parameters[GetParamName(AnalyticsParams.IslandItemLevel)] = islandItemLevel;
        parameters[GetParamName(AnalyticsParams.IslandItemId)] = islandItemId;
        parameters[GetParamName(AnalyticsParams.IsItemFix)] = isRepair;
        parameters[GetParamName(AnalyticsParams.IslandItemPrice)] = amountPaid;
        parameters[GetParamName(AnalyticsParams.IslandAllItemsLevel)] = itemsLevel;
        var eventType1 = inTutorial ? ComplexEventType.Tutorial_Shop_Item_Bought : ComplexEventType.Shop_Item_Bought;
        LogComplexEvent(eventType1, false, parameters);
    }

    /// <summary>
    /// DefaultNameChanged is the inverse of savedDefaultName. After the event goes out, the name
    /// and avatar are also written to the profile with Set.
    /// </summary>
    public static void LogEnterName(string name, byte avatarID, bool changedDefaultAvatar, bool skippedNameEnter, bool savedDefaultName)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.AvatarId)] = avatarID;
        parameters[GetParamName(AnalyticsParams.DefaultAvatarChanged)] = changedDefaultAvatar;
        parameters[GetParamName(AnalyticsParams.DefaultNameChanged)] = !savedDefaultName;
        parameters[GetParamName(AnalyticsParams.DefaultNameSkipped)] = skippedNameEnter;
        LogComplexEvent(ComplexEventType.Tutorial_Enter_Name, false, parameters);

        UpdatePlayerData(PlayerData.name.ToString(), PlayerDataAction.Set, name);
        UpdatePlayerData(PlayerData.AvatarID.ToString(), PlayerDataAction.Set, avatarID);
    }

    public static void LogBuyItemInOutOfSpinsPopup(string storeItemId)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.StoreItemId)] = storeItemId;
        LogComplexEvent(ComplexEventType.Out_Of_Spins_Popup_Buy_Item, false, parameters);
    }

    /// <summary>
    /// Only InApp_Purchase_Approved counts toward the store's purchase total. Old price, discount
    /// and free amount are added only when positive, so with their default of 0 the keys are
    /// absent. InAppItemSrc is included only when the store has analytic data.
    /// </summary>
    public static void LogInAppEvent(AnalyticsManager.ComplexEventType eventType, string inAppItemId, InAppType inAppType, float priceTier, int itemAmount, IAPManagerBase.PurchaseTriggerType purchaseTrigger, string purchaseTriggerData, string data = "", float oldPriceTier = 0, int discountPrecent = 0, int freeAmount = 0, ExtraData trigger = ExtraData.Empty)
    {

        if (eventType == AnalyticsManager.ComplexEventType.InApp_Purchase_Approved)
        {
            _totalInAppItemsBought++;
        }

        Dictionary<string, object> parameters = new Dictionary<string, object>();
        if (PremiumStore.Instance.AnalyticData != null)
        {
            parameters[GetParamName(AnalyticsParams.InAppItemSrc)] = PremiumStore.Instance.AnalyticData.OpeningTrigger.ToString();
        }
        parameters[GetParamName(AnalyticsParams.InAppItemId)] = inAppItemId;
        parameters[GetParamName(AnalyticsParams.InAppItemType)] = inAppType.ToString();
        parameters[GetParamName(AnalyticsParams.InAppItemAmount)] = itemAmount;
        parameters[GetParamName(AnalyticsParams.InAppData)] = data;
        parameters[GetParamName(AnalyticsParams.InAppItemPrice)] = priceTier;
        parameters[GetParamName(AnalyticsParams.InAppTrigger)] = purchaseTrigger.ToString();
        parameters[GetParamName(AnalyticsParams.InAppTriggerData)] = purchaseTriggerData;
        if (oldPriceTier > 0)
        {
            parameters[GetParamName(AnalyticsParams.InAppItemOldPrice)] = oldPriceTier;
        }
        if (discountPrecent > 0)
        {
            parameters[GetParamName(AnalyticsParams.InAppDiscountPrecent)] = discountPrecent;
        }
        if (freeAmount > 0)
        {
            parameters[GetParamName(AnalyticsParams.InAppFreeAmount)] = freeAmount;
        }
       
       
        LogComplexEvent(eventType, false, parameters);
    }

    /// <summary>
    /// Only a button-click event updates the remembered button. Later events in the flow ignore
    /// their fbButtonType argument and report the last clicked button, or the first ExtraData
    /// member if none was clicked yet. ErrorId is added only when errorData is non-empty.
    /// </summary>
    public static void LogFbConnectEvent(ComplexEventType eventType, ExtraData fbButtonType, string errorData = null)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        if (eventType == ComplexEventType.FB_Connect_Button_Clicked)
        {
            _latestFbButtonType = fbButtonType;
        }

        parameters[GetParamName(AnalyticsParams.FbButtonId)] = _latestFbButtonType.ToString();
        if (!string.IsNullOrEmpty(errorData))
        {
            parameters[GetParamName(AnalyticsParams.ErrorId)] = errorData;
        }
        LogComplexEvent(eventType, false, parameters);
    }

    /// <summary>
    /// Has the same parameters as Unity's log callback and sends the condition, stack trace and log
    /// type name as one Other_On_Error event.
    /// </summary>
    public static void LogError(string condition, string stackTrace, LogType type)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.Condition)] = condition;
        parameters[GetParamName(AnalyticsParams.StackTrace)] = stackTrace;
        parameters[GetParamName(AnalyticsParams.ErrorType)] = type.ToString();
        LogComplexEvent(ComplexEventType.Other_On_Error, false, parameters);
    }

    /// <summary>
    /// Closes the Tutorial_Started timer before sending Tutorial_Ended with the cash the player has
    /// left.
    /// </summary>
    public static void LogTutorialEnded(int playersCash)
    {
        EndSimpleTimedEvent(SimpleEventType.Tutorial_Started);
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.CashLeft)] = playersCash;
        LogComplexEvent(ComplexEventType.Tutorial_Ended, false, parameters);
    }

    /// <summary>
    /// Started as a timed event. LogPopupClosed ends the timer by event name alone, not by popup
    /// type.
    /// </summary>
    public static void LogPopupOpened(MessagePopup.PopupType popupType)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.PopupType)] = popupType.ToString();
        LogComplexEvent(ComplexEventType.Popup_Opened, true, parameters);
    }

    public static void LogPopupClosed(MessagePopup.PopupType popupType, ExtraData actionTaken)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.PopupType)] = popupType.ToString();
        parameters[GetParamName(AnalyticsParams.PopupActionTaken)] = actionTaken.ToString();
        LogComplexEvent(ComplexEventType.Popup_Closed, false, parameters);
        EndComplexTimedEvent(ComplexEventType.Popup_Opened);
    }

    /// <summary>
    /// Sends the event first, then writes both ids to the profile.
    /// </summary>
    public static void LogAvatarFlagChanged(int avatarId, int flagId)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.AvatarId)] = avatarId;
        parameters[GetParamName(AnalyticsParams.FlagId)] = flagId;
        LogComplexEvent(ComplexEventType.Profile_Avatar_Flag_Change, false, parameters);

        UpdatePlayerData(PlayerData.AvatarID.ToString(), PlayerDataAction.Set, avatarId);
        UpdatePlayerData(PlayerData.FlagID.ToString(), PlayerDataAction.Set, flagId);
    }

    /// <summary>
    /// islandLevel is the island just completed, so profile IslandID becomes the next one: 3 gives
    /// 4.
    /// </summary>
    public static void LogMoveToNewIsland(int islandLevel)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.CompleteIslandLevel)] = islandLevel;
        LogComplexEvent(ComplexEventType.General_Move_To_New_Island, false, parameters);

        UpdatePlayerData(PlayerData.IslandID.ToString(), PlayerDataAction.Set, islandLevel + 1);
    }

    public static void LogRating(int rating)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.RatingValue)] = rating;
        LogComplexEvent(ComplexEventType.Rating_User_Rated, false, parameters);
    }

    public static void LogAttackOpenedFriends()
    {
        _attackOpenFriendsList = true;
    }

    public static void LogAttackOpenedRevenge()
    {
        _attackOpenRevengeList = true;
    }

    /// <summary>
    /// Resets the purchase counter and records the button and scene state the store opened from;
    /// LogStoreClose reports the counter and the source state.
    /// </summary>
    public static void LogStoreOpen(ExtraData storeButtonId)
    {
        _totalInAppItemsBought = 0;
        _storeOpenButtonId = storeButtonId;
        _storeSourceState = TransitionManager.Instance.CurrentState;
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.StoreOpenTrigger)] = storeButtonId.ToString();
    }

    /// <summary>
    /// The trigger and trigger data come from the optional analytics object, so without it only the
    /// counter and source scene are sent. It also ends the Store_Open timer by name.
    /// </summary>
    public static void LogStoreClose(PremiumStore.PremiumStoreAnalytics analyticsData = null)
    {

        Dictionary<string, object> parameters = new Dictionary<string, object>();

        if (analyticsData != null)
        {
            parameters[GetParamName(AnalyticsParams.StoreOpenTrigger)] = analyticsData.OpeningTrigger.ToString();
        }

        if (analyticsData != null && analyticsData.ExtraData != null)
        {
            parameters[GetParamName(AnalyticsParams.StoreTriggerData)] = analyticsData.ExtraData;
        }        

        parameters[GetParamName(AnalyticsParams.TotalInAppItemsBought)] = _totalInAppItemsBought;
        parameters[GetParamName(AnalyticsParams.SrcScene)] = _storeSourceState.ToString();
        LogComplexEvent(ComplexEventType.Store_Close, false, parameters);
        EndComplexTimedEvent(ComplexEventType.Store_Open);
    }

    /// <summary>
    /// Starting the timer for one page ends the other page's timer. As long as page switches go
    /// through these two methods, at most one store page is timed at a time.
    /// </summary>
    public static void LogStoreViewCashPage()
    {
        LogSimpleEvent(SimpleEventType.Store_View_Cash_Page, true);
        EndSimpleTimedEvent(SimpleEventType.Store_View_Spins_Page);
    }

    public static void LogStoreViewSpinsPage()
    {
        LogSimpleEvent(SimpleEventType.Store_View_Spins_Page, true);
        EndSimpleTimedEvent(SimpleEventType.Store_View_Cash_Page);
    }


    /// <summary>
    /// Clears the per-visit totals first, then starts a timed Daily_Bonus_Enter_Scene that
    /// LogDailyBonusExit ends.
    /// </summary>
    public static void LogDailyBonusEnter(string trigger, bool hasFreeSpin, bool canOpenChest)
    {
        ResetDailyEarnings();

        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.Trigger)] = trigger;
        parameters[GetParamName(AnalyticsParams.DailyHasFreeSpin)] = hasFreeSpin;
        parameters[GetParamName(AnalyticsParams.DailyCanOpenChest)] = canOpenChest;
        LogComplexEvent(ComplexEventType.Daily_Bonus_Enter_Scene, true, parameters);
    }

    /// <summary>
    /// Reports the per-visit flags and earnings plus the session slot total, ends the enter timer,
    /// then clears the two flags. The earnings are cleared by the next enter rather than here.
    /// </summary>
    public static void LogDailyBonusExit()
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.DailyUsedFreeSpin)] = _usedFreeSpin;
        parameters[GetParamName(AnalyticsParams.DailyOpenedChest)] = _openedChest;
        parameters[GetParamName(AnalyticsParams.DailyBonusChestPrize)] = _dailyChestEarnings;
        parameters[GetParamName(AnalyticsParams.DailyBonusSlotMachinePrize)] = _cashEarnedFromSlotinScene;
        parameters[GetParamName(AnalyticsParams.CashEarnedFromSlotMachine)] = _cashEarnedFromSlotinSession;
        LogComplexEvent(ComplexEventType.Daily_Bonus_Exit_Scene, true, parameters);
        EndComplexTimedEvent(ComplexEventType.Daily_Bonus_Enter_Scene);

        _openedChest = false;
        _usedFreeSpin = false;
    }

    /// <summary>
    /// Only free spins set the visit flag, but every spin adds one to TotalDailySpins.
    /// </summary>
    public static void LogDailySpin(ExtraData spinActionBtn, bool isFreeSpin)
    {
        if (isFreeSpin)
        {
            _usedFreeSpin = true;
        }
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.DailySpinButtonId)] = spinActionBtn.ToString();
        parameters[GetParamName(AnalyticsParams.DailyIsFreeCoin)] = isFreeSpin;
        LogComplexEvent(ComplexEventType.Daily_Bonus_Start_Spin, false, parameters);

        UpdatePlayerData(PlayerData.TotalDailySpins.ToString(), PlayerDataAction.Add, 1);
    }

    /// <summary>
    /// Logged only on the first click in the app run, whatever the number of days left.
    /// </summary>
    public static void LogDailyLockedChestClicked(int numberOfDaysLeft)
    {
        if (!_lockedChestClicked)
        {
            _lockedChestClicked = true;

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters[GetParamName(AnalyticsParams.DailyLockedChestNumberOfDaysLeft)] = numberOfDaysLeft;
            LogComplexEvent(ComplexEventType.Daily_Bonus_Locked_Chest_Clicked, false, parameters);
        }
    }

    /// <summary>
    /// Marks the chest as opened for the exit report and adds one to the profile's
    /// TotalChestsOpened.
    /// </summary>
    public static void LogDailyChestOpened(int wonAmount)
    {
        _openedChest = true;

        Dictionary<string, object> parameters = new Dictionary<string, object>();
        LogComplexEvent(ComplexEventType.Daily_Bonus_Chest_Opened, false, parameters);

        UpdatePlayerData(PlayerData.TotalChestsOpened.ToString(), PlayerDataAction.Add, 1);
    }

    /// <summary>
    /// Records the start time that LogAttackEnded uses for AttackDuration.
    /// </summary>
    public static void LogAttackStarted(bool wasAfterDisconnection)
    {
        _timeStartedAttack = Time.time;
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.WasAfterDisconnection)] = wasAfterDisconnection;
    }

    /// <summary>
    /// The duration is floored seconds since the last LogAttackStarted; if none ran, it counts from
    /// time 0. The three attack flags are read and reset in place, so they describe only activity
    /// since the previous attack end.
    /// </summary>
    public static void LogAttackEnded(SimplePlayer attackedUser, AttackResult attackResult, int islandLevel, IslandItemType islandItemType, int islandItemLevel, string islandItemId, bool wasAfterDisconnection, string victimPublicId)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.AttackDuration)] = Mathf.FloorToInt(Time.time - _timeStartedAttack);
        parameters[GetParamName(AnalyticsParams.AttackedUserStars)] = attackedUser.RankPoints;
        parameters[GetParamName(AnalyticsParams.AttackedUserType)] = attackedUser.PlayerType.ToString();
        parameters[GetParamName(AnalyticsParams.AttackResult)] = attackResult.ToString();
        parameters[GetParamName(AnalyticsParams.AttackIslandLevel)] = islandLevel;
        parameters[GetParamName(AnalyticsParams.AttackItemType)] = islandItemType.ToString();
        parameters[GetParamName(AnalyticsParams.AttackItemLevel)] = islandItemLevel;
        parameters[GetParamName(AnalyticsParams.AttackItemId)] = islandItemId;
        parameters[GetParamName(AnalyticsParams.WasAfterDisconnection)] = wasAfterDisconnection;
        parameters[GetParamName(AnalyticsParams.AttackOpenFriendsList)] = _attackOpenFriendsList;
        _attackOpenFriendsList = false;
        parameters[GetParamName(AnalyticsParams.AttackOpenRevengeList)] = _attackOpenRevengeList;
        _attackOpenRevengeList = false;
        parameters[GetParamName(AnalyticsParams.AttackViewIsland)] = _attackViewIsland;
        _attackViewIsland = false;
        parameters[GetParamName(AnalyticsParams.TargetID)] = victimPublicId;
        LogComplexEvent(ComplexEventType.Attack_End, false, parameters);
    }

    public static void LogAttackViewIsland()
    {
        _attackViewIsland = true;
    }

    /// <summary>
    /// Records Time.time for the StealDuration that LogStealEnded reports.
    /// </summary>
    public static void LogStealStarted(bool wasAfterDisconnection)
    {
        _stealStartTime = Time.time;

        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.WasAfterDisconnection)] = wasAfterDisconnection;
    }

    /// <summary>
    /// The duration floors the time since LogStealStarted. The method also ends the Steal_Start
    /// timer by name after sending Steal_End.
    /// </summary>
    public static void LogStealEnded(int stealIslandId, int islandLevel, bool isCashKing, bool wasAfterDisconnection, int stealAmount, bool isFriend, string victimPublicId, int predictedAmount)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.StealIslandId)] = stealIslandId;
        parameters[GetParamName(AnalyticsParams.StealIslandLevel)] = islandLevel;
        parameters[GetParamName(AnalyticsParams.StealFromCashKing)] = isCashKing;
        parameters[GetParamName(AnalyticsParams.WasAfterDisconnection)] = wasAfterDisconnection;
        parameters[GetParamName(AnalyticsParams.AmountStolen)] = stealAmount;
        parameters[GetParamName(AnalyticsParams.StolenFromFriend)] = isFriend;
        parameters[GetParamName(AnalyticsParams.StealDuration)] = Mathf.FloorToInt(Time.time - _stealStartTime);
        parameters[GetParamName(AnalyticsParams.TargetID)] = victimPublicId;
        parameters[GetParamName(AnalyticsParams.PredictedAmountStolen)] = predictedAmount;
        LogComplexEvent(ComplexEventType.Steal_End, false, parameters);
        EndComplexTimedEvent(ComplexEventType.Steal_Start);
    }

    /// <summary>
    /// Places of 0 or less are left out, so a missing key means the player had no valid place in
    /// that list.
    /// </summary>
    public static void LogLeaderboardClose(int placeInGlobalLeaderboard, int placeInFriendsLeaderboard, bool seenAllLists)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>(3);
        if (placeInGlobalLeaderboard > 0)
        {
            parameters[GetParamName(AnalyticsParams.UserPlaceInGlobalLeaderboard)] = placeInGlobalLeaderboard;
        }

        if (placeInFriendsLeaderboard > 0)
        {
            parameters[GetParamName(AnalyticsParams.UserPlaceInFriendsLeaderboard)] = placeInFriendsLeaderboard;
        }
        parameters[GetParamName(AnalyticsParams.SeenAllLists)] = seenAllLists;
        LogComplexEvent(ComplexEventType.LeaderBoard_Close, false, parameters);
    }

    /// <summary>
    /// The player's own place is added only when positive, while the viewed player's place and
    /// stars are always sent.
    /// </summary>
    public static void LogLeaderboardViewIsland(SimplePlayer.SimplePlayerType leaderboardUserType, int userStars, int placeInLeaderboard, int usersPlaceInLeaderboards)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>(3);
        parameters[GetParamName(AnalyticsParams.LeaderboardUserType)] = leaderboardUserType.ToString();
        if (usersPlaceInLeaderboards > 0)
        {
            parameters[GetParamName(AnalyticsParams.UserPlaceInLeaderboard)] = usersPlaceInLeaderboards;
        }
        parameters[GetParamName(AnalyticsParams.UserStars)] = userStars;
        parameters[GetParamName(AnalyticsParams.PlaceInLeaderboard)] = placeInLeaderboard;
        LogComplexEvent(ComplexEventType.LeaderBoard_View_Island, false, parameters);
    }

    /// <summary>
    /// Zeroes the invite counter and starts a timed Invite_Open.
    /// </summary>
    public static void LogInvitePopupOpened(ExtraData inviteButtonId)
    {
        _totalInvitesSent = 0;
        Dictionary<string, object> parameters = new Dictionary<string, object>(1);
        parameters[GetParamName(AnalyticsParams.InviteButtonId)] = inviteButtonId.ToString();
        LogComplexEvent(ComplexEventType.Invite_Open, true, parameters);
    }

    /// <summary>
    /// InviteSent is derived from the counter, so 3 invites give true and 3, and 0 gives false and
    /// 0. The counter is zeroed afterwards.
    /// </summary>
    public static void LogInvitePopupClosed(bool invitedAll, ExtraData buttonUsedToOpenPopup)
    {
        // if we sent an invite, _totalInvitesSent was set to a non - zero value
        // else, _totalInvitesSent = 0
        Dictionary<string, object> parameters = new Dictionary<string, object>(3);
        parameters[GetParamName(AnalyticsParams.InviteSent)] = _totalInvitesSent > 0;
        parameters[GetParamName(AnalyticsParams.InviteButtonId)] = buttonUsedToOpenPopup.ToString();
        parameters[GetParamName(AnalyticsParams.NumberOfInvites)] = _totalInvitesSent;
        parameters[GetParamName(AnalyticsParams.InvitedAll)] = invitedAll;
        LogComplexEvent(ComplexEventType.Invite_Close, true, parameters);
        _totalInvitesSent = 0;
    }

    /// <summary>
    /// Only Invite_FB_Invites_Sent adds to the popup counter and to the profile's TotalInvitesSent;
    /// other event types only report numberOfInvites.
    /// </summary>
    public static void LogInviteFbAction(ComplexEventType eventType, int numberOfInvites, ExtraData buttonUsedToOpenPopup)
    {
        if (eventType == ComplexEventType.Invite_FB_Invites_Sent)
        {
            _totalInvitesSent += numberOfInvites;
            UpdatePlayerData(PlayerData.TotalInvitesSent.ToString(), PlayerDataAction.Add, numberOfInvites);
        }
        Dictionary<string, object> parameters = new Dictionary<string, object>(1);
        parameters[GetParamName(AnalyticsParams.NumberOfInvites)] = numberOfInvites;
        parameters[GetParamName(AnalyticsParams.InviteButtonId)] = buttonUsedToOpenPopup.ToString();
        LogComplexEvent(eventType, true, parameters);
    }

    /// <summary>
    /// Parameter and event names are the enum member names, so the enums double as the schema the
    /// senders see.
    /// </summary>
    private static string GetParamName(AnalyticsParams paramId)
    {
        return paramId.ToString();
    }

    private static string GetEventName(SimpleEventType eventId)
    {
        return eventId.ToString();
    }

    private static string GetEventName(ComplexEventType eventId)
    {
        return eventId.ToString();
    }
    /// <summary>
    /// IsBucketFullAtClaim uses exact equality: a claim of 500 with capacity 500 is true, and 499
    /// is false.
    /// </summary>
    public static void LogCashClaim(int claimAmount, int maxCapacity)
    {
        _totalClaimAmount += claimAmount;
        _totalClaims += 1;

        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.ClaimAmount)] = claimAmount;
        parameters[GetParamName(AnalyticsParams.CashBucketCapacity)] = maxCapacity;
        parameters[GetParamName(AnalyticsParams.IsBucketFullAtClaim)] = claimAmount == maxCapacity;
        LogComplexEvent(ComplexEventType.Claim_Cash, false, parameters);
    }

    public static void LogPirateBought(int islandLevel, int pirateLevel, int piratePrice, int pirateCashRate)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.PirateIslandLevel)] = islandLevel;
        parameters[GetParamName(AnalyticsParams.PirateLevel)] = pirateLevel;
        parameters[GetParamName(AnalyticsParams.PiratePrice)] = piratePrice;
        parameters[GetParamName(AnalyticsParams.PirateCashRate)] = pirateCashRate;
        LogComplexEvent(ComplexEventType.Pirate_Bought, false, parameters);
    }

    /// <summary>
    /// Each reward type name becomes its own key holding the amount. A repeated type keeps its last
    /// amount, and a null array still sends the event, with no parameters.
    /// </summary>
    public static void LogIncentiveRewards(CashKingDuple[] rewardDuples)
    {
        var parameters = new Dictionary<string, object>();
        if (rewardDuples != null)
        {
            foreach (var duple in rewardDuples)
            {
                parameters[duple.Type.ToString()] = duple.Amount;
            }
        }
        LogComplexEvent(ComplexEventType.Incentive_Complete, false, parameters);
    }

    /// <summary>
    /// Spin-only overload keyed by the Spins type name, the same key shape the array overload
    /// produces for a spins reward.
    /// </summary>
    public static void LogIncentiveRewards(int spinAwards)
    {
        var parameters = new Dictionary<string, object>();
        parameters[InAppType.Spins.ToString()] = spinAwards;
        
        LogComplexEvent(ComplexEventType.Incentive_Complete, false, parameters);
    }

    /// <summary>
    /// Keys are built with AnalyticsParams.ToString directly, the same result GetParamName gives.
    /// </summary>
    public static void LogAutoSpinStart(int autoSpinId)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters[AnalyticsParams.AutoSpinID.ToString()] = autoSpinId;
        LogComplexEvent(ComplexEventType.AutoSpin_Start, false, parameters);
    }
    /// <summary>
    /// Carries the same autoSpinId as LogAutoSpinStart so the start and end events can be matched.
    /// </summary>
    public static void LogAutoSpinEnd(int autoSpinId, int totalAutoSpinUsed, bool isStopedByUser)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters[AnalyticsParams.AutoSpinID.ToString()] = autoSpinId;
        parameters[AnalyticsParams.TotalAutoSpinUsed.ToString()] = totalAutoSpinUsed;
        parameters[AnalyticsParams.AutoSpinStopbyUser.ToString()] = isStopedByUser;
        LogComplexEvent(ComplexEventType.AutoSpin_End, false, parameters);
    }
}
