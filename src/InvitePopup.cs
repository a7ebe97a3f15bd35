/*
 * Shows the logged-in player's non-playing Facebook friends, minus any whose name is already saved
 * as invited, and lets the player mark friends one at a time, through a select all/none toggle, or
 * automatically through server dynamic parameters, then send invites through FacebookProxy. Init
 * builds the friend list once, Show picks one of three layouts and creates the list and filter
 * components on its first populated show, and Close fades out before OnCloseComplete restores
 * input and menus. TotalMarkedFriendCount is shared by the per-item marking callbacks and the bulk
 * mark/unmark methods. After a send, InviteCallback drops the sent friends from the list, appends
 * their names to SaveManager.InvitedFriends, and requests the full invite bonus from the server
 * once no friends remain.
 */
#region Includes

using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using MideRel.FacebookConnector.DataObjects;
using MideRel.Logs;
using MideRel.Utils;
using static MideRel.FacebookConnector.DataObjects.JBFBTypes;
using PirateKings.Input;
using UnityEngine;

#endregion
/// <summary>
/// A popup that shows the player's Facebook friends, and lets them select friends to invite to the game.
/// </summary>
public class InvitePopup : JellySingleton<InvitePopup, InvitePopup>
{
    #region Constants

    /// <summary>
    /// The {0} is filled with TotalMarkedFriendCount by UpdateSelectedFriendCount.
    /// </summary>
    const string SELECTED_AMOUNT_UNFORMATTED    = "{0} selected";
    /// <summary>
    /// Cap on TotalMarkedFriendCount. BeforeFriendMarkingChanged refuses to mark at or above it,
    /// and MarkMaxFriends stops marking once it is reached.
    /// </summary>
    const int MAX_SELECTED_FRIENDS              = 5000;
    /// <summary>
    /// Filled in Init with GameManager's formatted invite spin bonus.
    /// </summary>
    const string BOTTOM_REWARD_TEXT             = "{0} spins when your friend joins";
    /// <summary>
    /// Label scales for the two states of the select button, applied together with the matching
    /// label and color by the SelectButtonShowAs methods.
    /// </summary>
    const float SELECT_NONE_TEXT_SCALE          = 0.7f;
    const float SELECT_ALL_TEXT_SCALE           = 0.8f;
    const string SELECT_NONE_TEXT_LABEL         = "Select none";
    const string SELECT_ALL_TEXT_LABEL          = "Select all";
    
    #endregion

    #region Members

    /// <summary>
    /// Duration of the closing scale tween only; the opening tween in Show uses a fixed 0.75
    /// seconds.
    /// </summary>
    public float TweenTime = 0.5f;
    public float ItemVerticalSpacing = 10.0f;
    /// <summary>
    /// X scale of the progress filler when every friend is invited. UpdateFriendDisplay uses the
    /// "with present" value while Present is active and the other value otherwise.
    /// </summary>
    public float MaxFillerScaleWithPresent = 18.85f;
    public float MaxFillerScaleWithoutPresent = 19.8f;
    
    public InviteItem InviteItemPrefab;
    
    public tk2dSprite ContentSprite;
    
    [SerializeField] GameObject _filterSectionContainer;
    [SerializeField] bool _displayScrollbarInEditor = false;
    
    [SerializeField] exSpriteFont _selectAllNoneButtonText;
    [SerializeField] DynamicButton _selectAllNoneButton;
    [SerializeField] UnityEngine.UI.InputField _listFilterTextInput;
    [SerializeField] UnityEngine.UI.Text _visibleInputText;
    [SerializeField] exSpriteFont _bottomRewardText; 
    
    public tk2dSprite ProgressFiller;
    public exSpriteFont SelectedFriendsText;
    
    /// <summary>
    /// Spin reward displayed on the share button - for FB non-players.
    /// </summary>
    public exSpriteFont SpinAmount;
    
    /// <summary>
    /// Displays the number of marked friends that can be invited within the spin limit.
    /// </summary>
    public exSpriteFont SelectedAmount; 
    
    /// <summary>
    /// Full invite bonus spin reward.
    /// </summary>
    public exSpriteFont GiftSpinAmount;
    
    public exSpriteFont NoFriendsText;
    
    /// <summary>
    /// The "share" button.
    /// </summary>
    public UIButton InviteButton;

    public DynamicButton CollectButton;

    public GameObject Gift;
    public GameObject GiftText;
    public GameObject AlreadySentText;
    public GameObject ComeBackText;
    public GameObject Present;
    public GameObject TopBar;
    public GameObject LargeBubbleFx;
    public GameObject SmallBubbleFx;
    public ParticleSystem PresentFx;
    public Collider MiddleCollider;
    public Scrollbar Scrollbar;

    /// <summary>
    /// Holder object created by InitContentPivot under ContentSprite; the list and filter
    /// components are added to it on the first populated Show.
    /// </summary>
    Transform _content;
    bool _isDragging;
    float _itemGrossHeight;
    float _lastDelta;
    float _lastDragYPos;
    float _maxDrag;
    /// <summary>
    /// Non-playing friend count taken at each Show. It is the denominator of the "x/y Friends"
    /// progress, and close analytics compare it with _invitedFriends.
    /// </summary>
    int _originalFriendAmount;
    bool _scrollVelocityOn;
    /// <summary>
    /// Starts at the number of saved invited names in Init and grows by the number sent on each
    /// successful invite; it is the numerator of the progress display.
    /// </summary>
    int _invitedFriends;
    int _markedFriends;
    /// <summary>
    /// Marked friends gathered by SendClicked. InviteCallback removes rejected ones and treats
    /// whatever remains as sent.
    /// </summary>
    List<InviteDataObject> _usersToInvite;
    ScaleTween _scaleTween;
    GUIFader _guiFader;
    bool _isPopulated;
    /// <summary>
    /// Non-playing friends whose full name is not in the saved invited list, each wrapped with its
    /// mark state. Sorted by name and handed to the list filter as an array.
    /// </summary>
    List<InviteDataObject> _filteredNonPlayingFriends;
    ShakingObject _shakingPresent;
    float _contentPosY;
    float _maxContentPosY;
    float _absoluteY;
    bool _changedCollectButtonSprite;
    int _maxSelectedFriends;
    ListItemContainer2 _list;
    ItemListFilter _listFilter;
    /// <summary>
    /// Blocks a second Show while one is running. It is set in Show and cleared only at the end of
    /// OnCloseComplete, whereas IsOpen is true only from fade-in completion until Close.
    /// </summary>
    bool _isShowing;
    AnalyticsManager.ExtraData _buttonUsedToOpenPopup;
    
    #endregion

    #region Initialization
    /// <summary>
    /// Start hooks the Android back event and removes the scrollbar object, so Scrollbar is null
    /// from this point on.
    /// </summary>
    private void Start()
    {
        // Returning true from OnCloseEvent reports the back press as handled by this popup.
        AndroidInputManager.Instance.OnClosePopup += OnCloseEvent;

        Destroy(Scrollbar.gameObject);
        Scrollbar = null;
    }

    private bool OnCloseEvent()
    {
        //if this popup is open, close popup and cancel close event
        if (IsOpen)
        {
            Close();
            
            return true;
        }
        
        return false;
    }

    bool _initializedScrollbar;
    /// <summary>
    /// The body runs at most once. With no list yet it removes the scrollbar; otherwise it binds
    /// the scrollbar to _list.
    /// </summary>
    void InitializeScrollbar()
    {
        if (_initializedScrollbar)
        {
            return;
        }
        
        _initializedScrollbar = true;

        if (_list == null)
        {
            Destroy(Scrollbar.gameObject);
            Scrollbar = null;
            return;
        }
        
        Scrollbar.TargetScrollable = _list;

        Scrollbar.InitScrollbar();
    }
    #endregion

    #region Public Properties

    public int TotalMarkedFriendCount { get; private set; }

    public bool IsOpen { get; private set; }

    /// <summary>
    /// True when the login response says the invite bonus was already received, or when no filtered
    /// friends remain (a null list counts as zero). Example: three non-playing friends, all in the
    /// saved invited list, give a filtered count of 0 and so true.
    /// </summary>
    public bool DidInviteAll { get { return (LoginResponseContainer.LoginResponse.DidReceiveInviteBonus || (((_filteredNonPlayingFriends == null) ? 0 : _filteredNonPlayingFriends.Count) == 0)); } }

    #endregion

    #region Public Methods
    
    /// <summary>
    /// OnTouch and OnRelease bracket a drag. Update reads _lastDragYPos each frame to compute the
    /// scroll delta.
    /// </summary>
    public void OnTouch()
    {
        _lastDragYPos = Input.mousePosition.y;
        _isDragging = true;
    }

    public void OnRelease()
    {
        _isDragging = false;
        _scrollVelocityOn = true;
    }
    
    /// <summary>
    /// Shows the popup.
    /// </summary>
    /// <param name="buttonId">Reference to the button used to open this popup - for analytics purposes.</param>
    /// <param name="hideOtherMenus">Whether to hide the main menus (top, side, nav) while the popup is open.</param>
    public IEnumerator Show(AnalyticsManager.ExtraData buttonId, bool hideOtherMenus = true)
    {
        //don't show if already open
        if (_isShowing)
        {
            yield break;
        }

        // An unset id is only logged. Show continues and records it as the analytics source.
        if (buttonId == AnalyticsManager.ExtraData.Error)
        {
            Debug.LogError("Invite button id not set");
        }

        //logged out?
        if (!FacebookProxy.Instance.IsLoggedIn)
        {   
            //Show fb connect popup
            GUIManager.Instance.ShowFacebookConnectPopup(FacebookConnect.ConnectPopupType.Invite);
            
            yield break;
        }

        // Init deactivates this object, and Unity cannot start coroutines on an inactive
        // GameObject, so the object must be enabled before the StartCoroutine calls below.
        if (gameObject.activeSelf == false)
        {
            gameObject.SetActive(true);
        }
        
        _isShowing = true;
        
        if (hideOtherMenus && TopMenu.Instance.IsOpen)
        {
            StartCoroutine(TopMenu.Instance.Close(false, false));
        }
        
        GUIManager.Instance.HideTopRightMenu(true);
        GUIManager.Instance.HideSideMenu(true);
        GUIManager.Instance.HideNavigationButtons();
                
        // Snapshot used for the progress display and for the "invited all" flag in close
        // analytics.
        _originalFriendAmount = FacebookProxy.Instance.NonPlayingFriends.Count;
        
        #region Analytics
        AnalyticsManager.LogInvitePopupOpened(buttonId);
        _buttonUsedToOpenPopup = buttonId;
        #endregion

        // Input stays blocked during the fade-in; OnShowComplete then switches it to GuiOnly.
        LegacyInputManager.Instance.SetInputMode(InputMode.None, true);
        
        // Three layouts follow: no non-playing friends at all (close button only), everything
        // already invited (gift view), or the invitable list. This first check uses the raw
        // FacebookProxy list, not the filtered one.
        if (FacebookProxy.Instance.NonPlayingFriends.Count == 0)
        {
            // The flag is shared with the all-invited branch, so whichever branch runs first sets
            // the label and the other branch's conditional change is skipped on later shows.
            if (!_changedCollectButtonSprite)
            {
                CollectButton.ChangeVisual("CLOSE", DynamicButton.ButtonColor.Blue);
                _changedCollectButtonSprite = true;
            }
            
            TopBar.SetActive(false);
            SelectedAmount.gameObject.SetActive(false);
            Present.SetActive(false);
            InviteButton.gameObject.SetActive(false);
            CollectButton.gameObject.SetActive(true);
            CollectButton.ChangeVisual("CLOSE", DynamicButton.ButtonColor.Blue);
            NoFriendsText.gameObject.SetActive(true);
            _filterSectionContainer.SetActive(false);
            _bottomRewardText.gameObject.SetActive(false);
        }
        else if (DidInviteAll)
        {
            _bottomRewardText.gameObject.SetActive(false);
            _filterSectionContainer.SetActive(false);
            
            if (!_changedCollectButtonSprite)
            {
                CollectButton.ChangeVisual("OK", DynamicButton.ButtonColor.Blue);
                _changedCollectButtonSprite = true;
            }

            ShowAlreadyGotGiftText();
            
            // Setting invited equal to the original count makes the progress read full, so the
            // filler reaches its maximum scale.
            _invitedFriends = _originalFriendAmount;
            UpdateFriendDisplay();
            ShowGift();
        }
        else
        {
            _bottomRewardText.gameObject.SetActive(true);
            _filterSectionContainer.SetActive(true);
            
            // The list and filter are created and filled only on the first populated Show. Later
            // shows reuse them until ClearFriendsListItems resets the flag.
            if (!_isPopulated)
            {
                _list = _content.gameObject.AddComponent<ListItemContainer2>();
                _listFilter = _list.gameObject.AddComponent<ItemListFilter>(); 
                _listFilter.OnListPopulate += OnFilterListPopulate;
                
                // The list is sized to the content sprite's bounds height.
                _list.Init(70, ContentSprite.GetBounds().size.y, 0, false);
                
                // Sorting by full name before building the array makes items appear
                // alphabetically; InviteCallback re-sorts the same way after removing entries.
                _filteredNonPlayingFriends.Sort(CompareFriends);              
                _listFilter.Initialize(_list, InviteItemPrefab, _filteredNonPlayingFriends.ToArray(), _listFilterTextInput, null, null, _visibleInputText);

                UpdateFriendDisplay();
                _isPopulated = true;
            }
            
            // Pre-marking is on only when the server parameter is "1"; a missing parameter
            // defaults to "0".
            if(LoginResponseContainer.LoginResponse.GetDynamicParameterByName(DynamicParameterStrings.MARK_ALL_FRIENDS_ON_POPUP_OPEN, "0") == "1")
            {
                // MarkMaxFriends marks in list order regardless of the filter, up to the cap.
                MarkMaxFriends();
            }
            
            UpdateSelectedFriendCount();
        }
        
        // The search filter is cleared on every show. It stays null in the two non-list layouts
        // until a populated Show has run.
        if(_listFilter != null)
        {
            _listFilter.ClearFilter(); 
        }

        _guiFader.RefreshChildren();

        // The popup starts at half scale and tweens to full with an overshoot ease while the fader
        // fades in; OnShowComplete runs after the fade.
        transform.localScale = Vector3.one * 0.5f;

        _scaleTween.Play(Vector3.one, 0.75f, Easing.EaseType.easeOutBack);

        DarkBackgrounds.Instance.Show(DarkBackgrounds.BackgroundType.PopupBackground);
        StartCoroutine(_guiFader.FadeIn(OnShowComplete));
    }
    
    /// <summary>
    /// Clears all friends list items and their data objects.
    /// </summary>
    public void ClearFriendsListItems()
    {
        // Only the flag is reset; the next Show in the invitable branch builds the list again.
        _isPopulated = false;
    }
    
    /// <summary>
    /// Checks server for inviteBonus data and shows the gift on the popup.
    /// </summary>
    void AttemptGetGift()
    {
        // The server answer is handled by OnReceiveFullInviteBonus, which shows the gift.
        CKMClient.Instance.ReceiveFullInviteBonus(OnReceiveFullInviteBonus);
    }
    
    /// <summary>
    /// Shows the spin gift to the user (but needs to be collected).
    /// </summary>
    void ShowGift(bool playPresentFx = false, bool playPresentSFX = false)
    {
        // The gift view hides the list, the selected count, the filter and the share button, and
        // shows the collect button.
        _content.gameObject.SetActive(false);
        SelectedAmount.gameObject.SetActive(false);
        _filterSectionContainer.gameObject.SetActive(false);
        CollectButton.gameObject.SetActive(true);
        InviteButton.gameObject.SetActive(false);
        
        Gift.SetActive(true);
        Present.SetActive(false);

        if (playPresentFx)
        {
            // OpenPresent stops the shaking and plays the present particles for one second.
            StartCoroutine(OpenPresent());
        }
        else
        {
            PresentFx.gameObject.SetActive(false);
        }
        
        UpdateFriendDisplay();

        if (playPresentSFX)
        {
            AudioManager.Instance.PlayFX(AudioManager.SoundFXType.ShopItemBuiltStar);
        }
    }
    
    IEnumerator OpenPresent()
    {
        // This string overload stops the coroutine because RepeatShakePresent is started with the
        // string form of StartCoroutine.
        StopCoroutine("RepeatShakePresent");
        PresentFx.gameObject.SetActive(true);
        PresentFx.Play(true);
        yield return new WaitForSeconds(1);
        PresentFx.gameObject.SetActive(false);
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// A connection failure returns without showing the gift. An invalid response logs an error and
    /// switches to the "already sent" text, but still shows the gift. A valid response refreshes
    /// the spin bar from the latest player spins.
    /// </summary>
    void OnReceiveFullInviteBonus(BaseServerResponse baseServerResponse)
    {
        // Don't display anything otherwise, since network failures are handled by this common callback. 
        if (baseServerResponse.IsConnectionFailure)
            return;
        
        if (baseServerResponse.IsValid == false)
        {
            Debug.LogError("Invalid server response. Error code: " + baseServerResponse.ErrorCode);
            ShowAlreadyGotGiftText();
        }
        else
        {
            SpinBar.Instance.UpdateSpinsBarVisual(CKMClient.Instance.LatestPlayerImage.Spins);

        }
        
        ShowGift(true, true);
    }

    /// <summary>
    /// Returns false at the first visible friend that is not marked. The loop also stops once
    /// TotalMarkedFriendCount reaches MAX_SELECTED_FRIENDS, and then returns true without scanning
    /// further; empty filter results also give true.
    /// </summary>
    bool AreAllVisibileFriendsMarkedAsSelected()
    {
        //search through the list whether an unselected item is visible
        for(int i = 0; i < _filteredNonPlayingFriends.Count && TotalMarkedFriendCount < MAX_SELECTED_FRIENDS; ++i)
        {
            InviteDataObject invitableUser = _filteredNonPlayingFriends[i];
            
            bool isUserVisible = _listFilter.CurrentFilterResults.Contains(invitableUser);

            if(isUserVisible && !invitableUser.isMarked)
            {
                return false;
            }
        }

        return true;
    }
    
    void SelectButtonShowAsSelectAll()
    {
       _selectAllNoneButton.ChangeVisual(SELECT_ALL_TEXT_LABEL, DynamicButton.ButtonColor.BlueSmall);
       _selectAllNoneButtonText.scale = Vector2.one * SELECT_ALL_TEXT_SCALE;
    }

    void SelectButtonShowAsSelectNone()
    {
        _selectAllNoneButton.ChangeVisual(SELECT_NONE_TEXT_LABEL, DynamicButton.ButtonColor.LightBrownSmall);
        _selectAllNoneButtonText.scale = Vector2.one * SELECT_NONE_TEXT_SCALE;
    }

    /// <summary>
    /// The button reads "Select none" when every visible friend is marked, and "Select all"
    /// otherwise.
    /// </summary>
    void ManageSelectButtonDisplay()
    {
        if(AreAllVisibileFriendsMarkedAsSelected())
        {
            SelectButtonShowAsSelectNone();
        }
        else
        {
            SelectButtonShowAsSelectAll();
        }
    }

    /// <summary>
    /// Subscribed in Show, so the label is re-evaluated whenever the filter raises OnListPopulate
    /// for a new visible subset.
    /// </summary>
    void OnFilterListPopulate()
    {
        ManageSelectButtonDisplay();
    }

    /// <summary>
    /// Marks each visible, unmarked friend and counts it, then refreshes the shown items and the
    /// selected label.
    /// </summary>
    void MarkAllFilteredFriendsAsSelected()
    {
        for(int i = 0; i < _filteredNonPlayingFriends.Count; ++i)
        {
            InviteDataObject invitableUser = _filteredNonPlayingFriends[i];

            bool isUserVisible = _listFilter.CurrentFilterResults.Contains(invitableUser);

            if(isUserVisible && !invitableUser.isMarked)
            {
                invitableUser.isMarked = true;
                ++TotalMarkedFriendCount;
            }
        }
        
        _list.UpdateVisibileList();

        UpdateSelectedFriendCount();
    }

    /// <summary>
    /// Mirror of the mark method: unmarks each visible marked friend, decrements the count, then
    /// refreshes the items and the label.
    /// </summary>
    void UnmarkAllFilteredFriendsAsSelected()
    {
        for(int i = 0; i < _filteredNonPlayingFriends.Count && TotalMarkedFriendCount < MAX_SELECTED_FRIENDS; ++i)
        {
            InviteDataObject invitableUser = _filteredNonPlayingFriends[i];

            bool isUserVisible = _listFilter.CurrentFilterResults.Contains(invitableUser);
        
            if(isUserVisible && invitableUser.isMarked)
            {
                invitableUser.isMarked = false;
                --TotalMarkedFriendCount;
            }
        }
        
        _list.UpdateVisibileList();

        UpdateSelectedFriendCount();
    }

    /// <summary>
    /// Marks unmarked friends in list (name) order whether visible or not, stopping once the count
    /// reaches the cap. Example: with 6000 unmarked friends, the first 5000 by name are marked.
    /// </summary>
    void MarkMaxFriends()
    {
        for(int i = 0; i < _filteredNonPlayingFriends.Count && TotalMarkedFriendCount < MAX_SELECTED_FRIENDS; ++i)
        {
            InviteDataObject invitableUser = _filteredNonPlayingFriends[i];
        
            if(invitableUser.isMarked)
            {
                continue;
            }
            
            invitableUser.isMarked = true;
            ++TotalMarkedFriendCount;
        }
        
        _list.UpdateVisibileList();

        UpdateSelectedFriendCount();
    }
    void ShowAlreadyGotGiftText()
    {
        GiftText.SetActive(false);
        AlreadySentText.SetActive(true);
        ComeBackText.SetActive(true);
    }
    
    /// <summary>
    /// After the fade-in, GUI input is enabled and the bubbles start. If the present is shown, it
    /// starts shaking after a one-second delay. IsOpen is set last, so the back key can close the
    /// popup only from here on.
    /// </summary>
    void OnShowComplete()
    {
        LegacyInputManager.Instance.SetInputMode(InputMode.GuiOnly, true);
        SetBubbleFxActivity(true);

        if (Present.activeSelf)
        {
            StartCoroutine("RepeatShakePresent", 1);
        }

        IsOpen = true;
    }

    /// <summary>
    /// IsOpen is cleared first, so a back press during the fade-out is not handled here again.
    /// Analytics get whether the invited count equals the original friend count.
    /// </summary>
    public void Close()
    {
        IsOpen = false;
        
        StopCoroutine("RepeatShakePresent");
        SetBubbleFxActivity(false);
        
        // Analytics
        AnalyticsManager.LogInvitePopupClosed(_originalFriendAmount == _invitedFriends, _buttonUsedToOpenPopup);

        LegacyInputManager.Instance.SetInputMode(InputMode.None, false);
        // The fade-out calls OnCloseComplete when done, while the scale tween shrinks the popup to
        // 0.75 at the same time.
        _guiFader.FadeOut(OnCloseComplete, true);
        
        _scaleTween.Play(Vector3.one * 0.75f, TweenTime, Easing.EaseType.easeOutBack);
    }

    void SetBubbleFxActivity(bool isEnabled)
    {
        LargeBubbleFx.gameObject.SetActive(isEnabled);
        SmallBubbleFx.gameObject.SetActive(isEnabled);
    }
    
    /// <summary>
    /// Restores the background and input, hides the popup, shows the menus unless the top menu is
    /// open, releases queued popups, and clears _isShowing last so Show can run again.
    /// </summary>
    void OnCloseComplete()
    {
        DarkBackgrounds.Instance.Close(DarkBackgrounds.BackgroundType.PopupBackground);
        
        LegacyInputManager.Instance.ClearInputLock();
        LegacyInputManager.Instance.SetInputMode(InputMode.All, false);
       
        gameObject.SetActive(false);
    
        
        if(TopMenu.Instance.IsOpen == false)
        {
            GUIManager.Instance.ShowSideMenu();
            GUIManager.Instance.ShowTopRightMenu();
            GUIManager.Instance.ShowNavigationButtons();
        }
        
        GUIManager.Instance.ShowQueuedPopups();
        
        _isShowing = false;
    }

    /// <summary>
    /// While dragging, the mouse is polled each frame. Mouse up ends the drag and releases the
    /// scroll; otherwise the vertical movement is forwarded. Example: last y 300 and current y 280
    /// pass a delta of -20 to UpdateScroll.
    /// </summary>
    void Update()
    {
        if(_isDragging && _list != null)
        {
            if(Input.GetMouseButtonUp(0))
            {
                _isDragging = false;
                _list.ScrollRelease();
            }
            else
            {
                float delta = Input.mousePosition.y - _lastDragYPos;
                _lastDragYPos = Input.mousePosition.y;
                _list.UpdateScroll(delta, true);
            }

        }
    }
    
    /// <summary>
    /// Determines whether we're allowed to mark/unmark a friend, according to whether we're over the max allowed invites at once.
    /// </summary>
    /// <returns><c>true</c> if allowed to mark/unmark.</returns>
    /// <param name="AddFriend">Indicates to the method whether we want to add or remove a friend.</param>
    public bool BeforeFriendMarkingChanged(bool AddFriend)
    {
        // Called by items before a change. Adding is refused at the cap, leaving the count
        // unchanged; removing is always allowed and decrements the count. Example: with a count of
        // 5000, an add returns false.
        if (AddFriend && TotalMarkedFriendCount >= MAX_SELECTED_FRIENDS)
        {
            return false;
        }
        
        TotalMarkedFriendCount += AddFriend ? 1 : -1;

        UpdateSelectedFriendCount();
        
        return true;
    }
    
    /// <summary>
    /// A callback letting us know after we've marked/unmarked a friend.
    /// </summary>
    /// <param name="AddFriend">Indicates to the method whether we want to add or remove a friend.</param>
    public void AfterFriendMarkingChanged(bool AddFriend)
    {
        // After an unmark the label goes straight to "Select all" without a scan. After a mark,
        // the full visibility scan decides the label.
        if(!AddFriend)
        {
            //handles any case for both marking or unmarking
            SelectButtonShowAsSelectAll(); 
        }
        else
        {
            ManageSelectButtonDisplay();
        }
    }

    void UpdateSelectedFriendCount()
    {
        //update the label
        SelectedAmount.text = string.Format(SELECTED_AMOUNT_UNFORMATTED, TotalMarkedFriendCount);
        SelectedAmount.Commit();
    }

    /// <summary>
    /// Filler x scale is invited/original times the max scale, with a minimum of 1 once anyone is
    /// invited and 0 otherwise. Example: 5 of 20 invited with the present shown gives 0.25 × 18.85
    /// = 4.7125.
    /// </summary>
    void UpdateFriendDisplay()
    {
        SelectedFriendsText.text = string.Format("{0}/{1} Friends", _invitedFriends, _originalFriendAmount);
        SelectedFriendsText.Commit();

        float maxFillerScale = Present.activeSelf ? MaxFillerScaleWithPresent : MaxFillerScaleWithoutPresent; 
        float xScale = 0.0f;
        
        if (_invitedFriends > 0)
        {
            xScale = (float) _invitedFriends / (float) _originalFriendAmount * maxFillerScale;
            xScale = Mathf.Max(xScale, 1.0f);
        }
        
        ProgressFiller.scale = new Vector3(xScale, 1, 1);
    }

    /// <summary>
    /// The button and its collider are disabled to prevent a double send. They are re-enabled on an
    /// empty selection or in InviteCallback. Every marked friend is collected, not only the visible
    /// ones.
    /// </summary>
    void SendClicked()
    {
        InviteButton.enabled = false;
        InviteButton.GetComponent<Collider>().enabled = false;

        //filter out the marked users
        _usersToInvite = new List<InviteDataObject>();
        
        for(int i = 0; i < _filteredNonPlayingFriends.Count; ++i)
        {
            InviteDataObject dataObject = _filteredNonPlayingFriends[i];
            
            if(!dataObject.isMarked)
            {
                continue;
            }
                
            _usersToInvite.Add(dataObject);
        }
        
        //no one to invite?
        if(_usersToInvite.Count == 0)
        {
            InviteButton.enabled = true;
            InviteButton.GetComponent<Collider>().enabled = true;

            return;
        }
        
        string[] usersToInviteIDs = new string[_usersToInvite.Count];

        for(int i = 0; i < _usersToInvite.Count; ++i)
        {
            // Scoped ids are sent, and InviteCallback compares rejected ids against the same
            // field.
            usersToInviteIDs[i] = _usersToInvite[i].facebookUser.ScopedId;
        }
        
        FacebookProxy.Instance.SendInviteToFriends(usersToInviteIDs, InviteCallback);
        
        #region Analytics
        // Analytics
        AnalyticsManager.LogInviteFbAction(
            AnalyticsManager.ComplexEventType.Invite_Show_FB_Popup, 
            _usersToInvite.Count, 
            _buttonUsedToOpenPopup);
        #endregion
    }

    /// <summary>
    /// If the send fails and every friend is rejected, only cancel analytics are logged and the
    /// marks stay as they were. If some are rejected, those are dropped and the rest are processed
    /// as sent. Example: 4 sent with 1 rejected counts as 3 invited.
    /// </summary>
    void InviteCallback(bool didSucceed, string requestId, string[] rejectedIds, string reason)
    {
        JalsaVio.Log("Got invite callback with success {0}", JalsaVio.LogLevelType.Log, didSucceed);
        //unlock the send button
        InviteButton.enabled = true;
        InviteButton.GetComponent<Collider>().enabled = true;
        
        if(!didSucceed)
        {
            //if every user rejected the invite, some message should appear
            if(rejectedIds.Length == _usersToInvite.Count)
            {
                #region Analytics
                AnalyticsManager.LogInviteFbAction(
                    AnalyticsManager.ComplexEventType.Invite_FB_Invites_Canceled, 
                    _usersToInvite.Count, 
                    _buttonUsedToOpenPopup);   
                #endregion
                
                return;
            }
            
            //filter out all rejected ids
            List<InviteDataObject> friendsToRemove = new List<InviteDataObject>();
            
            foreach(InviteDataObject invitableUser in _usersToInvite)
            {
                for(int i = 0; i < rejectedIds.Length; ++i)
                {
                    if(invitableUser.facebookUser.ScopedId == rejectedIds[i])
                    {
                        friendsToRemove.Add(invitableUser);
                    }
                }
            }
            
            //return the non-rejected friends back to the normal list
            foreach(InviteDataObject invitableUser in friendsToRemove)
            {
                _usersToInvite.Remove(invitableUser);
            }
        }

        //success means at least one of the friends joined the game. Update analytics
        JellySingletonHolder<UserTrackingManager,UserTrackingManager>.Instance.ReportInviteSent(_usersToInvite.Count);
        
        //only add this "successful" invite amount to the facebook invited friend list
        string[] invitedFriends = InvitedFriends();
        // Starts from the saved names still present among the non-playing friends (see
        // InvitedFriends), then appends the newly invited names.
        System.Collections.ArrayList newInvitesList = new System.Collections.ArrayList();
        newInvitesList.AddRange(invitedFriends);

        if(_usersToInvite != null)
        {
            foreach(InviteDataObject invitableUser in _usersToInvite)
            {
                newInvitesList.Add(invitableUser.facebookUser.FullName);
                
                int index = 0;
                
                bool removedInvite = false;
                
                // Friends are matched by full name, and only the first entry with that name is
                // removed.
                foreach(InviteDataObject friend in _filteredNonPlayingFriends)
                {
                    if(friend.facebookUser.FullName == invitableUser.facebookUser.FullName)
                    {
                        removedInvite = true;
                        break;
                    }
                    
                    ++index;
                }
                
                if(removedInvite)
                {
                    _filteredNonPlayingFriends.RemoveAt(index);
                }
            }
        }
        
        //re-sort the friends
        _filteredNonPlayingFriends.Sort(CompareFriends);
        
        //update the list
        _listFilter.Initialize(_list, InviteItemPrefab, _filteredNonPlayingFriends.ToArray(), _listFilterTextInput, null, null, _visibleInputText);

        //save invited friends
        SaveManager.InvitedFriends = (string[])newInvitesList.ToArray(typeof(string));
        
        //update data
        TotalMarkedFriendCount -= _usersToInvite.Count;
        // The count of sent friends is subtracted from the marked total and added to the invited
        // total, since every sent friend had been marked.
        _invitedFriends += _usersToInvite.Count;

        #region Analytics
        AnalyticsManager.LogInviteFbAction(
            AnalyticsManager.ComplexEventType.Invite_FB_Invites_Sent, 
            _usersToInvite.Count, 
            _buttonUsedToOpenPopup);

        #endregion
        
        _maxSelectedFriends = Mathf.Min(50, _filteredNonPlayingFriends.Count);
        
        // Once nothing is left to invite, the bonus is requested and the gift appears from the
        // server callback; otherwise the optional re-marking applies.
        if (DidInviteAll)
        {
            AttemptGetGift();
        }
        else
        {
            if(LoginResponseContainer.LoginResponse.GetDynamicParameterByName(DynamicParameterStrings.MARK_ALL_FRIENDS_AFTER_INVITE, "0") == "1")
            {
                MarkMaxFriends();
            }
        }

        UpdateFriendDisplay();
        UpdateSelectedFriendCount();
    }

    /// <summary>
    /// Culture-sensitive comparison of full names, used for both sorts.
    /// </summary>
    int CompareFriends(InviteDataObject friend1, InviteDataObject friend2)
    {
        return string.Compare(friend1.facebookUser.FullName, friend2.facebookUser.FullName);
    }

    /// <summary>
    /// Uses the same visibility check as the label: it unmarks all visible friends when all are
    /// marked, and marks them otherwise.
    /// </summary>
    void ClickSelectAllNone()
    {
        if(AreAllVisibileFriendsMarkedAsSelected())
        {
            UnmarkAllFilteredFriendsAsSelected();
        }
        else
        {
            MarkAllFilteredFriendsAsSelected();
        }
        
        //update select-all-none for next time
        ManageSelectButtonDisplay();
    }
    
    /// <summary>
    /// Waits the given delay, then shakes forever. Random.Range with ints excludes the maximum, so
    /// the pauses are 2, 3 or 4 seconds. The loop is stopped by name in OpenPresent and Close.
    /// </summary>
    IEnumerator RepeatShakePresent(float delay)
    {
        yield return new WaitForSeconds(delay);

        while (true)
        {
            ShakePresent();

            yield return new WaitForSeconds(Random.Range(2, 5));
        }
    }

    void ShakePresent()
    {
        _shakingPresent.Shake();
    }

    /// <summary>
    /// Creates the list's parent as a child of ContentSprite, offset 4 units along negative z.
    /// </summary>
    void InitContentPivot()
    {
        GameObject pivotHolder = new GameObject("Content Holder");

        _content = pivotHolder.transform;
        _content.parent = ContentSprite.transform;
        _content.localPosition = Vector3.zero + Vector3.back * 4;
    }

    #endregion

    #region JellySingleton

    /// <summary>
    /// A missing proxy destroys the popup. When logged out, Init returns before any setup, so the
    /// fader, tween, content holder and friend list are left unset.
    /// </summary>
    public override void Init()
    {
        if (FacebookProxy.Instance == null)
        {
            Destroy(gameObject);
            return;
        }
        
        if (!FacebookProxy.Instance.IsLoggedIn)
        {
            return;
        }
        
        _guiFader = GetComponent<GUIFader>();
        _scaleTween = gameObject.AddComponent<ScaleTween>();
        _shakingPresent = Present.GetComponent<ShakingObject>();
        
        InitContentPivot();
        
        ProgressFiller.scale = new Vector3(0, 1, 1);

        // The InvitePopup and Daily spin are pretty similar and share the same prefab.
        transform.localPosition = new Vector3(transform.localPosition.x, 0, transform.localPosition.z);

        // Populate rewards button
        GiftSpinAmount.text = LoginResponseContainer.LoginResponse.Variables.invite_all_spins_amount_bonus.ToString("N0");
        GiftSpinAmount.Commit();

        // Our spin amounts are a special case (multiplied by a game multiplier from the server).
        SpinAmount.text = GameManager.Instance.InviteSpinBonusFormatted;
        SpinAmount.Commit();

        _bottomRewardText.text = string.Format(BOTTOM_REWARD_TEXT, GameManager.Instance.InviteSpinBonusFormatted);
        _bottomRewardText.Commit();
        
        CollectButton.Initialize();
        
        InviteButton.Initialize();
        
        // Friends are excluded by comparing full names against the saved invited names.
        _filteredNonPlayingFriends = new List<InviteDataObject>();

        string[] invitedFriends = SaveManager.InvitedFriends;

        if (FacebookProxy.Instance.NonPlayingFriends != null)
        {
            foreach (SimpleFacebookUser friend in FacebookProxy.Instance.NonPlayingFriends)
            {
                bool skip = false;
                
                foreach (string invitedFriend in invitedFriends)
                {
                    if (invitedFriend.Equals(friend.FullName))
                    {
                        skip = true;
                        break;
                    }
                }
                
                if(skip)
                {
                    continue;
                }
                
                _filteredNonPlayingFriends.Add(new InviteDataObject(friend, false));
            }
        }
        
        // Starts from the full saved list, including names that are no longer non-playing friends.
        _invitedFriends = invitedFriends.Length;
        
        Gift.SetActive(false);
        CollectButton.gameObject.SetActive(false);
        // Hidden until Show re-enables the object.
        gameObject.SetActive(false);
        
        // Present starts visible, which selects the "with present" filler maximum until ShowGift
        // hides it.
        Present.SetActive(true);
        
        _maxSelectedFriends = (_filteredNonPlayingFriends.Count > MAX_SELECTED_FRIENDS) ? MAX_SELECTED_FRIENDS : _filteredNonPlayingFriends.Count;
    }
    
    /// <summary>
    /// Returns the saved names still found among the current non-playing friends, or all saved
    /// names when that list is null. It iterates a copy, so removing entries during the loop is
    /// allowed.
    /// </summary>
    string[] InvitedFriends()
    {
        List<string> invitedFriends = new List<string>(SaveManager.InvitedFriends);
        ReadOnlyCollection<SimpleFacebookUser> currentFriends = FacebookProxy.Instance.NonPlayingFriends;
        
        if (currentFriends != null)
        {
            foreach (string invitedFriend in invitedFriends.ToArray())
            {
                bool didFindFriend = false;
                
                foreach (SimpleFacebookUser actualFriend in currentFriends)
                {
                    if (invitedFriend.Equals(actualFriend.FullName))
                    {
                        didFindFriend = true;
                        break;
                    }
                }

                if (!didFindFriend)
                {
                    invitedFriends.Remove(invitedFriend);
                }
            }
        }
        
        return invitedFriends.ToArray();
    }

    #endregion Initialize
}
