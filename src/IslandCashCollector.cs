/*
 * Tracks the gold bucket that completed islands fill, buys pirates on completed islands and claims
 * the bucket, each through a CKMClient request and callback. Awake reads whether the feature is
 * enabled. Start decides the lock from owned pirates and the unlock level. Initialize then hooks
 * player state and spin events and starts a once-per-second UpdateContinuousData tick, which
 * refreshes amount and capacity from CompletedIslandsDataManager and raises the gold events. The
 * purchase and claim callbacks write the server's bucket amount back into
 * CompletedIslandsDataManager before raising their success events.
 */
using System;
using Assets.Scripts.Web_Service;
using MideRel;
using MideRel.Logs;
using UnityEngine;

public class IslandCashCollector : JellySingleton<IslandCashCollector, IslandCashCollector>
{
    /// <summary>
    /// Gold must exceed this amount before CanClaim is true; the new modifier hides any inherited
    /// member of the same name.
    /// </summary>
    private new const int CLAIM_THRESHOLD = 100;
    public event Action<float> UpdateGoldPercentage;
    public event Action<int> UpdateGoldAmount;
    public event Action PurchasedPirateSuccess;
    public event Action PurchasedPirateFail;
    public event Action<int> ClaimGoldSuccess;
    public event Action<bool> ChangedLockState;
    public event Action<bool> GoldPassedClaimThreshold;
    public event Action ReachedMaxGoldCapacity;

    public bool IsEnabled { get; private set; }
    public bool IsLocked { get; private set; }
    public int LockLevel { get; private set; }
    public bool RanStart { get; private set; }
    public int BucketLevel { get { return 1; } }

    public bool HasMaxGold
    {
        get
        {
            // Refreshes amount and capacity first, so the answer reflects
            // CompletedIslandsDataManager now rather than the last tick; only an exact match with
            // capacity counts as full.
            UpdateGoldData();
            return CurrentGoldAmount == _currentGoldCapacity;
        }
    }

    /// <summary>
    /// Strictly greater, so 100 gold cannot be claimed and 101 can.
    /// </summary>
    public bool CanClaim { get { return CurrentGoldAmount > CLAIM_THRESHOLD; } }

    public float GoldPercentage
    {
        get
        {
            // A zero capacity, as before the first UpdateGoldData, yields 0 instead of dividing by
            // zero; otherwise 50 of 200, for example, gives 0.25.
            if (_currentGoldCapacity == 0)
                return 0;

            return (float)CurrentGoldAmount / _currentGoldCapacity;
        }
    }

    public int CurrentGoldAmount { get { return _currentGoldAmount; } }

    private int _currentGoldAmount;
    private int _currentGoldCapacity;
    private int _islandLevel;
    private bool _isInit;
    /// <summary>
    /// Set by ClaimGold and cleared at the start of OnClaimedCompletedIsland, so only one claim
    /// request is outstanding.
    /// </summary>
    private bool _waitingForServerResponse = false;
    /// <summary>
    /// This flag and the next make the threshold and max-capacity events fire once per fill;
    /// OnClaimedCompletedIsland re-arms them.
    /// </summary>
    private bool _didFireClaimThresholdEvent = false;
    private bool _didFireReachedMaxGoldEvent = false;

    ////////////////////////
    // Gold Rate Functions
    ////////////////////////
    public int GetRelativeGoldRate(int islandIndex, int islandUpgradeLevel)
    {
        // The index is cast to byte, so only values 0 to 255 pass through unchanged.
        return CompletedIslandsDataManager.GetRelativeProductionRate((byte)islandIndex, islandUpgradeLevel);
    }

    public int GetTotalHourlyGoldRate()
    {
        return CompletedIslandsDataManager.GetTotalCashRate();
    }

    public int GetTotalDailyGoldRate()
    {
        // Hourly rate times 24; for example, 150 an hour gives 3,600 a day.
        return GetTotalHourlyGoldRate() * 24;
    }

    public int GetIslandHourlyGoldRate(int islandIndex, int islandUpgradeLevel)
    {
        return CompletedIslandsDataManager.GetIslandProductionRate((byte)islandIndex, islandUpgradeLevel);
    }

    public int GetIslandDailyGoldRate(int islandIndex, int islandUpgradeLevel)
    {
        return GetIslandHourlyGoldRate(islandIndex, islandUpgradeLevel) * 24;
    }

    public int GetPirateAmount(int islandIndex)
    {
        // The completed island's upgrade level serves as its count of pirates.
        return CompletedIslandsDataManager.GetCompletedIslandUpgradeLevel(islandIndex);
    }

    public int GetGoldCapacity()
    {
        return CompletedIslandsDataManager.GetAbsoluteMaxBucketCap();
    }

    public int GetNextPiratePrice(int islandIndex, int islandUpgradeLevel)
    {
        return CompletedIslandsDataManager.GetUpgradePrice(islandIndex, islandUpgradeLevel);
    }

    public void TryUpgradeIsland(int islandLevel)
    {
        // Kept for the response callback, which reads it; a second call before the response
        // arrives replaces it.
        _islandLevel = islandLevel;

        CKMClient.Instance.UpgradeCompletedIsland((byte)islandLevel, OnUpgradeCompletedIslandResponse);

        try
        {
            JellyServiceLocator.TraceLogManager.WriteEntry(string.Format("Going to purchase pirate. Cash before purchase: {0}", CKMClient.Instance.LatestPlayerImage.Cash), "Main");
        }
        catch (Exception e)
        {
        }
    }

    private void OnUpgradeCompletedIslandResponse(UpgradeCompleteIslandResponse upgradeCompleteIslandResponse)
    {
        // The local named islandLevel holds the price of the pirate just requested:
        // GetPirateAmount is read before RegisterCompletedIslandLevelUp runs, so +1 names that
        // pirate.
        int islandLevel = GetNextPiratePrice(_islandLevel, GetPirateAmount(_islandLevel) + 1);
        // Difference between price and current cash passed to ShopManager; for example, price
        // 5,000 with 3,000 cash gives 2,000, and it is negative when cash exceeds the price.
        int amount = islandLevel - CKMClient.Instance.LatestPlayerImage.Cash;
        if (ShopManager.Instance.CheckPurchaseResponse(upgradeCompleteIslandResponse, amount))
        {
            // The server's bucket amount is stored before the level-up is registered and listeners
            // are told.
            CompletedIslandsDataManager.UpdateServerCashBucketAmount(upgradeCompleteIslandResponse.CurrentBucketCashAmount);
            CompletedIslandsDataManager.RegisterCompletedIslandLevelUp((byte)_islandLevel);
            UserTrackingManager.Instance.ReportPirateBought();

            if (PurchasedPirateSuccess != null)
                PurchasedPirateSuccess();

            try
            {
                // A response without Island is logged as level 1.
                int level = upgradeCompleteIslandResponse.Island == null ? 1 : upgradeCompleteIslandResponse.Island.Level;
                JellyServiceLocator.TraceLogManager.WriteEntry(string.Format("Purchased pirate: Island: {0}, Cash after purchase: {1}", level, upgradeCompleteIslandResponse.PlayerState.Cash), "Main");
            }
            catch (Exception exception)
            {
                JalsaVio.Log("Error while trying to write a tracelog: " + exception.Message, JalsaVio.LogLevelType.Error);
            }

        }
        else if (PurchasedPirateFail != null)
        {
            PurchasedPirateFail();
            JellyServiceLocator.TraceLogManager.WriteEntry("Failed to purchase pirate", "Main");
        }
    }

    /////////////////////////////////
    // Init and Monobehaviors
    /////////////////////////////////
    private void Awake()
    {
        // A missing login response, or a parameter of "0" (also the default when absent), leaves
        // the feature disabled.
        IsEnabled = LoginResponseContainer.LoginResponse != null && LoginResponseContainer.LoginResponse.GetDynamicParameterByName(DynamicParameterStrings.IS_COMPLETED_ISLANDS_ENABLED, "0") != "0";
    }

    private void Start()
    {
        // Set before the early returns, so it is true even when the feature stays off.
        RanStart = true;

        if (!GameManager.Instance.IsInit)
            return;

        if (!IsEnabled)
            return;

        IsLocked = CheckFeatureLock();
        // Subscribed even while locked, so reaching a higher island can unlock and initialize
        // later.
        IslandManager.Instance.OnReachedNewIsland += OnReachedNewIsland;

        if (ChangedLockState != null)
            ChangedLockState(IsLocked);

        if (!IsLocked)
            Initialize();
    }

    private bool CheckFeatureLock()
    {

        // Owning any pirate unlocks the feature outright with LockLevel 0.
        if (CompletedIslandsDataManager.GetTotalPirateAmount() > 0)
        {
            LockLevel = 0;
            return false;
        }

        int level = Convert.ToInt32(LoginResponseContainer.LoginResponse.GetDynamicParameterByName(DynamicParameterStrings.COMPLETED_ISLAND_UNLOCK_LEVEL, "0"));

        // The saved lock level can only fall: a negative saved value or a lower server value
        // replaces it. For example, saved 5 with server 3 gives 3, while saved 3 with server 5
        // keeps 3.
        if (SaveManager.SavedCompletedIslandsLockLevel < 0 || level < SaveManager.SavedCompletedIslandsLockLevel)
        {
            LockLevel = SaveManager.SavedCompletedIslandsLockLevel = level;
        }
        else
        {
            LockLevel = SaveManager.SavedCompletedIslandsLockLevel;
        }

        // Locked while the player's island level is at or below LockLevel; LockLevel 3 locks level
        // 3 and unlocks level 4.
        return IslandManager.Instance.PlayerIsland.CurrentLevel <= LockLevel;
    }

    private void Initialize()
    {
        // Runs once, although Start and OnReachedNewIsland both call it.
        if (_isInit)
            return;

        _isInit = true;
        IsLocked = false;
        CKMClient.Instance.OnPlayerStateChanged += OnPlayerStateChanged;
        Wheel.Instance.OnFinishSpin += OnFinishSpin;
        SlotMachine.Instance.OnFinishSpin += OnFinishSlotSpin;
        // First tick runs immediately, then every second; PauseContinuousUpdates restarts this
        // schedule.
        InvokeRepeating("UpdateContinuousData", 0, 1);
    }

    private void UpdateContinuousData()
    {
        UpdateGoldData();

        // The flag is set only when a listener exists, so with no listener attached the event
        // stays armed.
        if (!_didFireClaimThresholdEvent && CanClaim && GoldPassedClaimThreshold != null)
        {
            _didFireClaimThresholdEvent = true;
            GoldPassedClaimThreshold(true);
        }

        if (UpdateGoldAmount != null)
            UpdateGoldAmount(CurrentGoldAmount);

        if (UpdateGoldPercentage != null)
            UpdateGoldPercentage(GoldPercentage);

        // Requires exact equality with capacity, so an amount above capacity does not trigger it.
        if (!_didFireReachedMaxGoldEvent && CurrentGoldAmount == _currentGoldCapacity && ReachedMaxGoldCapacity != null)
        {
            _didFireReachedMaxGoldEvent = true;
            ReachedMaxGoldCapacity();
        }
    }

    public void UpdateGoldData()
    {
        _currentGoldAmount = CompletedIslandsDataManager.GetCurrentBucketCashAmount();
        _currentGoldCapacity = CompletedIslandsDataManager.GetAbsoluteMaxBucketCap();

        // While gold is not claimable this fires false on every call, including each second from
        // UpdateContinuousData and on each HasMaxGold read.
        if (!CanClaim && GoldPassedClaimThreshold != null)
            GoldPassedClaimThreshold(false);
    }

    public void ClaimGold()
    {
        // Ignores further calls while a claim request is in flight.
        if (_waitingForServerResponse)
            return;

        _waitingForServerResponse = true;

        CKMClient.Instance.ClaimCompletedIsland(OnClaimedCompletedIsland);
    }

    public int GetAffordablePirateAmount(int currentIslandLevel)
    {
        if (IsLocked)
            return 0;

        int amount = 0;

        // Checks islands 1 up to currentIslandLevel - 1; level 4, for example, checks 1, 2 and 3.
        for (int index = 1; index < currentIslandLevel; index++)
        {
            int pirateLevel = GetPirateAmount(index);
            // Only islands with 0 to 4 pirates have a next pirate, and its price must be strictly
            // below cash, so a price equal to cash is not counted.
            if (pirateLevel < 5 && pirateLevel >= 0)
            {
                int pirateCost = GetNextPiratePrice(index, pirateLevel + 1);
                if (pirateCost < CKMClient.Instance.LatestPlayerImage.Cash)
                    amount++;
            }
        }

        return amount;
    }

    private void OnClaimedCompletedIsland(ClaimCompleteIslandsBucketResponse claimCompleteIslandsBucketResponse)
    {
        // Cleared before any failure return, so a failed claim can be retried.
        _waitingForServerResponse = false;
        ClaimMenu.Instance.ResetClaimButton();

        if (claimCompleteIslandsBucketResponse.IsConnectionFailure)
        {
            GUIManager.Instance.ShowSimpleTextPopup(SimpleTextPopup.MessageTextType.ConnectionFailure);
            return;
        }

        if (!claimCompleteIslandsBucketResponse.IsValid)
        {
            GUIManager.Instance.ShowSimpleTextPopup(SimpleTextPopup.MessageTextType.ServerError);
            return;
        }

        // The server's new bucket amount replaces the local one before analytics, sound and
        // listeners run.
        CompletedIslandsDataManager.UpdateServerCashBucketAmount(claimCompleteIslandsBucketResponse.NewBucketAmount);
        AnalyticsManager.LogCashClaim(claimCompleteIslandsBucketResponse.ClaimAmount, GetGoldCapacity());
        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.DailyCoinsDrop, false);

        if (ClaimGoldSuccess != null)
            ClaimGoldSuccess(claimCompleteIslandsBucketResponse.ClaimAmount);

        // Reset Flags and Events
        if (GoldPassedClaimThreshold != null)
        {
            // Tells listeners the bucket is below threshold again and re-arms both once-only
            // events for the next fill; this happens only when GoldPassedClaimThreshold has a
            // listener.
            GoldPassedClaimThreshold(false);
            _didFireClaimThresholdEvent = false;
            _didFireReachedMaxGoldEvent = false;
        }

        try
        {
            JellyServiceLocator.TraceLogManager.WriteEntry("Claimed Completed Island Bucket gold: " + claimCompleteIslandsBucketResponse.ClaimAmount, "Main");
        }
        catch (Exception exception)
        {
            JalsaVio.Log("Error while trying to write a tracelog: " + exception.Message, JalsaVio.LogLevelType.Error);
        }
    }

    public void PauseContinuousUpdates(float pauseTime)
    {
        // Restarts the tick so that the next update runs after pauseTime seconds, then every
        // second.
        CancelInvoke("UpdateContinuousData");
        InvokeRepeating("UpdateContinuousData", pauseTime, 1);
    }

    public void UpdateNotifications(int currentIslandLevel)
    {
        if (!IsEnabled || IsLocked)
            return;

        // Sets the map counter to the number of affordable pirates and refreshes the side menu
        // total.
        SideMenu.Instance.MapCounter.SetNotifications(GetAffordablePirateAmount(currentIslandLevel));
        SideMenu.Instance.RecalcTotalNotifications();
    }

    
    private void OnPlayerStateChanged(Player player)
    {
        // Records whether the wheel or slot machine is mid-spin; if either is, the notification
        // refresh waits for the matching finish event.
        _needUpdateAfterSpin = Wheel.Instance.WheelButton.IsSpinning;
        _needUpdateAfterSlotSpin = SlotMachine.Instance.IsSpinning;

        if(!_needUpdateAfterSpin && !_needUpdateAfterSlotSpin)
            UpdateNotifications(IslandManager.Instance.PlayerIsland.CurrentLevel);
    }

    [SerializeField]
    private bool _needUpdateAfterSpin = false;
    [SerializeField]
    private bool _needUpdateAfterSlotSpin = false;
    
    private void OnFinishSlotSpin()
    {
        // Refreshes only if a player state change arrived while the slot machine was spinning.
        if (_needUpdateAfterSlotSpin)
            UpdateNotifications(IslandManager.Instance.PlayerIsland.CurrentLevel);
    }

    private void OnFinishSpin(WheelSegmentEconomy resultEconomy)
    {
        // Refreshes only if a player state change arrived while the wheel was spinning.
        if (_needUpdateAfterSpin)
            UpdateNotifications(IslandManager.Instance.PlayerIsland.CurrentLevel);
    }

    private void OnReachedNewIsland(int islandLevel)
    {
        // Unlock Gold Bar if we've reached lock level
        if (islandLevel > LockLevel)
        {
            // Captured before Initialize clears IsLocked, so ChangedLockState fires only on an
            // actual unlock.
            bool wasLocked = IsLocked;
            Initialize();
            if (wasLocked && ChangedLockState != null)
                ChangedLockState(IsLocked);
        }
        else
            return;
        // Reached only above LockLevel; lower levels return without refreshing.
        UpdateNotifications(islandLevel);
    }

    private void OnClaimBarFinishedLerp()
    {
    }

    public override void Init()
    {
    }
}
