/*
 * Coordinates the game's on-screen interface from one scene singleton. It mirrors player stats
 * (cash, stars, shields, name) into the side menu, profile and top bar. It opens and closes popups
 * and menus, and it runs the in-app purchase result flow, the finished-island voyage sequence, the
 * steal buttons and the defense shield tween. Start wires it to the server client's events and the
 * pirate shop, and OnDestroy removes the client subscriptions. Purchases go from
 * ShopManager.BuyItem to OnPurchaseResponse, then ShowPurchase, then FinalizePurchaseProcess,
 * which gives input back. Finishing an island goes from MoveToNextIsland to OnFinishedIsland, then
 * StartNextIslandSequence, which restores input only at its end.
 */
using System;
using Assets.Scripts.Managers;
using Assets.Scripts.Web_Service;
using Assets.Scripts.Web_Service.ServerObjects;
using MideRel.FacebookConnector.DataObjects;
using MideRel;
using MideRel.Utils;
using PirateKings.Input;
using UnityEngine;
using Random = UnityEngine.Random;


/// <summary>
/// The attribute makes Unity add a ValueToTween alongside this component. Start fetches it with
/// GetComponent, and the defense shield show/hide tween runs on it.
/// </summary>
[RequireComponent(typeof(ValueToTween))]
public class GUIManager : JellySingleton<GUIManager, GUIManager>
{
    // This is the max amount of invitable friends that can be shown if the amount of friends that are playing is > 5
    public int InviteFriendMinAmount = 3;
    // This is the amount of invitable friends that will be shown if there are less then 6 friends playing
    public int InviteFriendMaxAmount = 3;

    public Transform SlotNavMidPosition;
    /// <summary>
    /// Target position the slot navigation button moves to when ShowDailyBonusPopup shows it.
    /// </summary>
    public Transform SlotNavRightPosition;

    public Transform IslandNavBottomPosition;
    public Transform WheelNavLeftPosition;

    public Transform WheelNavTopPosition;
    public Transform IslandNavTopPosition;

    /// <summary>
    /// World position handed to MapNavButton.Show by ShowMapNavButton.
    /// </summary>
    public Transform MapNavPosition;

    public PaytablePopup PaytablePopup;
    public SimpleTextPopup SimpleTextPopup;
    public TopBarCash TopMenuCash;
    public exSpriteFont TopMenuStars;
    public Vector2 CashTextExpansion = new Vector2(1.05f, 1.05f); // how much to expand the text look

    public float CashUpdateTime = 1; // the speed to update
    public float ShopShowHideSpeed = 0.3f; // the speed for showing and hiding the shop menu
    public float DefenseShieldShowHideTime = 0.5f; // how long the shield takes to show or hide
    public float DefenseShieldHideWaitTime = 1f; // how long to wait between showing and hiding the shield
    public GUIFader BuySlotTokensButton;

    /// <summary>
    /// Indexed in parallel with Profile.Shields in UpdateShields, so Profile.Shields needs at least
    /// as many entries as this array.
    /// </summary>
    public tk2dSprite[] Shields;
    public ParticleSystem ShieldWonPS;
    public TopRightMenu TopRightMenu;
    public FacebookConnect FacebookConnectPopup;
    public ActionPopup ActionPopup;

    public Slider AudioVolumeSlider;
    public Slider MusicVolumeSlider;
    public Profile Profile;
    public BreakLockAnimation BreakTheLock;
    public GUIFader FinishedIsland;
    public GameObject NextIslandButton;
    public GUIFader FoundCashKing;
    /// <summary>
    /// Array order defines the indices used by PlayStealButtonEffect and HideStealButtons; the
    /// index passed there refers to a position in this array.
    /// </summary>
    public StealButton[] StealButtons;
    public GUISlider TopRightMenuSlider;
    public GUISlider SideMenuSlider;
    public FlyingStar FlyingStar;
    public Transform ShieldTargetPosition;
    public MessagePopup MessagePopup;
    public CreditsPopup CreditsPopup;
    public ImagePopup ImagePopup;
    public NextIslandMapPopup NextIslandMapPopupPrefab;

    public IslandMapPopup IslandMapPopup;

    public Transform PopupContainer;
    public NavigationButton SlotNavButton;

    public NavigationButton WheelNavButton;
    public NavigationButton IslandNavButton;
    public NavigationButton MapNavButton;
    public tk2dSprite DefenseShield;
    public PromotionalIcon PromoIcon;
    /// <summary>
    /// Camera target passed to CameraManager when OpenPaytable zooms in on the paytable.
    /// </summary>
    public Vector3 PaytableZoomPosition = new Vector3(0.72f, 0, 0);
    public bool DisplaysGenericFriendInvites = true;
    /// <summary>
    /// Passed to SideMenu.EnableCollider when the side menu slides in.
    /// </summary>
    public float SideMenuDisabledTime = 0.8f;    

    public ParticleSystem StealButtonClickPS;
    /// <summary>
    /// Filled from PlayerMetadata by LoadProfileSettings and overwritten by UpdateProfile only when
    /// it is asked to save.
    /// </summary>
    public byte SavedAvatarIndex;
    public byte SavedFlagIndex;
    /// <summary>
    /// Set to true whenever the map navigation button is hidden. Nothing in this class sets it back
    /// to false, so from then on ShowQueuedPopups skips TryShowingMaxCapIcon.
    /// </summary>
    private bool _mapNavButtonHidden = false;
    /// <summary>
    /// Built once in Start, and only when Facebook is logged in at that moment; otherwise it keeps
    /// its default of null.
    /// </summary>
    public SimplePlayer[] InviteFriendItems { get; private set; }
    public InviteListItem InviteListPrefab;

    /// <summary>
    /// Invoked by UpdateProfile with the new avatar and flag indices, whether or not they were
    /// saved.
    /// </summary>
    public Action<byte, byte> OnChangedProfileSettings;
    /// <summary>
    /// Raised at the end of ShowPurchase for every valid response, including the unhandled-type
    /// branch, and cleared in OnDestroy.
    /// </summary>
    public event Action<InAppPurchaseResponse> OnSuccessfulIAP;

    private int _tweenEndCashAmount;
    private int _tweenStartCashAmount;
    private bool _shopLeftArrowVisible = false;
    private bool _shopRightArrowVisible = false;
    private bool _topMenuScaledUp = false;
    private int _stealIslandIndex = 0;
    private bool _movedFinishIslandPopup;
    private bool _showedFacebookConnected;
    private int _coins = 0;

    public ParticleSystem StarWonPS;
    #region Intialization

    /// <summary>
    /// Assigned in Start; it stays null if Start returned early, and the defense shield methods all
    /// go through it.
    /// </summary>
    private ValueToTween _valueToTween;

    private void Start()
    {
        // Stop out of order execution.
        if (!GameManager.Instance.IsInit)
        {
            // An early return here skips all of the wiring below: no event subscriptions, no popup
            // initialization and no tween lookup. OnDestroy still runs its unsubscriptions.
            return;
        }

        // The slot button's own destroy event nulls the field, so the null checks in
        // HideNavigationButtons and ShowDailyBonusPopup skip a destroyed button.
        SlotNavButton.OnDestroy += OnSlotNavDestroy;
        // The paytable, the buy-tokens button and the steal buttons start inactive; OpenPaytable,
        // ShowBuyTokensButton and ShowStealButtons are what bring them back.
        PaytablePopup.gameObject.SetActive(false);
        BuySlotTokensButton.gameObject.SetActive(false);
        foreach (var btn in StealButtons)
        {
            btn.gameObject.SetActive(false);
        }

        SideMenu.Instance.PlayerAvatar.SetProfile(GameManager.Instance.PlayerMetadata, false);
        FlyingStar.UpdateFinalPos(StarWonPS.transform.position);
        MessagePopup.Initialize();
        ActionPopup.Init();
        _valueToTween = GetComponent<ValueToTween>();
        // These two subscriptions are paired with the removals in OnDestroy, because CKMClient
        // outlives this object.
        CKMClient.Instance.OnServerResponse += OnServerResponse;
        CKMClient.Instance.OnPlayerIslandChanged += UpdateShop;

        // Invite items are only prepared when a Facebook session already exists at startup.
        if (JBSingleton<FacebookProxy>.Instance.IsLoggedIn)
        {
            InitializeInviteFriendItems();
        }

        // With the cash collector feature off, the map button is destroyed and the field is
        // nulled. ShowMapNavButton and HideNavigationButtons check for null, so they skip it from
        // then on.
        if (IslandCashCollector.Instance.IsEnabled)
        {
            IslandMapPopup.IslandMap.PirateShop.OnPurchasedItem += OnPurchasedPirateBuilder;
        }
        else
        {
            Destroy(MapNavButton.gameObject);
            MapNavButton = null;
        }
    }

    /// <summary>
    /// Shows the map button only when the feature is on, the player is on their own island view,
    /// and the collector is full. ShowMapNavButton additionally requires the collector to be
    /// unlocked and the button to still exist.
    /// </summary>
    public void TryShowingMaxCapIcon()
    {
        if (IslandCashCollector.Instance.IsEnabled)
        {
            if (TransitionManager.Instance.CurrentState == TransitionManager.TransitionState.MyIslandView &&
                IslandCashCollector.Instance.HasMaxGold)
            {
                ShowMapNavButton();
            }
        }
    }

    void OnPurchasedPirateBuilder()
    {
        // After a pirate shop purchase, cash is re-read from the latest server player image and
        // animated into the HUD.
        UpdateCash(CKMClient.Instance.LatestPlayerImage.Cash, true);
    }

    void OnSlotNavDestroy()
    {
        SlotNavButton = null;
    }

    void OnWheelNavDestroy()
    {
        WheelNavButton = null;
    }

    void OnIslandNavDestroy()
    {
        IslandNavButton = null;
    }

    void OnMapNavPress()
    {
        // Both map entry points hide the map button and record that it was hidden. The difference
        // is which IslandMapPopup show routine they start.
        StartCoroutine(IslandMapPopup.Show());
        MapNavButton.Hide();
        _mapNavButtonHidden = true;
    }

    void OnMapNavPressNoClaim()
    {
        StartCoroutine(IslandMapPopup.ShowWithoutClaimMenu());
        MapNavButton.Hide();
        _mapNavButtonHidden = true;
    }

    void OnServerResponse(BaseServerResponse baseServerResponse)
    {
        // Unity overloads the bool conversion, so !this is true once this object is destroyed; the
        // server client can still call the handler after that.
        if(!this || !gameObject)
        {
            return;
        }

        // Valid upgrade and build responses leave the stars alone. Invalid ones, and every other
        // response type, refresh the star display.
        if (baseServerResponse is UpgradeCompleteIslandResponse || baseServerResponse is BuildResponse)
        {
            if (baseServerResponse.IsValid)
            {
                return;
            }
        }

        UpdateStars();
    }

    private void InitializeInviteFriendItems()
    {
        // The array is sized by friend count. With 5 or fewer friends it uses
        // InviteFriendMaxAmount, and with more it uses InviteFriendMinAmount; with both at 3, it
        // holds 3 items either way.
        InviteFriendItems = new SimplePlayer[JBSingleton<FacebookProxy>.Instance.FriendAmount <= 5
            ? InviteFriendMaxAmount
            : InviteFriendMinAmount];
        // Generic invite slots are used when the flag is set or no non-playing friends exist. In
        // the second case this also avoids indexing an empty list.
        if (DisplaysGenericFriendInvites || JBSingleton<FacebookProxy>.Instance.NonPlayingFriends.Count == 0)
        {
            for (int i = 0; i < InviteFriendItems.Length; i++)
            {
                InviteFriendItems[i] = new SimplePlayer()
                {
                    PlayerType = SimplePlayer.SimplePlayerType.Invite
                };
            }
        }
        else
        {
            for (int i = 0; i < InviteFriendItems.Length; i++)
            {
                // The int overload of Random.Range excludes its upper bound, so the index is
                // always valid. Picks are independent, so the same friend can fill more than one
                // slot.
                SimpleFacebookUser nonPlayingFriend =
                    JBSingleton<FacebookProxy>.Instance.NonPlayingFriends[
                        Random.Range(0, JBSingleton<FacebookProxy>.Instance.NonPlayingFriends.Count)];

                SimplePlayer simplePlayer = new SimplePlayer()
                {
                    FBID = System.Convert.ToInt64(nonPlayingFriend.ScopedId),
                    Name = nonPlayingFriend.FullName,
                    PlayerType = SimplePlayer.SimplePlayerType.Invite
                };

                InviteFriendItems[i] = simplePlayer;
            }
        }
    }

    public void InitVisual(string playersName, Player playerState)
    {
        // An empty or null name leaves the currently displayed name unchanged.
        if (!string.IsNullOrEmpty(playersName))
        {
            UpdatePlayerName(playersName);
        }
        UpdateCash(playerState.Cash, false);
        UpdateShields(playerState.Shields);
        UpdateStars();

        // side & top menu
        if (TopRightMenu == null)
        {
            Debugger.Log("TopRightMenu not linked", Debugger.LogLevelType.Error);
        }
        else
        {
            // Menu visibility is only adjusted during the tutorial. There the side menu is hidden
            // without animation, and the top-right menu is either slid out instantly or refreshed;
            // outside the tutorial, both menus are left as they are.
            if (TutorialManager.Instance.InTutorial)
            {
                if (!TutorialManager.Instance.ShowSideMenu)
                {
                    HideSideMenu(true);
                }

                if (!TutorialManager.Instance.ShowTopMenu)
                {
                    TopRightMenuSlider.SlideOut(false);
                }
                else
                {
                    TopRightMenu.UpdateVisual(true);
                }
            }
        }
    }

    #endregion

    #region ProfileSettings

    public void LoadProfileSettings()
    {
        SavedAvatarIndex = GameManager.Instance.PlayerMetadata.Avatar;
        SavedFlagIndex = GameManager.Instance.PlayerMetadata.Flag;
    }

    #endregion


    #region GUI
    
    /// <summary>
    /// Starts the popup's show coroutine on this object; showTime and parameters pass straight
    /// through to SimpleTextPopup.Show.
    /// </summary>
    public void ShowSimpleTextPopup(SimpleTextPopup.MessageTextType type, bool disableInput = false, float showTime = -1, params object[] parameters)
    {
        StartCoroutine(SimpleTextPopup.Show(type, disableInput, showTime, parameters));
    }

    /// <summary>
    /// Clears competing UI before the zoom: it closes an open text popup and the token countdown,
    /// then hides the buy button, both menus and the navigation buttons. After that it moves the
    /// camera and shows the paytable.
    /// </summary>
    public void OpenPaytable()
    {
        if (SimpleTextPopup.IsOpen)
        {
            SimpleTextPopup.Close();
        }

        if (TokenCountdown.Instance.Fader.IsVisible)
        {
            TokenCountdown.Instance.Hide();
        }

        HideBuyTokensButton();
        HideTopRightMenu();
        HideSideMenu();
        HideNavigationButtons();
        CameraManager.Instance.MoveCameraToPosition(PaytableZoomPosition, true);
        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.PaytableZoom);
        StartCoroutine(PaytablePopup.Show());
    }

    /// <summary>
    /// Only closes the popup; the menus hidden by OpenPaytable are not restored here.
    /// </summary>
    public void ClosePaytable()
    {
        PaytablePopup.Close();
    }

    #endregion

    #region Buy Tokens

    public void OnClickedPurchaseTokensButton()
    {
        // The slot token purchase always uses the first item of the premium package from the login
        // response. Analytics is logged before BuyItem, and the store result comes back through
        // OnPurchaseResponse.
        var slotTokenPack = LoginResponseContainer.LoginResponse.SlotTokensPremiumPackage.Items[0];
        AnalyticsManager.LogInAppEvent(AnalyticsManager.ComplexEventType.InApp_Purchase_Popup_Opened, slotTokenPack.ID, InAppType.SlotSpins, 3,
            slotTokenPack.PriceTier, IAPManagerBase.PurchaseTriggerType.SlotMachine, string.Empty, string.Empty, 0,
            0, 0);
        ShopManager.Instance.BuyItem(slotTokenPack.ID, InAppType.SlotSpins,
            IAPManagerBase.PurchaseTriggerType.SlotMachine, string.Empty, OnPurchaseResponse);
    }

    public void OnPurchaseResponse(InAppPurchaseResponse inAppPurchaseResponse)
    {
        // Exits when this object is destroyed or the game is not initialized; in that case input
        // is not restored here.
        if (!this || !gameObject || !GameManager.Instance.IsInit)
        {
            return;
        }

        // Every path restores input once. A null or invalid response finalizes immediately, and a
        // valid one finalizes at the end of ShowPurchase.
        if (inAppPurchaseResponse != null)
        {
            string traceLogString =
                string.Format(
                    "Received in app purchase, is valid: {0}, amount: {1}, type: {2}, result: {3}",
                    inAppPurchaseResponse.IsValid,
                    inAppPurchaseResponse.Amount,
                    inAppPurchaseResponse.PurchaseType,
                    inAppPurchaseResponse.Result);
            JellyServiceLocator.TraceLogManager.WriteEntry(traceLogString, "Main");

            SlotMachine.Instance.UpdateButton();

            if (inAppPurchaseResponse.IsValid)
            {
                StartCoroutine(ShowPurchase(inAppPurchaseResponse));
            }
            else
            {
                // User cancellation is finalized silently; any other error shows the failure popup
                // for 3 seconds.
                if(inAppPurchaseResponse.ErrorCode != ErrorCodeType.PurchaseCancelled)
                {
                    Debug.Log($"Error: in app purchase error: {inAppPurchaseResponse.ErrorCode}");
                    StartCoroutine(SimpleTextPopup.Show(SimpleTextPopup.MessageTextType.PurchaseFailure, false, 3f));
                }

                FinalizePurchaseProcess();
            }
        }
        else
        {
            FinalizePurchaseProcess();
        }
    }

    public void ShowPaymentInitiatedMessage()
    {
        StartCoroutine(SimpleTextPopup.Show(SimpleTextPopup.MessageTextType.PurchaseInitiated, false, 3f));
    }

    public System.Collections.IEnumerator ShowPurchase(InAppPurchaseResponse inAppPurchaseResponse)
    {
        InAppType inAppType = inAppPurchaseResponse.PurchaseType;
        int amount = inAppPurchaseResponse.Amount;

        // The top menu is closed before input is turned off, and input stays off until
        // FinalizePurchaseProcess runs after the success popup.
        if (TopMenu.Instance.IsOpen)
        {
            yield return StartCoroutine(TopMenu.Instance.Close());
        }

        InputManager.Instance.SetInputMode(InputMode.None);

        switch (inAppType)
        {
            case InAppType.Spins:
                if (MessagePopup.IsOpen)
                {
                    MessagePopup.Close(AnalyticsManager.ExtraData.BuySpins);
                }

                // The spin animation only plays when the wheel is already on screen; otherwise the
                // transition to the wheel happens instead. The spin bar is then refreshed from the
                // latest server image.
                if (TransitionManager.Instance.CurrentState == TransitionManager.TransitionState.Wheel)
                {
                    yield return StartCoroutine(PlaySpinAnimation());
                }
                else
                {
                    yield return StartCoroutine(TransitionManager.Instance.TransitionTo(TransitionManager.TransitionState.Wheel));
                }

                SpinBar.Instance.UpdateSpinsBarVisual(CKMClient.Instance.LatestPlayerImage.Spins);

                yield return StartCoroutine(SimpleTextPopup.Show(SimpleTextPopup.MessageTextType.PurchaseSpinsSuccess, true, 3f, amount));
                break;

            case InAppType.Cash:

                if (MessagePopup.IsOpen)
                {
                    MessagePopup.Close(AnalyticsManager.ExtraData.BuyCash);
                }

                // play the cash animation
                yield return StartCoroutine(PlayCashAnimation());

                // Cash text is updated after the animation, from the server image rather than by
                // adding the purchased amount.
                UpdateCash(CKMClient.Instance.LatestPlayerImage.Cash);
                AchievementManager.OnCashGain(amount);
                yield return StartCoroutine(SimpleTextPopup.Show(SimpleTextPopup.MessageTextType.PurchaseCashSuccess, true, 3f, amount));

                break;

            case InAppType.SlotSpins:
                // Slot tokens are added locally by the purchased amount, which is not re-read from
                // the server.
                SlotMachine.Instance.AddCoins(amount);
                yield return StartCoroutine(SimpleTextPopup.Show(SimpleTextPopup.MessageTextType.PurchaseTokenSuccess, true, 3f, amount));
                break;

            default:
                Debug.LogError("Error: Unhandled in-app purchase type: " + inAppType);
                yield return StartCoroutine(SimpleTextPopup.Show(SimpleTextPopup.MessageTextType.PurchaseFailure, true, 3f));
                break;
        }

        if(OnSuccessfulIAP != null)
        {
            OnSuccessfulIAP(inAppPurchaseResponse);
        }
        FinalizePurchaseProcess();
    }

    /// <summary>
    /// Shared cleanup for every purchase outcome: it unlocks and re-enables all input, hides the
    /// loading icon and closes the popup dark background.
    /// </summary>
    private void FinalizePurchaseProcess()
    {
        LegacyInputManager.Instance.ClearInputLock();
        LegacyInputManager.Instance.SetInputMode(InputMode.All, false);
        LoadingIcon.Instance.Hide();
        DarkBackgrounds.Instance.Close(DarkBackgrounds.BackgroundType.PopupBackground);
    }

    public System.Collections.IEnumerator PlayCashAnimation()
    {
        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.PremiumPurchaseCash);
        yield return StartCoroutine(PremiumStoreFxManager.Instance.PlayCashAnimation());
    }

    /// <summary>
    /// The spin-bar fill sound plays only after the premium spin animation coroutine finishes.
    /// </summary>
    public System.Collections.IEnumerator PlaySpinAnimation()
    {
        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.PremiumPurchaseSpins);
        yield return StartCoroutine(PremiumStoreFxManager.Instance.PlaySpinAnimation());
        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.SpinBarFill);
    }

    public void ShowTreasureChestPopup()
    {
        StartCoroutine(SimpleTextPopup.Show(SimpleTextPopup.MessageTextType.TreasureChestUnavailable, false, 2f, LoginResponseContainer.LoginResponse.Variables.slot_treasure_open_free_spin_amount));
    }

    #endregion

    /// <summary>
    /// Waits FlickerAmount end-of-frame steps and does nothing else; for example, 3 waits three
    /// frames, and 0 or a negative value completes at once.
    /// </summary>
    public System.Collections.IEnumerator WhiteCoverFlicker(int FlickerAmount)
    {
        int flickerIndex = 0;

        while (flickerIndex < FlickerAmount)
        {
            yield return new WaitForEndOfFrame();
            flickerIndex++;
        }
    }

    #region Stats
    /// <summary>
    /// "N0" formats with the current culture's group separators and no decimals, so 1234567 becomes
    /// "1,234,567" under en-US. The side menu and profile text change at once, while TopMenuCash
    /// handles its own animation.
    /// </summary>
    public void UpdateCash(int NewAmount, bool animate = true, bool wasStolen = false)
    {
        exSpriteFont topMenuCash = SideMenu.Instance.CashText;
        string cashStr = NewAmount.ToString("N0");
        Profile.CashText.text = cashStr;
        topMenuCash.text = cashStr;

        TopMenuCash.UpdateCash(NewAmount, animate, wasStolen);

        // The premium store balance is refreshed only while its object is active.
        if (PremiumStore.Instance.gameObject.activeSelf)
        {
            PremiumStore.Instance.UpdateCashBalance();
        }
    }

    public void UpdateSpins(int spinAmount)
    {
        SideMenu.Instance.SpinsText.text = spinAmount.ToString("N0");
        if (PremiumStore.Instance.gameObject.activeSelf)
        {
            PremiumStore.Instance.UpdateSpinsBalance();
        }
    }

    /// <summary>
    /// Returns if already visible, so repeated calls do not restart the fade; the slot machine
    /// button is refreshed before fading in.
    /// </summary>
    public void ShowBuyTokensButton()
    {
        if (BuySlotTokensButton.IsVisible)
        {
            return;
        }

        SlotMachine.Instance.UpdateButton();
        StartCoroutine(BuySlotTokensButton.FadeIn());
    }

    public void HideBuyTokensButton()
    {
        if (!BuySlotTokensButton.IsVisible)
        {
            return;
        }

        // The fade-out callback deactivates the object, matching the inactive state Start sets.
        BuySlotTokensButton.FadeOut(OnBuyTokensButtonHidden, true);
    }

    void OnBuyTokensButtonHidden()
    {
        BuySlotTokensButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shield i is shown when i + 1 &lt;= shieldAmount. With 3 sprites and shieldAmount 2, indices
    /// 0 and 1 show, index 2 hides, and targetSprite ends as index 1. With 0 nothing shows and
    /// targetSprite stays null.
    /// </summary>
    public void UpdateShields(int shieldAmount)
    {
        tk2dSprite targetSprite = null;
        for (int i = 0; i < Shields.Length; i++)
        {
            tk2dSprite sprite = Shields[i];
            tk2dSprite topMenusprite = Profile.Shields[i];

            bool show = i + 1 <= shieldAmount;
            if (show)
            {
                targetSprite = sprite;
            }

            sprite.gameObject.SetActive(show);
            topMenusprite.gameObject.SetActive(show);
        }

        // The won-shield particles appear only when the wheel just added a shield, at the position
        // of the last visible shield sprite.
        if (Wheel.Instance.AddedShield)
        {
            if (targetSprite != null)
            {
                ShieldWonPS.transform.localPosition = targetSprite.transform.localPosition;
                ShieldWonPS.Play();
            }
        }
    }

    public void UpdateStars()
    {
        // RankPoints is copied into PlayerMetadata before IslandNameView reads that metadata, so
        // the island name view sees the new rank.
        int rank = CKMClient.Instance.LatestPlayerImage.RankPoints;
        GameManager.Instance.PlayerMetadata.RankPoints = rank;
        // This is the same font object as SideMenu.Instance.StarText, which is committed below;
        // each font text is committed after being set.
        var topMenuStars = SideMenu.Instance.StarText;
        string starsStr = rank.ToString("N0");
        Profile.StarsText.text = starsStr;
        TopMenuStars.text = starsStr;
        topMenuStars.text = starsStr;
        SideMenu.Instance.StarText.Commit();
        IslandNameView.Instance.UpdateVisual(GameManager.Instance.PlayerMetadata);
        TopMenuStars.Commit();
        Profile.StarsText.Commit();
    }

    public void UpdatePlayerName(string playerName)
    {
        SideMenu.Instance.PlayerName.text = playerName;
        Profile.PlayerName.text = playerName;
        SideMenu.Instance.PlayerName.Commit();
        Profile.PlayerName.Commit();
    }

    #endregion

    public void ShowBreakLockText()
    {
        StartCoroutine(BreakTheLock.Show());
    }

    public void ShowFinishIsland()
    {
        // Only shown once, and only on the player's own island view with no transition running.
        if (FinishedIsland.IsVisible || TransitionManager.Instance.CurrentState != TransitionManager.TransitionState.MyIslandView ||
            TransitionManager.Instance.IsTransitioning)
        {
            return;
        }

        FireworksAudioManager.Instance.Play(true);
        // The next-island button is hidden once the maximum island has been finished.
        NextIslandButton.SetActive(!IslandManager.Instance.DidFinishMaxIsland);
        StartCoroutine(FinishedIsland.FadeIn());
        JellyServiceLocator.TraceLogManager.WriteEntry(
            "Player finished island level: " + CKMClient.Instance.LatestPlayerIslandImage.Level, "Main");
    }

    public void HideFinishIsland()
    {
        FinishedIsland.FadeOut(null, true);

        // A finished island keeps the fireworks playing more quietly; otherwise they stop.
        if (IslandManager.Instance.DidFinishIsland)
        {
            FireworksAudioManager.Instance.LowerVolume();
        }
        else
        {
            FireworksAudioManager.Instance.Stop();
        }
    }

    #region Messages

    public void ShowMessagePopup(MessagePopup.PopupType type, bool disableInput = false, float showTime = -1, params object[] parameters)
    {
        StartCoroutine(MessagePopup.Show(type, disableInput, showTime, parameters));
    }

    #endregion

    public void UpdateProfile(byte avatar, byte flag, bool saveData)
    {
        if (saveData)
        {
            SavedAvatarIndex = avatar;
            SavedFlagIndex = flag;
        }

        // Subscribers are told about the change even when saveData is false, so previews reach
        // listeners without being stored.
        OnChangedProfileSettings(avatar, flag);
    }

    #region Finish Island/Island transition

    private void MoveToNextIsland()
    {
        // Input is turned off until the server answers. OnFinishedIsland restores it on failures,
        // and StartNextIslandSequence restores it on success.
        LegacyInputManager.Instance.SetInputMode(InputMode.None);
        CKMClient.Instance.FinishIsland(JBSingleton<FacebookProxy>.Instance.PlayingFriendIDsIfShouldSend, OnFinishedIsland);
    }

    private void OnFinishedIsland(FinishIslandResponse baseServerResponse)
    {
        // Each failure branch restores input itself, because the success path only re-enables
        // input at the end of the voyage sequence.
        if (baseServerResponse.IsConnectionFailure)
        {
            LegacyInputManager.Instance.ClearInputLock();
            LegacyInputManager.Instance.SetInputMode(InputMode.All, false);
        }
        else
        {
            if (!baseServerResponse.IsValid)
            {
                Debug.LogError("Failed to finish island; invalid server response: " + baseServerResponse.ErrorCode);
                LegacyInputManager.Instance.ClearInputLock();
                LegacyInputManager.Instance.SetInputMode(InputMode.All, false);
                LegacyInputManager.Instance.ClearModal();
                return;
            }

            if (baseServerResponse.Island == null)
            {
                Debug.LogError("Failed to finish island; retrieved island is null.");
                LegacyInputManager.Instance.SetInputMode(InputMode.All, false);
                LegacyInputManager.Instance.ClearModal();
                return;
            }

            // Island is the new island, so Level - 1 is the island just completed; a new level of
            // 5 reports island 4 to economy, tracking, Open Graph, analytics and achievements.
            CompletedIslandsDataManager.RegisterAdditionalEconomy(baseServerResponse.PreviousCompletedIslandEconomy,
                (byte)(baseServerResponse.Island.Level - 1));
            IslandManager.Instance.UpdateShopPrices(baseServerResponse.NewIslandShopPrice);
            
            UserTrackingManager.Instance.ReportIslandFinish(baseServerResponse.Island.Level - 1);

            Assets.Scripts.Managers.OpenGraph.PostCompleteIsland(baseServerResponse.Island.Level - 1,
                JBSingleton<FacebookProxy>.Instance.FirstName);

            // move to next island
            AnalyticsManager.CurrentUserIsland = baseServerResponse.Island.Level;
            AnalyticsManager.LogMoveToNewIsland(baseServerResponse.Island.Level - 1);
            AchievementManager.OnIslandComplete(baseServerResponse.Island.Level - 1);

            StartCoroutine(StartNextIslandSequence(baseServerResponse.Island));
        }
    }

    private System.Collections.IEnumerator StartNextIslandSequence(PlayerIsland nextIsland)
    {
        // Marks the treasure as playing, collects remaining stars without animation, and hides all
        // island HUD before the map popup appears.
        FinishIslandTreasure.Instance.IsPlaying = true;
        IslandManager.Instance.PlayerIsland.CollectAllStars(false);

        IslandNameView.Instance.Hide(true);
        HideSideMenu();
        HideTopRightMenu();
        HideNavigationButtons();
        IslandNameView.Instance.gameObject.SetActive(false);
        StartCoroutine(IslandShop.Instance.SetIslandShopVisibility(false));
        IslandManager.Instance.Waves.Stop(true);
        // Waves are stopped and their particles replaced with the empty array; Play near the end
        // of the sequence restarts them.
        IslandManager.Instance.Waves.SetParticles(GameManager.Instance.EmptyParticles, 0);

        // The popup is created fresh for each voyage and parented under PopupContainer at its
        // local origin.
        NextIslandMapPopup popup = Instantiate(NextIslandMapPopupPrefab) as NextIslandMapPopup;
        popup.transform.parent = PopupContainer;
        popup.transform.localPosition = Vector3.zero;

        yield return StartCoroutine(popup.Show());
        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.OpenMap);

        yield return new WaitForSeconds(popup.NextIslandMap.FoldingTime);
        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.ShipSail);

        IslandManager.Instance.PlayerIsland.MoveIsland();
        // The arrival time is fixed before loading starts. For example, with a ShipAnimationDelay
        // of 1 and a 4-second ship clip, the island returns no earlier than 4.7 seconds from now.
        float loadingStartTime = Time.time + popup.NextIslandMap.ShipAnimationDelay + popup.NextIslandMap.Ship.clip.length - 0.3f;

        StartCoroutine(IslandManager.Instance.UpdatePlayerIsland(nextIsland));
        IslandManager.Instance.PlayerIsland.InitializeFlag(false);

        FinishIslandTreasure.Instance.ShowChest();
        float loadProgress = IslandManager.Instance.PlayerIsland.GetIslandLoadProgress();
        
        // Both waits must pass: loading has to reach 1 and the ship time has to elapse. If loading
        // is already complete, the first loop is skipped.
        while (loadProgress < 1)
        {
            loadProgress = IslandManager.Instance.PlayerIsland.GetIslandLoadProgress();
            popup.NextIslandMap.SetLoadingText(loadProgress);
            yield return new WaitForEndOfFrame();
        }

        while (Time.time < loadingStartTime)
        {
            yield return new WaitForEndOfFrame();
        }
        
        // After the island returns, the fixed waits add 5.3 seconds before input comes back: 0.3,
        // 1, 2, 1 and 1.
        IslandManager.Instance.PlayerIsland.ReturnIsland(false);
        yield return new WaitForSeconds(0.3f);
        popup.Lower();
        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.MapDrop1);
        yield return new WaitForSeconds(1);
        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.ArriveToIsland);
        yield return new WaitForSeconds(2);
        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.MapDrop2);
        popup.Close();
        yield return new WaitForSeconds(1);
        IslandManager.Instance.PlayerIsland.ShowFlag();

        yield return new WaitForSeconds(1);

        IslandNameView.Instance.ClearHideLock();
        StartCoroutine(IslandNameView.Instance.Show(GameManager.Instance.PlayerMetadata));

        IslandManager.Instance.Waves.Play(true);

        // Input is restored and the modal cleared only here, at the end of a successful voyage.
        LegacyInputManager.Instance.ClearInputLock();
        LegacyInputManager.Instance.SetInputMode(InputMode.All, false);
        LegacyInputManager.Instance.ClearModal();

        FinishIslandTreasure.Instance.AutoOpenChest();
    }

    #endregion

    #region SideMenu

    public void ShowSideMenu()
    {
        // The slider slides in only if it is hidden and the tutorial allows the side menu. The
        // collider is re-enabled through EnableCollider with SideMenuDisabledTime.
        if (!SideMenuSlider.IsVisible)
        {
            if (TutorialManager.Instance.ShowSideMenu)
            {
                SideMenuSlider.SlideIn();
                StartCoroutine(SideMenu.Instance.EnableCollider(true, SideMenuDisabledTime));
            }
        }
    }

    public void HideSideMenu(bool animate = true)
    {
        // The collider is disabled first and an open statistics camera is hidden before the
        // slide-out.
        if (SideMenuSlider.IsVisible)
        {
            StartCoroutine(SideMenu.Instance.EnableCollider(false));
            if (StatisticsCamera.Instance.IsVisible)
            {
                StatisticsCamera.Instance.Hide();
            }

            SideMenuSlider.SlideOut(animate);
        }
    }
    #endregion

    #region TopRightMenu

    public void ShowTopRightMenu()
    {
        if (!TopRightMenuSlider.IsVisible)
        {
            TopRightMenuSlider.SlideIn();
        }
    }

    public void HideTopRightMenu(bool animate = true)
    {
        if (TopRightMenuSlider.IsVisible)
        {
            TopRightMenuSlider.SlideOut(animate);
        }
    }
    #endregion

    #region Facebook

    public void ConnectToFacebook(string buttonIdStr)
    {
        var buttonId = AnalyticsManager.ExtraData.FbConnectGeneralButton;

        // Maps the UI button string to an analytics id; any unrecognized string keeps the general
        // Facebook connect id.
        switch (buttonIdStr)
        {
            case "paytable":
                buttonId = AnalyticsManager.ExtraData.PaytableFbConnect;
                break;
            case "settings":
                buttonId = AnalyticsManager.ExtraData.SettingsFbConnect;
                break;
            case "profile":
                buttonId = AnalyticsManager.ExtraData.ProfileFbConnect;
                break;
        }
        
        ConnectToFacebook(false, buttonId);
    }

    public void ConnectToFacebook(bool showInviteAfterInvite, AnalyticsManager.ExtraData buttonId)
    {
        // The flag set here is later consumed by ShowQueuedPopups to open the invite popup.
        LoginResponseContainer.ShowInvitePopup = showInviteAfterInvite;
        GameManager.Instance.ConnectToFacebook(buttonId);
    }
    public void LogOutFacebook()
    {
        GameManager.Instance.LogOutFacebook();
    }

    public void ResetPlayerCallback(BaseServerResponse baseServerResponse)
    {
        // The scene at build index 0 is reloaded only for a valid response that is not a
        // connection failure.
        if (!baseServerResponse.IsValid || baseServerResponse.IsConnectionFailure)
        {
            return;
        }

        Application.LoadLevel(0);
    }

    #endregion

    #region Steal Buttons

    public System.Collections.IEnumerator ShowStealButtons()
    {
        // Buttons appear one by one, 0.1 seconds apart, each with a pop sound at a random pitch
        // between 0.8 and 1.2; three buttons take about 0.3 seconds.
        for (int i = 0; i < StealButtons.Length; i++)
        {
            var btn = StealButtons[i];
            btn.gameObject.SetActive(true);
            btn.Bump();
            btn.GetComponent<Collider>().enabled = true;
            AudioManager.Instance.PlayFX(AudioManager.SoundFXType.StealNumberPop, false,
                Random.Range(0.8f, 1.2f));
            yield return new WaitForSeconds(0.1f);
        }
    }

    public void PlayStealButtonEffect(int buttonIndex)
    {
        var btn = StealButtons[buttonIndex];
        // The shared click particle system is reparented under the clicked button, placed one unit
        // along its local negative z, cleared and replayed.
        StealButtonClickPS.transform.parent = btn.transform;
        StealButtonClickPS.transform.localPosition = -Vector3.forward;
        StealButtonClickPS.SetParticles(GameManager.Instance.EmptyParticles, 0);
        StealButtonClickPS.Play(true);
        btn.Shrink();
    }

    public System.Collections.IEnumerator HideStealButtons(int stealIslandIndex)
    {
        // Every button except stealIslandIndex shrinks. After 0.5 seconds all of them, the
        // selected one included, are deactivated and reset.
        ShrinkStealButtons(stealIslandIndex);
        yield return new WaitForSeconds(0.5f);
        DisableStealButtons();
    }

    void ShrinkStealButtons(int stealIslandIndex)
    {
        for (int i = 0; i < StealButtons.Length; i++)
        {
            var btn = StealButtons[i];

            // leave the steal button we selected visible
            if (i != stealIslandIndex)
            {
                btn.Shrink();
            }
        }
    }

    void DisableStealButtons()
    {
        for (int i = 0; i < StealButtons.Length; i++)
        {
            var btn = StealButtons[i];
            btn.gameObject.SetActive(false);
            btn.Reset();
        }
    }
    #endregion

    #region In-App Purchases

    public System.Collections.IEnumerator ShowPremiumStore(InAppType inAppType, AnalyticsManager.ExtraData extraData, string callerButton, string promoData = null)
    {
        // Returns before touching input while the wheel is spinning, animating or pressed.
        if (Wheel.Instance.IsSpinning 
            || WheelAnimationManager.Instance.IsPlaying()
            || Wheel.Instance.WheelButton.IsPressed )
        {
            yield break;
        }
        // Input is turned off before closing the left menu, the draggable panel and the map, so
        // the store opens unobstructed.
        LegacyInputManager.Instance.SetInputMode(InputMode.None, false);

        // Make sure we deactivate these to avoid blocking input for activating premium store
        if (SideMenu.Instance.LeftMenuIsOpen)
        {
            SideMenu.Instance.LeftMenu.InstantClose();
        }
        if (SideMenu.Instance.DraggbleUI.IsOpen)
        {
            yield return StartCoroutine(SideMenu.Instance.DraggbleUI.WaitSlideClose());
        }

        if (IslandMapPopup.IsOpen)
        {
            yield return StartCoroutine(CloseMap());
        }
        yield return StartCoroutine(PremiumStore.Instance.ShowStore(inAppType, extraData, 
            (PremiumStore.PremiumStoreAnalytics.OpenStoreButton)Enum.Parse(typeof(PremiumStore.PremiumStoreAnalytics.OpenStoreButton), callerButton),
            promoData));
    }

    public void ShowCashPremiumStore(string callerButton)
    {
        StartCoroutine(ShowPremiumStore(InAppType.Cash, AnalyticsManager.ExtraData.GUI, callerButton));
    }

    public void ShowSpinPremiumStore(string callerButton)
    {
        StartCoroutine(ShowPremiumStore(InAppType.Spins, AnalyticsManager.ExtraData.GUI, callerButton));
    }
    #endregion

    public void ShowResetPopup()
    {
        // Each call flips CanUseCheat, so opening the reset popup twice toggles it back.
        GameManager.Instance.CanUseCheat = !GameManager.Instance.CanUseCheat;
        StartCoroutine(MessagePopup.Show(MessagePopup.PopupType.Reset, false, -1));
    }

    public void ShowMapNavButton()
    {
        if (IslandCashCollector.Instance.IsEnabled && !IslandCashCollector.Instance.IsLocked && MapNavButton != null)
        {
            MapNavButton.Show(NavigationButton.Directions.Down, MapNavPosition.position);
        }
    }

    /// <summary>
    /// Despite its name, this only shows the slot navigation button at its right-side position, if
    /// that button still exists.
    /// </summary>
    public void ShowDailyBonusPopup()
    {
        if (SlotNavButton != null)
        {
            SlotNavButton.Show(NavigationButton.Directions.Down, SlotNavRightPosition.position);
        }
    }

    //Promo Codes
    public void ShowPromoCodeSuccess(int amount, PromoType promoType)
    {
        StartCoroutine(MessagePopup.Show(MessagePopup.PopupType.PromoCodeSuccess, false, -1, amount.ToString("N0"), promoType));
    }

    public void ShowPromoCodeProblemPopup()
    {
        StartCoroutine(MessagePopup.Show(MessagePopup.PopupType.PromoCodeProblem, false));
    }

    public void ShowPromoCodeUsedPopup()
    {
        StartCoroutine(MessagePopup.Show(MessagePopup.PopupType.PromoCodeAlreadyUsed, false));
    }

    public void ShowFacebookConnectedPopup()
    {
        StartCoroutine(FacebookConnectPopup.Show(FacebookConnect.ConnectPopupType.Connected));
    }

    public void ShowFacebookDisconnectPopup()
    {
        StartCoroutine(MessagePopup.Show(MessagePopup.PopupType.FacebookDisconnect, false));
    }

    public void ShowPromoCodeNonExistantPopup()
    {
        StartCoroutine(MessagePopup.Show(MessagePopup.PopupType.PromoCodeNonExistant, false));
    }

    public void ShowPromoCodeTappedPopup()
    {
        StartCoroutine(MessagePopup.Show(MessagePopup.PopupType.PromoCodeTapped, false));
    }

    public void ShowPromoCodeExpiredPopup()
    {
        StartCoroutine(MessagePopup.Show(MessagePopup.PopupType.PromoCodeExpired, false));
    }

    public System.Collections.IEnumerator CloseMap( System.Action callback = null)
    {
        // An open pirate shop is hidden first and its fade time awaited; then the map folds and
        // the callback runs after FoldingTime.
        if (IslandMapPopup.IslandMap.PirateShop.IsVisible)
        {
            IslandMapPopup.IslandMap.PirateShop.Hide();
            yield return new WaitForSeconds(IslandMapPopup.IslandMap.PirateShop.HideFadeTime);
        }

        IslandMapPopup.IslandMap.Close();
        yield return new WaitForSeconds(IslandMapPopup.IslandMap.FoldingTime);
        
        callback?.Invoke();
    }

    public void OnFacebookLike()
    {
        ExternalLinkManager.OpenFanPage();
    }

    public void VisitFanPage()
    {
        ExternalLinkManager.OpenFanPage();
    }

    private System.Collections.IEnumerator InviteFriends(string fromBtnStr)
    {
        // Only "nofriends" and "profile" are recognized; any other string is logged with the Error
        // analytics id.
        AnalyticsManager.ExtraData buttonId = AnalyticsManager.ExtraData.Error;
        if (fromBtnStr == "nofriends")
        {
            buttonId = AnalyticsManager.ExtraData.NoFriendsInviteBtn;
        }
        else if (fromBtnStr == "profile")
        {
            buttonId = AnalyticsManager.ExtraData.ProfileInviteBtn;
        }

        // The side menus are closed before the invite popup opens, mirroring ShowPremiumStore.
        if (SideMenu.Instance.LeftMenuIsOpen)
        {
            SideMenu.Instance.LeftMenu.InstantClose();
        }

        if (SideMenu.Instance.DraggbleUI.IsOpen)
        {
            yield return StartCoroutine(SideMenu.Instance.DraggbleUI.WaitSlideClose());
        }

        StartCoroutine(InvitePopup.Instance.Show(buttonId));
    }

    public void ShowFinalIslandMessage()
    {
        StartCoroutine(ActionPopup.ShowFinishedLastIsland());
        if (IslandShop.Instance.IsTabShowing)
        {
            StartCoroutine(IslandShop.Instance.SetIslandShopVisibility(false));
        }
    }

    public void ShowOutOfSpins()
    {
        StartCoroutine(MessagePopup.Show(MessagePopup.PopupType.OutOfSpins, false, -1));
    }

    public void ShowOutOfCash(ShopManager.OutOfCashPackageType type)
    {
        // The product type is set before the popup, so BuyCash later buys ShopManager's matching
        // OutOfCashProduct.
        ShopManager.Instance.SetOutOfCashProduct(type);
        StartCoroutine(GUIManager.Instance.MessagePopup.Show(MessagePopup.PopupType.OutOfCash, false, -1));
    }

    public void ShowOutOfCashTheft(NewsItem theft)
    {
        StartCoroutine(GUIManager.Instance.MessagePopup.Show(MessagePopup.PopupType.OutOfCashTheft, false, -1, theft));
    }

    public void BuyOutOfSpinsItem()
    {
        // Always buys the first item in the out-of-spins package from the login response, with the
        // result handled by OnPurchaseResponse.
        ShopManager.Instance.BuyItem(LoginResponseContainer.LoginResponse.OutOfSpinsPremiumPackage.Items[0].ID,
            InAppType.Spins, IAPManagerBase.PurchaseTriggerType.Popup, "OutOfSpins", OnPurchaseResponse);
    }

    public void BuyCash()
    {
        ShopManager.Instance.BuyItem(ShopManager.Instance.OutOfCashProduct.ID, InAppType.Cash,
            IAPManagerBase.PurchaseTriggerType.Popup, "OutOfCash", OnPurchaseResponse);
    }

    #region Defense Shield
    
    /// <summary>
    /// Show phase: the shield starts at 0.7 scale and tweens from 0 to 1 over
    /// DefenseShieldShowHideTime. When the tween completes, HideShield is scheduled after
    /// DefenseShieldHideWaitTime.
    /// </summary>
    public void ShowDefenseShield()
    {
        DefenseShield.gameObject.SetActive(true);
        DefenseShield.scale = Vector3.one * 0.7f;
        _valueToTween.OnValueChanged += OnShieldTweenChange;
        _valueToTween.OnTweenComplete += OnShieldTweenComplete;
        _valueToTween.Play(0,1,DefenseShieldShowHideTime, Easing.EaseType.ExpoIn, 0);
    }

    private void OnShieldTweenComplete()
    {
        // Invoke looks the method up by its string name, so renaming HideShield breaks this
        // schedule.
        Invoke("HideShield", DefenseShieldHideWaitTime);
    }

    void HideShield()
    {
        // Hide phase: the tween runs from 1 to 0, and its completion handler is swapped so that
        // completion unsubscribes everything and deactivates the shield.
        _valueToTween.Play(1, 0, DefenseShieldShowHideTime, Easing.EaseType.ExpoIn, 0);
        _valueToTween.OnTweenComplete -= OnShieldTweenComplete;
        _valueToTween.OnTweenComplete += OnShieldHideTweenComplete;
    }

    void OnShieldHideTweenComplete()
    {
        _valueToTween.OnValueChanged -= OnShieldTweenChange;
        _valueToTween.OnTweenComplete -= OnShieldHideTweenComplete;
        DefenseShield.gameObject.SetActive(false);
    }

    void OnShieldTweenChange(float currentValue)
    {
        // Scale and alpha follow the tween value; at 0.5 the scale is 0.85 and the alpha is 0.5.
        DefenseShield.scale = Vector3.Lerp(Vector3.one * 0.7f, Vector3.one , currentValue);
        DefenseShield.color = new Color(1, 1,1,currentValue);
    }

    /// <summary>
    /// Empty singleton hook; this class does its setup in Start instead.
    /// </summary>
    public override void Init()
    {
    }

    #endregion

    #region Promotional
    
    public void ShowPromotionalPopup(LoginResponse loginResponse)
    {
        StartCoroutine(this.ImagePopup.Show(loginResponse.PromotionalData));
    }

    public void ShowPromotionalIcon(LoginResponse loginResponse = null)
    {
        // Falls back to the stored login response when none is passed, and returns without showing
        // while the island map is open.
        if (loginResponse == null)
        {
            loginResponse = LoginResponseContainer.LoginResponse;
        }

        // Avoid showing during the map
        if (GUIManager.Instance.IslandMapPopup.IsOpen)
        {
            return;
        }

        PromotionalIconData d = ABVariableManager.GetPromotionalIconDataFromLoginResponse(loginResponse);
        StartCoroutine(PromoIcon.Show(d));
    }

    public void HidePromotionalIcon()
    {
        PromoIcon.Hide();
    }

    #endregion

    #region Queued Popups

    public void ShowQueuedPopups()
    {
        // Queued popups only run on the player's own island view, with no screen transition and no
        // wheel switch pending.
        if(TransitionManager.Instance == null || TransitionManager.Instance.IsTransitioning || TransitionManager.Instance.CurrentState != TransitionManager.TransitionState.MyIslandView)
        {
            return;
        }

        if(Wheel.Instance.IsPlayingSwitchAnimation || Wheel.Instance.HasQueuedWheelSwitch)
        {
            return;
        }

        // At most one queued popup opens per call, in priority order: news, Facebook connected,
        // invite, promotional, daily bonus. Each flag is cleared before its popup opens.
        if (LoginResponseContainer.AreNewsQueued)
        {
            LoginResponseContainer.AreNewsQueued = false;
            if(NewsMenu.Instance == null)
            {
                // The news flag is already cleared, so when NewsMenu is missing the news is
                // dropped and the max-cap check below is skipped.
                return;
            }
            StartCoroutine(NewsMenu.Instance.Show());
        }
        else if (LoginResponseContainer.IsFacebookConnectedQueued)
        {
            AnalyticsManager.LogFbConnectEvent(AnalyticsManager.ComplexEventType.FB_Connect_User_Gave_Permissions, AnalyticsManager.ExtraData.Empty);
            ShowFacebookConnectedPopup();
            LoginResponseContainer.IsFacebookConnectedQueued = false;
            // Remembering this makes the next call's invite popup log AfterFacebookConnect instead
            // of Login. With both flags queued, the first call shows the connected popup and the
            // second shows the invite.
            _showedFacebookConnected = true;
        }
        else if (LoginResponseContainer.ShowInvitePopup)
        {
            LoginResponseContainer.ShowInvitePopup = false;
            if(InvitePopup.Instance == null || InvitePopup.Instance.DidInviteAll)
            {
                return;
            }

            AnalyticsManager.ExtraData buttonId;
            if (_showedFacebookConnected)
            {
                _showedFacebookConnected = false;
                buttonId = AnalyticsManager.ExtraData.AfterFacebookConnect;
            }
            else
            {
                buttonId = AnalyticsManager.ExtraData.Login;
            }

            StartCoroutine(InvitePopup.Instance.Show(buttonId, true));
        }
        else if (LoginResponseContainer.IsPromotionalQueued)
        {
            LoginResponseContainer.IsPromotionalQueued = false;
            ShowPromotionalPopup(LoginResponseContainer.LoginResponse);
        }
        else if (LoginResponseContainer.IsDailyBonusQueued)
        {
            LoginResponseContainer.IsDailyBonusQueued = false;
            ShowDailyBonusPopup();
        }
        
        if (!_mapNavButtonHidden) //Avoid showing it if we were still in the tutorial at login. TryShowingMaxCapIcon is always getting called at transitions, but we cannot show the IP when the user has
        {                         //already collect the rewards in the map, since we won't get the correct is max message for the timer at that point.
            TryShowingMaxCapIcon();
        }
    }
    
    #endregion

    private void UpdateShop(PlayerIsland island)
    {
        // Subscribed to the client's island-changed event in Start; the shop is rebuilt for the
        // new island.
        StartCoroutine(IslandShop.Instance.UpdateShop(island, false));
    }

    private void GoToSlotMachine()
    {
        // All three GoTo helpers tag their transition with the DailyMiniPopup trigger.
        StartCoroutine(TransitionManager.Instance.TransitionTo(TransitionManager.TransitionState.SlotMachine, TransitionManager.TransitionTrigger.DailyMiniPopup));
    }

    private void GoToWheel()
    {
        StartCoroutine(TransitionManager.Instance.TransitionTo(TransitionManager.TransitionState.Wheel, TransitionManager.TransitionTrigger.DailyMiniPopup));
    }

    private void GoToIsland()
    {
        StartCoroutine(TransitionManager.Instance.TransitionTo(TransitionManager.TransitionState.MyIslandView, TransitionManager.TransitionTrigger.DailyMiniPopup));
    }

    #region Navigation Buttons

    public void ShowNavigationButtons()
    {
    }

    public void HideNavigationButtons()
    {
        // Null checks cover buttons already destroyed: the slot button nulls itself on destroy,
        // and the map button is removed in Start.
        if (SlotNavButton != null)
        {
            SlotNavButton.Hide();
        }

        if (MapNavButton != null)
        {
            MapNavButton.Hide();
            _mapNavButtonHidden = true;
        }
    }

    #endregion

    public void ShowFacebookConnectPopup(FacebookConnect.ConnectPopupType type)
    {
        StartCoroutine(FacebookConnectPopup.Show(type));
    }

    private void OnDestroy()
    {
        // Clearing the event drops every external IAP listener together with the client
        // subscriptions.
        OnSuccessfulIAP = null;
        CKMClient.Instance.OnServerResponse -= OnServerResponse;
        CKMClient.Instance.OnPlayerIslandChanged -= UpdateShop;
    }
}
