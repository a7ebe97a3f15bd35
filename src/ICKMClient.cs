/*
 * Declares the game's server client as events plus request methods. Every request method from
 * Login to ClaimCompletedIsland takes an optional callback typed to its own response, defaulting
 * to null, so a caller may send a request without one and rely on the events instead. The events
 * separate outcomes: a general server response, player and island state changes, out-of-sync,
 * server change, timeout and complete connection failure. Properties expose the latest player,
 * island and wheel economy images, the keys and tokens, and which environment is targeted.
 */
using System;

public interface ICKMClient
{
    event Action OnServerChange;
    event Action OnOutOfSync;
	event System.Action<BaseServerResponse> OnServerResponse;
	event System.Action OnCompleteConnectionFailure;
    event System.Action<Player> OnPlayerStateChanged;
    event System.Action<PlayerIsland> OnPlayerIslandChanged;
    event System.Action OnTimeout;

    bool IsCallingWebService { get; }

    void Login(string UID, string GCI, string DeviceToken, string FBI, string FBName, string email, string[] FriendFBID, string gameVersion, string businessToken, System.Action<LoginResponse> callback = null);
    void SpinWheel(int expectedResult = -1, System.Action<SpinWheelResponse> callback = null);
    void GetStatistics(System.Action<GetStatisticsResponse> callback = null);
    void UpgradeIslandItem(IslandItemType toUpgrade, System.Action<BuildResponse> callback = null);
    void SetReferral(string referral, string deepLink, string subPublisher, System.Action<BaseServerResponse> callback = null);
    void SetPushNotifications(bool isEnabled, System.Action<BaseServerResponse> callback = null);
    void InitFacebookPurchase(string premiumItemId, System.Action<FacebookPrePurchaseResponse> callback = null);
    void GetFacebookPurchaseStatus(string purchaseRequestId, bool isLongPoll, System.Action<InAppPurchaseResponse> callback = null);
    void FinishIsland(string[] friendFBIDs = null, System.Action<FinishIslandResponse> callback = null);
    void RepairIslandItem(IslandItemType toRepair, System.Action<BuildResponse> callback = null);
    void AttackRandom(IslandItemType toAttack, System.Action<AttackResponse> callback = null);
    /// <summary>
    /// Friend targets are addressed by a long Facebook ID, while revenge targets use an int index
    /// and steals a byte index.
    /// </summary>
    void AttackFriend(long FriendFBID, IslandItemType toAttack, System.Action<AttackResponse> callback = null);
    void AttackRevenge(int RevengeIndex, IslandItemType toAttack, System.Action<AttackResponse> callback = null);
    void Steal(byte StealIndex, string[] friendFBIDs, System.Action<StealResponse> callback = null);
    void ViewRevengeIsland(int RevengeIndex, System.Action<ViewIslandResponse> callback = null);
    void ViewFriendIsland(long FriendFBID, System.Action<ViewIslandResponse> callback = null);
    void ViewTopGlobalPlayerIsland(int topPlayerIndex, System.Action<ViewIslandResponse> callback = null);
    void ViewNewsPlayerIsland(int newsIndex, System.Action<ViewIslandResponse> callback = null);
    void GetSlotMachineSpinsAmount(System.Action<GetSlotSpinsAmountResponse> callback = null);
    /// <summary>
    /// Here the callback comes first and expectedResult defaults to SlotMachineResultType.None,
    /// whose value is 100, so passing only an expected result needs a named argument.
    /// </summary>
    void SpinSlotMachine(System.Action<SlotSpinResponse> callback = null, SlotMachineResultType expectedResult = SlotMachineResultType.None);
    void OpenChest(System.Action<OpenChestResponse> callback = null);
    void HandleAppStorePurchase(string itemId, string transactionId, System.Action<InAppPurchaseResponse> callback = null);
    void HandleGoogleStorePurchase(string itemId, string receipt, string signature, System.Action<InAppPurchaseResponse> callback = null);
    /// <summary>
    /// callDelay defaults to zero and follows the optional callback.
    /// </summary>
    void GetPremiumItemInfo(string itemId, System.Action<InAppPurchaseResponse> callback = null, float callDelay = 0);
    void ChangePlayerSettings(byte newFlag, byte newAvatar, System.Action<BaseServerResponse> callback = null);
    void ChangePlayerName(string newName, byte newAvatar, System.Action<EnterNameResponse> callback = null);
    void UsePromoCode(string promoCode, System.Action<PromoCodeResponse> callback = null);
    void Cheat(System.Action<BaseServerResponse> callback = null);
    void ReceiveFullInviteBonus(System.Action<BaseServerResponse> callback = null);
    void ReceiveVideoOfferBonus(System.Action<VideoBonusClaimResponse> callback = null);
    void UpgradeCompletedIsland(byte islandIndex, System.Action<UpgradeCompleteIslandResponse> callback = null);
    void ClaimCompletedIsland(System.Action<ClaimCompleteIslandsBucketResponse> callback = null);
    
    /// <summary>
    /// Accepts any BaseServerResponse subtype; the constraint makes other types fail to compile.
    /// </summary>
    void FakeResponse<T>(T response) where T : BaseServerResponse;

    bool IsProduction { get; }
    bool IsDevelopment { get; }

    string SecretKey { get; }
    string SessionToken { get; }
    string BusinessToken { get; }

    /// <summary>
    /// The only settable property in the interface; its type is nested in CKMClient.
    /// </summary>
    CKMClient.ServerType TargetServer { get; set; }

    /// <summary>
    /// Latest player, island and wheel economy images, exposed as getters only.
    /// </summary>
    Player LatestPlayerImage { get; }
    PlayerIsland LatestPlayerIslandImage { get; }
    WheelEconomy LatestWheelEconomy { get; }

    void Reinit();
    Assets.Scripts.Web_Service.ServerCommunicator SetupDebugCommunicator();

    void ChangeToReviewServer();
}
