/*
 * Runs the island map popup. Show hides the surrounding GUI, opens the claim menu unless that is
 * suppressed, and shows the gold bucket when the cash collector is enabled. It then waits for the
 * map's show and the base popup's show. Close events go to the innermost open layer first: the
 * pirate shop, then the locked-feature popup, then the map. The map's close animation and close
 * event call back into this class to hide the bucket and restore the GUI. Each time the shop or
 * the locked popup closes, the modal input set is rebuilt, so only the visible layer's buttons
 * take touches.
 */
using System.Collections;
using System.Collections.Generic;
using PirateKings.Input;
using UnityEngine;

public class IslandMapPopup : Popup
{
    /// <summary>
    /// Filled with the island on which the bucket unlocks, which is one more than LockLevel.
    /// </summary>
    private const string BUCKET_LOCK_TEXT = "Unlock on island {0}";
    public IslandMap IslandMap;
    public GoldBucket GoldBucket;
    public GUIFader BucketLock;
    public GUIFader LockedPopup;
    public exSpriteFont LockedPopupText;
    public tk2dSprite LockedPopupIsland;
    public exSpriteFont BucketLockText;
    public DynamicButton BucketLockButton;
    /// <summary>
    /// True only while ShowWithoutClaimMenu is running, so that Show skips opening the claim menu.
    /// </summary>
    private bool _dontOpenClaimMenu;

    /// <summary>
    /// Seconds shared by the collector pause, the claim success display and the pile tween in
    /// OnClaimGoldSuccess.
    /// </summary>
    public float ClaimAnimationTime = 2.0f;

    protected override void SetModals()
    {
        // The map and its close button always take input. The pirate bar, claim, buy and
        // bucket-lock buttons are added only when the collector feature is on.
        List<GameObject> modalList = new List<GameObject> { IslandMap.CloseButton.gameObject, IslandMap.gameObject};

        if (IslandCashCollector.Instance.IsEnabled)
        {
            modalList.Add(IslandMap.PirateBar.Button.gameObject);
            modalList.Add(ClaimMenu.Instance.ClaimButton.gameObject);
            modalList.Add(TopRightMenu.Instance.BuyBtn.gameObject);
            modalList.Add(BucketLockButton.gameObject);
        }

        LegacyInputManager.Instance.SetModal(modalList.ToArray());
    }

    /// <summary>
    /// The flag is set before Show starts and cleared only after Show's coroutine completes, so
    /// Show reads it as true at its start. If the coroutine is stopped early, the flag stays true.
    /// </summary>
    public IEnumerator ShowWithoutClaimMenu(bool disableInput = false, float showTime = -1)
    {
        // The object must be active before StartCoroutine is called, because Unity does not run
        // coroutines on inactive objects.
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        _dontOpenClaimMenu = true;
        yield return StartCoroutine(Show(disableInput, showTime));
        _dontOpenClaimMenu = false;
    }

    public override IEnumerator Show(bool disableInput = false, float showTime = -1)
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        GUIManager.Instance.HideSideMenu(true);
        GUIManager.Instance.HidePromotionalIcon();
        GUIManager.Instance.HideNavigationButtons();
        // When the collector is enabled, the top-right menu stays visible because its buy button
        // is part of the modal set.
        if (!IslandCashCollector.Instance.IsEnabled)
        {
            GUIManager.Instance.HideTopRightMenu(true);
        }

        if (!_dontOpenClaimMenu)
        {
            // Started without waiting, so the claim menu animates alongside the map.
            StartCoroutine(ClaimMenu.Instance.Show());
        }
        if (IslandCashCollector.Instance.IsEnabled)
        {
            GoldBucket.gameObject.SetActive(true);

            if (IslandCashCollector.Instance.IsLocked)
            {
                // A locked collector shows a full pile (height 1.0) under the lock overlay.
                GoldBucket.Instance.SetGoldPileHeight(1.0f);
            }

            // BucketShowFinished runs when the bucket's show ends and decides whether the lock
            // overlay fades in.
            StartCoroutine(GoldBucket.Show(BucketShowFinished));
        }

        // The map's show is awaited first, and the base popup's show starts only after it
        // completes.
        yield return StartCoroutine(IslandMap.Show());

        yield return BaseShowCaller(disableInput, showTime);

    }

    private void BucketShowFinished()
    {
        if (IslandCashCollector.Instance.IsLocked)
        {
            StartCoroutine(BucketLock.FadeIn());
        }
        else
        {
            BucketLock.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Returns true when the event is consumed and false while the popup is closed or a message
    /// popup is open. A shop that is still fading swallows the event without acting. A visible shop
    /// is hidden, then an open locked popup is closed, and otherwise the map starts closing.
    /// </summary>
    protected override bool GotCloseEvent()
    {
        if (!IsOpen || GUIManager.Instance.MessagePopup.IsOpen)
        {
            return false;
        }

        if (IslandMap.PirateShop.IsVisible)
        {
            if (IslandMap.PirateShop.IsFading)
            {
                return true;
            }

            IslandMap.PirateShop.Hide();
            return true;
        }
        
        if (LockedPopup.gameObject.activeSelf)
        {
            CloseLockedFeaturePopup();
            return true;
        }

        IslandMap.Close();
        return true;
    }

    /// <summary>
    /// Starts the base popup's Show as its own coroutine and returns the handle for Show to yield
    /// on.
    /// </summary>
    private Coroutine BaseShowCaller(bool disableInput, float showTime)
    {
        return StartCoroutine(base.Show(disableInput, showTime));
    }

    public void Lower()
    {
        IslandMap.LowerMap();
    }

    /// <summary>
    /// Subscribed to the map's StartedCloseAnimation in Start, so the bucket, lock overlay and
    /// claim menu hide while the map animates away. It returns early when the collector is
    /// disabled, because Show never showed those elements.
    /// </summary>
    private void OnStartedCloseMapAnimation()
    {
        if (!IslandCashCollector.Instance.IsEnabled)
        {
            return;
        }

        BucketLock.FadeOut(null, true);
        // OnHideBucket deactivates the bucket after its hide finishes.
        StartCoroutine(GoldBucket.Hide(OnHideBucket));
        ClaimMenu.Instance.Hide();
    }

    /// <summary>
    /// Subscribed to IslandMap.OnClose. The side menu and navigation come back only when the top
    /// menu is not open, and the top-right menu only in the case where Show hid it.
    /// </summary>
    public override void Close()
    {
        IslandMap.Reset();

        if (!TopMenu.Instance.IsOpen)
        {
            GUIManager.Instance.ShowSideMenu();
            GUIManager.Instance.ShowNavigationButtons();
        }

        if (!IslandCashCollector.Instance.IsEnabled)
        {
            GUIManager.Instance.ShowTopRightMenu();
        }

        base.Close();
        // Deactivated after base.Close; Show activates it again on the next open.
        gameObject.SetActive(false);
        GUIManager.Instance.ShowPromotionalIcon(LoginResponseContainer.LoginResponse);
    }

    private void OnHideBucket()
    {
        if (GoldBucket.gameObject.activeSelf)
        {
            GoldBucket.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Subscriptions are made once. The lock-state handler is registered only when the collector is
    /// enabled; otherwise the bucket and its lock overlay are switched off at once.
    /// </summary>
    protected override void Start()
    {
        IslandMap.OnClose += Close;
        IslandMap.StartedCloseAnimation += OnStartedCloseMapAnimation;
        IslandMap.PirateShop.OnShow += OnShowPirateShop;
        IslandMap.PirateShop.OnHide += OnHidePirateShop;
        IslandCashCollector.Instance.ClaimGoldSuccess += OnClaimGoldSuccess;
        if (IslandCashCollector.Instance.IsEnabled)
        {
            IslandCashCollector.Instance.ChangedLockState += OnChangedLockState;
        }
        else
        {
            GoldBucket.gameObject.SetActive(false);
            DisableBucketLock();
        }
        SetLockText();

    }

    /// <summary>
    /// Public entry that rebuilds the map's modal set.
    /// </summary>
    public void SetAllModals()
    {
        SetModals();
    }

    /// <summary>
    /// Writes only while the collector is locked. LockLevel 2 gives "Unlock on island 3". LockLevel
    /// 0 gives 1, which is skipped, so the label keeps its scene text.
    /// </summary>
    private void SetLockText()
    {
        if (!IslandCashCollector.Instance.IsLocked)
        {
            return;
        }

        int unlockingIslandLevel = IslandCashCollector.Instance.LockLevel;
        ++unlockingIslandLevel;

        if (unlockingIslandLevel <= 1)
        {
            return;
        }

        BucketLockText.text = string.Format(BUCKET_LOCK_TEXT, unlockingIslandLevel);
        BucketLockText.Commit();

    }

    /// <summary>
    /// All three effects use ClaimAnimationTime so they run over the same span while the pile
    /// tweens down to empty.
    /// </summary>
    private void OnClaimGoldSuccess(int amount)
    {
        IslandCashCollector.Instance.PauseContinuousUpdates(ClaimAnimationTime);
        ClaimMenu.Instance.ShowClaimSuccess(ClaimAnimationTime);
        GoldBucket.TweenPilePercentage(0.0f, ClaimAnimationTime);
    }

    /// <summary>
    /// Only unlocking is handled. A visible overlay fades out before it is deactivated; a hidden
    /// one is deactivated at once.
    /// </summary>
    private void OnChangedLockState(bool isLocked)
    {
        if (!isLocked)
        {
            if (BucketLock.gameObject.activeSelf)
            {
                BucketLock.FadeOut(DisableBucketLock);
            }
            else
            {
                DisableBucketLock();
            }
        }
    }

    private void DisableBucketLock()
    {
        BucketLock.gameObject.SetActive(false);
    }

    /// <summary>
    /// Restores the map's modal set and restarts coin emission, undoing OnShowPirateShop.
    /// </summary>
    private void OnHidePirateShop()
    {
        SetModals();
        IslandMap.SetCoinEmissionActive(true);
    }

    /// <summary>
    /// While the shop is open, only the shop, its close and item buttons, the buy button and the
    /// claim button take input, and the map's coin emission is paused.
    /// </summary>
    private void OnShowPirateShop()
    {
        IslandMap.SetCoinEmissionActive(false);
        LegacyInputManager.Instance.SetModal(IslandMap.PirateShop.gameObject, TopRightMenu.Instance.BuyBtn.gameObject, ClaimMenu.Instance.ClaimButton.gameObject);

        foreach (PirateShopCloseButton closeButton in IslandMap.PirateShop.CloseButtons)
        {
            LegacyInputManager.Instance.AddToModal(closeButton.gameObject);
        }

        foreach (PirateShopItem button in IslandMap.PirateShop.Buttons)
        {
            LegacyInputManager.Instance.AddToModal(button.gameObject);
        }
    }

    /// <summary>
    /// Shows the island that unlocks the feature: LockLevel 4 gives "ISLAND 5" and the sprite "Map
    /// Island 5". Input is limited to the popup's hierarchy, and the dark background appears once
    /// the fade-in completes.
    /// </summary>
    private void ShowLockedFeaturePopup()
    {
        LockedPopup.gameObject.SetActive(true);
        int unlockingIslandLevel = IslandCashCollector.Instance.LockLevel;
        ++unlockingIslandLevel;
        LockedPopupText.text = string.Format("ISLAND {0}", unlockingIslandLevel);
        LockedPopupText.Commit();

        LockedPopupIsland.SetSprite(IslandMap.MapIslandsSpriteCollectionData, string.Format("Map Island {0}", unlockingIslandLevel));

        LegacyInputManager.Instance.SetRecursiveModal(LockedPopup.gameObject);
        StartCoroutine(LockedPopup.FadeIn(OnLockedPopupShow));
    }

    private void OnLockedPopupShow()
    {
        DarkBackgrounds.Instance.Show(DarkBackgrounds.BackgroundType.PopupBackground);
    }

    /// <summary>
    /// The modal set is cleared and rebuilt for the map before the fade-out. The popup is
    /// deactivated only when the fade ends, and GotCloseEvent checks that active state.
    /// </summary>
    private void CloseLockedFeaturePopup()
    {
        LegacyInputManager.Instance.ClearModal();
        SetModals();
        DarkBackgrounds.Instance.Close(DarkBackgrounds.BackgroundType.PopupBackground);
        LockedPopup.FadeOut(OnLockedPopupHide);
    }

    private void OnLockedPopupHide()
    {
        LockedPopup.gameObject.SetActive(false);
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }
}
