/*
 * Drives a panel that slides down from the top of the screen with a scrolling content area beneath
 * it. Show saves the current input mode and lock, hides other GUI, tweens the panel in and usually
 * opens the content; SwitchContent closes the open content and shows another, and Close reverses
 * Show. ShowContent later restores the input mode and lock that Show or SwitchContent saved. While
 * a touch is held, Update passes the vertical drag distance to the active list container. Init
 * must have run, because it computes the open and closed positions and finds the footer button.
 */
using System.Collections;
using PirateKings.Input;
using UnityEngine;

[RequireComponent(typeof (MoveTween))]
public class TopMenu :
    JellySingleton<TopMenu, TopMenu>,
    ITouchable
{

    #region Configuration variables
    public Easing.EaseType CloseContentEase = Easing.EaseType.EaseOutExpo;
    public Easing.EaseType CloseTabEase = Easing.EaseType.EaseOutExpo;
    public float CloseTabOffset = -38.0f;
    public Easing.EaseType ShowContentEase = Easing.EaseType.EaseOutExpo;
    public float ShowContentTime = 0.75f;
    public Easing.EaseType ShowTabEase = Easing.EaseType.EaseOutExpo;
    public float ShowTabTime = 0.3f;
    public Easing.EaseType SwitchContentCloseEase = Easing.EaseType.EaseOutExpo;
    public Easing.EaseType SwitchContentShowEase = Easing.EaseType.EaseOutExpo;
    public float SwitchContentTime = 0.40f;
    public Vector3 WoodBackgroundWebScale = new Vector3(1.45f, 1.45f, 1.0f);
    public float WoodBackgroundPositionY = 48.15f;
    public float BackgroundWebDimensionX = 927f;
    public float FoldWebWidth = 3.35f;
    public Vector3 IconBackgroundWebPosition = new Vector3(-320.5444f, -138.1885f, -1f);
    public float ScrollColliderCenterWeb = -40.27f;
    public float ScrollColliderSizeWeb = 839.6f;

    #endregion

    #region State variables
    public bool IsContentOpen { get; private set; }
    public bool IsVisible { get; private set; }
    public float BottomYPosition { get; private set; }
    /// <summary>
    /// This follows the object's active state, which Show turns on and Close, or the delayed Start,
    /// turns off. It is separate from IsVisible.
    /// </summary>
    public bool IsOpen {
        get { return gameObject.activeSelf; }
    }
    #endregion

    #region Inspector variables
    public const int VISIBLE_FRIEND_AMOUNT = 5;
    public Transform Scroll;
    public tk2dSlicedSprite Background;
    public tk2dSlicedSprite BottomBackground;
    public Resizable3Slice ScrollFold;
    public Transform CloseTab;
    public Transform Content;
    public Transform WoodBackground;
    //Web
    public Transform LoadingIconPosition;
    public Transform LoadingIconWebPosition;

    public GameObject IconBackground;

    public exSpriteFont Title;
    #endregion

    #region Private variables
    private Vector3 _bgClosePos;
    private Vector3 _bgCloseWithFooterPos;
    private Vector3 _bgOpenPos;
    /// <summary>
    /// Overwritten in Show and SwitchContent, and applied by ShowContent once the content has
    /// finished opening.
    /// </summary>
    private PirateKings.Input.InputMode _currentInputType = PirateKings.Input.InputMode.GuiOnly;
    private ITopMenuContent _currentContent;
    private GameObject _currentContentGO;
    private IListItemContainer _currentListContainer;
    private bool _isDragging;
    /// <summary>
    /// Set from showOnlyTopBar in Show and cleared by UnpinTop. It decides whether Close keeps the
    /// panel up or hides it fully.
    /// </summary>
    private bool _isTopPinned;
    private float _lastDragYPos;
    private Vector3 _openedPos;
    private UIButton _footerCloseButton;
    /// <summary>
    /// True when CloseContent left the scroll at the footer position instead of fully closed. Close
    /// uses it to move the scroll the rest of the way.
    /// </summary>
    private bool _isFooterShown;
    private bool _inputLockEnabled;
    private tk2dSprite _woodBackgroundSprite;
    private BoxCollider _scrollCollider;

    #endregion



    #region Public methods

    public void OnRelease() { }
    /// <summary>
    /// Starts a drag and records the pointer height, so Update can measure movement from this
    /// point.
    /// </summary>
    public void OnTouch()
    {
        _isDragging = true;
        _lastDragYPos = UnityEngine.Input.mousePosition.y;
    }

    public override void Init()
    {
        // Nothing is set up until the game manager reports it is initialised. A call made too
        // early leaves every cached position and reference unset.
        if (!GameManager.Instance.IsInit)
            return;

        _scrollCollider = Scroll.GetComponent<BoxCollider>();
        _woodBackgroundSprite = WoodBackground.GetComponent<tk2dSprite>();

        _openedPos = new Vector3(0, 0, transform.localPosition.z);

        Bounds bottomBounds = BottomBackground.GetBounds();
        Bounds bgBounds = Background.GetBounds();
        // The closed positions are based on the combined height of both background sprites.
        bgBounds.Encapsulate(bottomBounds);

        Transform scrollFoldTransform = ScrollFold.transform;

        // The scroll hides at twice that combined height above the open position. For example, a
        // combined height of 400 puts the closed scroll at y = 800.
        _bgClosePos = new Vector3(0, bgBounds.size.y * 2.0f, Scroll.localPosition.z);
        // The footer position is the closed position lowered by the wood background's height plus
        // half the fold collider's height.
        _bgCloseWithFooterPos = _bgClosePos + ((_woodBackgroundSprite.GetBounds().size.y +
            scrollFoldTransform.GetComponent<Collider>().bounds.size.y*0.5f) * Vector3.down);

        _bgOpenPos = new Vector3(0, 0, Scroll.localPosition.z);

        // Calculate the position of the bottom part of the background
        BottomYPosition = Mathf.Abs(scrollFoldTransform.localPosition.y
            - Content.localPosition.y) + 70.0f;

        // The scroll starts closed, so the first ShowContent tweens it down from off-screen.
        Scroll.localPosition = _bgClosePos;

        _footerCloseButton = scrollFoldTransform.GetComponentInChildren<UIButton>();

        // The Android close-menu event runs GotCloseEvent, which returns true only when it starts
        // a close.
        AndroidInputManager.Instance.OnCloseMenu += GotCloseEvent;
    }

    /// <summary>
    /// Gives the panel's hidden local position: wood background height plus the icon background
    /// height when that is active. For example, 100 + 60 = y 160.
    /// </summary>
    private Vector3 RecalculateClosePosition()
    {
        // If we have an icon, the tool tip background, use it's size, otherwise 0
        var height = IconBackground.activeSelf ?
            IconBackground.GetComponent<tk2dSprite>().GetBounds().size.y : 0;

        return new Vector3(
            0,
            _woodBackgroundSprite.GetBounds().size.y + height,
            transform.localPosition.z);
    }

    private bool GotCloseEvent()
    {
        // If we haven't even opened the top menu, yet
        if(!IsOpen || (TransitionManager.Instance.CurrentState != TransitionManager.TransitionState.ViewIsland && !IsContentOpen))
            return false;

        StartCoroutine(Close());
        return true;
    }

    /// <summary>
    /// Waits half a second and then deactivates the panel, so it starts hidden until Show turns it
    /// on.
    /// </summary>
    private IEnumerator Start()
    {
        yield return new WaitForSeconds(0.5f);
        gameObject.SetActive(false);
    }

    private void Update()
    {
        // Drag scrolling only runs after OnTouch and only when a list container was found for the
        // current content.
        if (!_isDragging || _currentListContainer == null)
            return;

        if (UnityEngine.Input.GetMouseButtonUp(0))
        {
            _isDragging = false;
            _currentListContainer.ScrollRelease();
            return;
        }

        // Caluclate and update the difference
        var diff = UnityEngine.Input.mousePosition.y - _lastDragYPos;
        _lastDragYPos = UnityEngine.Input.mousePosition.y;
        _currentListContainer.UpdateScroll(diff);
    }
    public void UnpinTop(bool showSideMenu = true, bool showTopRightMenu = true)
    {
        // Clearing the flag before Close makes it take the full-hide path instead of only closing
        // the content.
        _isTopPinned = false;
        StartCoroutine(Close(showSideMenu, showTopRightMenu));
    }

    #endregion

    #region Coroutines
    public IEnumerator Close()
    {
        // Closes with both the side menu and the top-right menu shown again.
        yield return StartCoroutine(Close(true, true));
    }

    public IEnumerator Close(bool showSideMenu, bool showTopRightMenu)
    {
        // Show the buy tokens button again in the slot machine
        if (TransitionManager.Instance.CurrentState == TransitionManager.TransitionState.SlotMachine)
            GUIManager.Instance.ShowBuyTokensButton();

        // Show the Shop on MyIslandView
        if (TransitionManager.Instance.CurrentState == TransitionManager.TransitionState.MyIslandView)
            StartCoroutine(IslandShop.Instance.SetIslandShopVisibility(true));

        // Moves the close tab back onto the scroll, so it travels away with the content.
        UnpinCloseFromTop();

        // Close the content if it is currently open
        if (_isFooterShown)
            Vector3JellyTween.Play<MoveTween>(Scroll.gameObject, _bgClosePos, 0.3f, CloseContentEase);

        // Show the sidemenu, in case it was closed
        SideMenu.Instance.gameObject.SetActive(true);

        // The content close runs alongside the steps below; the handle is kept so either branch
        // can wait for it to finish.
        var closeContent = StartCoroutine(CloseContent());

        // Give the animatino time to start
        yield return new WaitForSeconds(ShowContentTime/4.0f);

        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.TopMenuHide);

        // A pinned panel stays on screen: only the content closes, and full input comes back once
        // that is done.
        if (_isTopPinned)
        {
            yield return closeContent;

            // If the top is "pinned", show input now and don't run the animation below
            PirateKings.Input.LegacyInputManager.Instance.SetInputMode(InputMode.All, false);
        }
        else
        {
            // The panel slides back to its hidden position while the content is still closing.
            Vector3JellyTween.Play<MoveTween>(gameObject, RecalculateClosePosition(), ShowTabTime, CloseTabEase);

            // Timed to give a good indicator to the user, while still being sufficiently fast.
            yield return new WaitForSeconds(ShowTabTime / 2.0f);

            yield return closeContent;

            // Full input returns only after the content close has finished.
            PirateKings.Input.LegacyInputManager.Instance.SetInputMode(InputMode.All, false);

            // Reset the content (e.g. the inbox)
            if (_currentContent != null)
            {
                _currentContent.Reset();
                _currentContent.Hide();
            }

            if (TransitionManager.Instance.CurrentState == TransitionManager.TransitionState.MyIslandView)
            {
                // Show the main menu icons if the user just finished the island
                if (IslandManager.Instance.CheckIslandCompletion())
                    GUIManager.Instance.ShowFinishIsland();
                else if (!IslandNameView.Instance.IsOpen)
                    StartCoroutine(IslandNameView.Instance.Show(GameManager.Instance.PlayerMetadata));
            }

            if (showSideMenu)
                GUIManager.Instance.ShowSideMenu();

            if (showTopRightMenu)
            {
                GUIManager.Instance.ShowTopRightMenu();
                // If we are currently on the Home view, set the promotion icon
                if (TransitionManager.Instance.CurrentState == TransitionManager.TransitionState.ViewOwnIsland)
                {
                    GUIManager.Instance.ShowPromotionalIcon();
                }
            }

            // The panel is marked hidden and deactivated last, after the other GUI has been
            // restored.
            IsVisible = false;

            gameObject.SetActive(false);

            GUIManager.Instance.ShowNavigationButtons();
        }
    }
    /// <summary>
    /// Closes only the content scroll, not the panel. The reset flag resets the current content
    /// even when no content is open. The didSwitch flag picks SwitchContentTime instead of
    /// ShowContentTime. The keepFooter flag stops the scroll at the footer position.
    /// </summary>
    public IEnumerator CloseContent(bool reset = false, bool didSwitch = false, bool keepFooter = false)
    {
        if (reset && _currentContent != null)
            _currentContent.Reset();

        if (!IsContentOpen)
            yield break;

        // Save some variables
        var prevInput = LegacyInputManager.Instance.CurrentInputMode;
        // The caller's input mode and lock are saved so they can be put back once the tween ends.
        bool hasLock = LegacyInputManager.Instance.LockEnabled;

        // None, because there is no input available during a menu-change, but lock it to be propagated to the new content
        LegacyInputManager.Instance.SetInputMode(InputMode.None, true);

        // Hide current menu
        // If we keep the footer, move slightly up
        Vector3JellyTween.Play<MoveTween>(Scroll.gameObject, keepFooter ? _bgCloseWithFooterPos :_bgClosePos,
        didSwitch ? SwitchContentTime : ShowContentTime, CloseContentEase);

        // Waits the same duration as the tween, so the steps below run once the scroll has
        // stopped.
        yield return new WaitForSeconds(didSwitch ? SwitchContentTime : ShowContentTime);

        // Restore the input mode and remove (if not set, before) input lock
        LegacyInputManager.Instance.SetInputMode(prevInput, true);
        // The input lock is cleared only if there was none before, so a lock the caller held
        // survives.
        if(!hasLock)
            LegacyInputManager.Instance.ClearInputLock();

        // Change the function of the footer close button to open the current
        // content again instead of closing the top menu
        if (keepFooter)
            SetFooterCloseFunctionality(false);
        else
            SetFooterCloseFunctionality(true);
        _isFooterShown = keepFooter;

        IsContentOpen = false;

        // The content object is hidden only after the scroll has moved away.
        if (_currentContentGO != null)
            _currentContentGO.SetActive(false);
    }

    /// <summary>
    /// Activates the content and records it for ShowCurrentContent and SwitchContent. It picks a
    /// list container for drag scrolling, slides the scroll to the open position, and after the
    /// tween restores the input mode and lock saved by Show or SwitchContent.
    /// </summary>
    public IEnumerator ShowContent(GameObject content, bool didSwitch = false)
    {
        content.SetActive(true);
        _currentContentGO = content;

        // Initially save the list item container. Have to do it twice to test between
        // the two types of List Item Container's.
        var listObject = content.GetComponentInChildren<ListItemContainer2>();
        // A ListItemContainer2 found anywhere under the content is preferred. Otherwise the
        // content object itself is searched for either container type.
        if (listObject != null)
        {
            SetCurrentListContainer(listObject.gameObject);
        }
        else
        {
            SetCurrentListContainer(content);
        }

        // Start animating content in
        Vector3JellyTween.Play<MoveTween>(Scroll.gameObject, _bgOpenPos,
        didSwitch ? SwitchContentTime : ShowContentTime, ShowContentEase);

        // While content is open, the footer button closes the panel.
        SetFooterCloseFunctionality(true);

        yield return new WaitForSeconds(didSwitch ? SwitchContentTime : ShowContentTime);

        IsContentOpen = true;
        if (_inputLockEnabled)
        {
            LegacyInputManager.Instance.SetInputMode(_currentInputType, true);
        }
        else
        {
            LegacyInputManager.Instance.ClearInputLock();
            LegacyInputManager.Instance.SetInputMode(_currentInputType, false);
        }
    }

    /// <summary>
    /// Prefers a ListItemContainer on the object and falls back to a ListItemContainer2. If neither
    /// is there, the field becomes null and Update ignores drags.
    /// </summary>
    private void SetCurrentListContainer(GameObject toGet)
    {
        var componentList1 = toGet.GetComponent<ListItemContainer>();

        if (componentList1 != null)
            _currentListContainer = componentList1;
        else
            _currentListContainer = toGet.GetComponent<ListItemContainer2>();
    }

    /// <summary>
    /// Opens the panel for the given content. The tab always slides in from the hidden position.
    /// The content scroll opens only when showOnlyTopBar is false. Input stays off until the last
    /// line, which allows GUI input for a top-bar-only panel and all input otherwise.
    /// </summary>
    public IEnumerator Show(ITopMenuContent content, GameObject currentListItemContainer, bool showIconBackground = true, string title = null, bool showOnlyTopBar = false)
    {
        // These must be read before input is set to None below, or ShowContent would later restore
        // None.
        _currentInputType = LegacyInputManager.Instance.CurrentInputMode;
        _inputLockEnabled = LegacyInputManager.Instance.LockEnabled;

        // We never start with the full menu opened
        _isFooterShown = false;

        LegacyInputManager.Instance.SetInputMode(InputMode.None, false);

        // Hide side menu in case it was open
        GUIManager.Instance.HideSideMenu();
        GUIManager.Instance.HideTopRightMenu();
        GUIManager.Instance.HideNavigationButtons();

        if (TransitionManager.Instance.CurrentState == TransitionManager.TransitionState.SlotMachine)
            GUIManager.Instance.HideBuyTokensButton();

        // Hide the Shop on MyIslandView
        if (TransitionManager.Instance.CurrentState == TransitionManager.TransitionState.MyIslandView)
            StartCoroutine(IslandShop.Instance.SetIslandShopVisibility(false));

        _currentContent = content;

        _isTopPinned = showOnlyTopBar;

        IconBackground.SetActive(showIconBackground);

        if (string.IsNullOrEmpty(title))
        {
            Title.gameObject.SetActive(false);
        }
        else
        {
            Title.gameObject.SetActive(true);
            Title.text = title;
        }

        // Switch the active game object, in case any other options are open (maybe add a list?...)
        gameObject.SetActive(true);

        // Start from the closed position
        transform.localPosition = RecalculateClosePosition();

        Vector3JellyTween.Play<MoveTween>(gameObject, _openedPos, ShowTabTime, ShowTabEase);

        IsVisible = true;

        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.TopMenuShow);

        // We have to hide this separately
        if (GUIManager.Instance.FinishedIsland.IsVisible)
            GUIManager.Instance.HideFinishIsland();

        if (IslandNameView.Instance.IsOpen)
            IslandNameView.Instance.Hide();

        // With only the top bar shown, the container is still recorded, so drag scrolling and
        // ShowCurrentContent work without opening the scroll.
        if (!showOnlyTopBar)
        {
            yield return StartCoroutine(ShowContent(currentListItemContainer));
        }
        else if (currentListItemContainer != null)
        {
            _currentContentGO = currentListItemContainer;
            SetCurrentListContainer(currentListItemContainer);
        }

        // The side menu is turned off only after the content has opened. Close turns it back on.
        SideMenu.Instance.gameObject.SetActive(false);

        LegacyInputManager.Instance.SetInputMode(
            showOnlyTopBar ? InputMode.GuiOnly : InputMode.All, false);
    }

    /// <summary>
    /// Replaces the shown content without closing the panel. Both the close and the open use
    /// SwitchContentTime. If no content was open, the previous content object is simply hidden
    /// instead of being tweened away.
    /// </summary>
    public IEnumerator SwitchContent(GameObject newContent)
    {
        // Save the two important fields we are going to overwrite
        _currentInputType = LegacyInputManager.Instance.CurrentInputMode;
        _inputLockEnabled = LegacyInputManager.Instance.LockEnabled;

        LegacyInputManager.Instance.SetInputMode(InputMode.None, true);

        // Play different sounds if we are open or if we are switching
        AudioManager.SoundFXType audioType;

        // The change sound plays when content is being replaced, and the show sound plays when
        // nothing was open.
        if (IsContentOpen)
            audioType = AudioManager.SoundFXType.TopMenuChange;
        else
            audioType = AudioManager.SoundFXType.TopMenuShow;

        AudioManager.Instance.PlayFX(audioType);

        // Close currently open menu
        if (IsContentOpen)
            yield return StartCoroutine(CloseContent(false, true));
        else if (_currentContentGO != null)
            _currentContentGO.SetActive(false);

        // The null check only guards this activation; ShowContent below activates newContent
        // again.
        if (newContent != null)
            newContent.SetActive(true);

        // Open new one
        yield return StartCoroutine(ShowContent(newContent, true));
    }

    #endregion

    #region Helper functions

    /// <summary>
    /// Parents the close tab to the panel itself, so the tab stays put when the scroll moves away.
    /// Only the depth differs from UnpinCloseFromTop.
    /// </summary>
    public void PinCloseToTop()
    {
        CloseTab.parent = transform;
        var tabPosition = CloseTab.localPosition;
        tabPosition.y = -150f;
        tabPosition.z = -5f;
        CloseTab.localPosition = tabPosition;
    }

    /// <summary>
    /// Parents the close tab back to the scroll, so it moves with the content.
    /// </summary>
    public void UnpinCloseFromTop()
    {
        CloseTab.parent = Scroll.transform;
        var tabPosition = CloseTab.localPosition;
        tabPosition.y = -150f;
        tabPosition.z = -9f;
        CloseTab.localPosition = tabPosition;
    }

    public void LoginToFacebook()
    {
        // The analytics tag tells whether the Facebook login came from the attack menu or from any
        // other top menu content.
        GameManager.Instance.ConnectToFacebook(_currentContent == AttackMenu.Instance ?
            AnalyticsManager.ExtraData.AttackNoFacebook : AnalyticsManager.ExtraData.TopMenuNoFacebook);
    }

    public void InviteFriends()
    {
        StartCoroutine(
            InvitePopup.Instance.Show(
                _currentContent == AttackMenu.Instance ?
                    AnalyticsManager.ExtraData.Attack : AnalyticsManager.ExtraData.TopMenu
            )
        );
    }

    /// <summary>
    /// This is the footer button's target after CloseContent kept the footer; it reopens the last
    /// content object.
    /// </summary>
    private void ShowCurrentContent()
    {
        StartCoroutine(ShowContent(_currentContentGO));
    }

    /// <summary>
    /// Switches the footer button between closing the panel and reopening the current content, by
    /// setting its function name.
    /// </summary>
    private void SetFooterCloseFunctionality(bool isClose)
    {
        if (isClose)
            _footerCloseButton.Function = "Close";
        else
            _footerCloseButton.Function = "ShowCurrentContent";
    }

    #endregion
}
