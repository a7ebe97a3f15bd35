/*
 * Runs the profile panel: it shows Facebook-dependent controls by login state and animates the
 * avatar and flag editor open and closed. Opening tweens the scroll to OpenedScrollPosition and
 * stretches the editor background; when the scroll tween ends, OnEditorOpened marks the editor
 * open, hides the Facebook and statistics areas, fades the editor in and asks AvatarFlagSelector
 * for the chosen tab. Closing clears the open flag and fades the editor out, then OnEditorFadedOut
 * restores the areas and tweens back, and OnEditorClosed shows the statistics camera if the side
 * menu is open.
 */
using UnityEngine;

public class Profile : JellySingleton<Profile, Profile>
{
    public GameObject FacebookContainer;
    public GameObject StatisticsContainer;

    public GameObject Scroll;

    public GUIFader EditorContainer;

    public Transform StatisticsTitle;

    public tk2dSprite ConnectedSprite;

    public exSpriteFont CashText;

    public tk2dSprite DefaultProfilePicture;

    public tk2dSprite EditSprite;

    public tk2dSprite[] Shields;

    public tk2dSlicedSprite StatisticsBackground;

    public UIButton FacebookLoginButton;
    public UIButton InviteButton;
    public UIButton SaveButton;
    public UIButton CancelButton;

    public exSpriteFont PlayerName;
    public exSpriteFont StarsText;
    public exSpriteFont FacebookLoginText;
    public exSpriteFont InviteText;
    public exSpriteFont InviteText2;
    public exSpriteFont InviteSpinAmount;

    public GameObject EditorBackground;
    public Vector3 OpenedScrollPosition;

    public Renderer Flag;
    public Renderer ProfilePicture;


    public float OpenedBackgroundScaleY = 10.3f;

    /// <summary>
    /// True only between the end of the open tween and CloseEditor; it gates closing, the back
    /// button and which editor buttons show.
    /// </summary>
    private bool _isEditorOpen;

    private Vector3 _initialScrollPosition;

    private Vector3 _initialBackgroundScale;
    private Vector3 _openedBackgroundScale;

    private MoveTween _scrollMoveTween;
    private Collider _scrollCollider;
    private ScaleTween _editorBackgroundScaleTween;

    private AvatarFlagSelector.ItemType _openType;

    /// <summary>
    /// False until the first fade-out finishes, which keeps the close sound from playing on the
    /// fade-out that Start triggers.
    /// </summary>
    private bool _isInit;

    public bool EditorWasOpened
    {
        get; 
        private set;
    }

    public float StatTitlePositionWeb = 287;
    public float StatBackgroundHeightWeb = 413.5f;

    #region Initial

    /// <summary>
    /// Without an initialised game manager nothing is wired and the tween and collider references
    /// stay null. The opened scale is the starting scale with only y replaced, so (1, 2, 1) becomes
    /// (1, 10.3, 1) with the default.
    /// </summary>
    private void Start()
    {
        if (!GameManager.Instance.IsInit)
        {
            return;
        }
    
        GameManager.Instance.LoggedIn += OnLoggedIn;
        _scrollCollider = Scroll.GetComponent<Collider>();
        _scrollMoveTween = Scroll.GetComponent<MoveTween>();
        _editorBackgroundScaleTween = EditorBackground.GetComponent<ScaleTween>();
        _initialScrollPosition = Scroll.transform.localPosition;
        _initialBackgroundScale = EditorBackground.transform.localScale;
        _openedBackgroundScale = _initialBackgroundScale;
        _openedBackgroundScale.y = OpenedBackgroundScaleY;
        InviteSpinAmount.text = GameManager.Instance.InviteSpinBonusFormatted;
        InviteSpinAmount.Commit();
        UpdateEditorObjects();
        
        AndroidInputManager.Instance.OnClosePopup += GotCloseEvent; // Add for handle pressing back button on editor
    }

    /// <summary>
    /// Back-button handler: it returns true only when it closed an open editor.
    /// </summary>
    private bool GotCloseEvent()
    {
        if (_isEditorOpen)
        {
            CancelEditor();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Child references are nulled along with the container; OnEditorFadedOut checks
    /// FacebookContainer for null before reactivating it.
    /// </summary>
    private void DisableFacebookContainer()
    {
        Destroy(FacebookContainer);
        FacebookContainer = null;
        ConnectedSprite = null;
        DefaultProfilePicture = null;
        FacebookLoginButton = null;
        InviteButton = null;
        FacebookLoginText = null;
        InviteText = null;
        InviteText2 = null;
        InviteSpinAmount = null;
    }


    private void EnlargeStatistics()
    {
        var newsize = StatisticsBackground.dimensions;
        newsize.y = StatBackgroundHeightWeb;
        StatisticsBackground.dimensions = newsize;

        StatisticsTitle.SetPositionY(StatTitlePositionWeb);
    }

    private void OnLoggedIn(LoginResponse loginResponse)
    {
        PlayerName.text = loginResponse.PlayerMetaData.Name;
        UpdateObjects();
    }

    private void OnEnable()
    {

        if(!GameManager.Instance.IsInit)
        {
            return;
        }

        UpdateObjects();
    }

    /// <summary>
    /// Snaps back to the closed layout without tweens, then runs the fade-out path, whose tweens
    /// start from the positions already restored.
    /// </summary>
    public void Reset()
    {
        _isEditorOpen = false;
        FacebookContainer.SetActive(true);
        StatisticsContainer.SetActive(true);
        Scroll.transform.localPosition = _initialScrollPosition;
        EditorBackground.transform.localScale = _initialBackgroundScale;
        UpdateEditorObjects();
    }

    #endregion

    #region Update

    /// <summary>
    /// Logged in shows the connected sprite and invite controls, and logged out shows the default
    /// picture and login controls, so exactly one set is visible.
    /// </summary>
    private void UpdateObjects()
    {
        ConnectedSprite.gameObject.SetActive(FacebookProxy.Instance.IsLoggedIn);
        DefaultProfilePicture.gameObject.SetActive(!FacebookProxy.Instance.IsLoggedIn);
        FacebookLoginButton.gameObject.SetActive(!FacebookProxy.Instance.IsLoggedIn);
        FacebookLoginText.gameObject.SetActive(!FacebookProxy.Instance.IsLoggedIn);
        InviteText.gameObject.SetActive(FacebookProxy.Instance.IsLoggedIn);
        InviteText2.gameObject.SetActive(FacebookProxy.Instance.IsLoggedIn);
        InviteButton.gameObject.SetActive(FacebookProxy.Instance.IsLoggedIn);
    }

    /// <summary>
    /// The scroll collider and edit sprite are on only while closed, and save and cancel only while
    /// open; closing continues in OnEditorFadedOut after the fade.
    /// </summary>
    private void UpdateEditorObjects()
    {
        _scrollCollider.enabled = !_isEditorOpen;
        EditSprite.gameObject.SetActive(!_isEditorOpen);
        SaveButton.gameObject.SetActive(_isEditorOpen);
        CancelButton.gameObject.SetActive(_isEditorOpen);

        if (_isEditorOpen)
        {
            StartCoroutine(EditorContainer.FadeIn());
        }
        else
        {
            EditorContainer.FadeOut(OnEditorFadedOut);
        }
    }

    private void OnEditorFadedOut()
    {
        if (FacebookContainer != null)
        {
            FacebookContainer.SetActive(true);
        }
        StatisticsContainer.SetActive(true);

        // Tweens back only when this panel and the scroll are active; otherwise it snaps the
        // scroll and background straight to their starting values.
        if (gameObject.activeSelf && Scroll.activeSelf)
        {
            if (_isInit)
            {
                AudioManager.Instance.PlayFX(AudioManager.SoundFXType.ScrollClose);
            }
            // Set before Play so the end of this tween runs the close handler rather than the open
            // handler left by OpenEditor.
            _scrollMoveTween.OnTweenComplete = OnEditorClosed;
            _scrollMoveTween.Play(_initialScrollPosition, 0.5f, Easing.EaseType.EaseOutQuint, 0.1f, true);
            
            

            _editorBackgroundScaleTween.Play( _initialBackgroundScale, 0.5f, Easing.EaseType.EaseOutQuint, 0.1f, false );
        }
        else
        {
            Scroll.transform.localPosition = _initialScrollPosition;
            EditorBackground.transform.localScale = _initialBackgroundScale;
        }

        _isInit = true;
    }

    #endregion

    #region External methods

    /// <summary>
    /// Called when the user clicks the X. Closes the editor without confirming changes
    /// </summary>
    public void CancelEditor()
    {
        // Reverts the improperly applied ID
        if (AvatarFlagSelector.Instance != null)
            AvatarFlagSelector.Instance.ResetProfileAvatar();

        // CloseEditor does nothing unless the editor is open, so cancelling during the open tween
        // only reverts the preview.
        CloseEditor();
    }

    /// <summary>
    /// The guard only blocks once OnEditorOpened has run, since _isEditorOpen stays false while the
    /// open tween plays; the statistics camera hidden here is shown again only from OnEditorClosed.
    /// </summary>
    private void OpenEditor(AvatarFlagSelector.ItemType itemType)
    {
        if (_isEditorOpen)
        {
            return;
        }

        if (!EditorWasOpened)
        {
            EditorWasOpened = true;
        }

        _openType = itemType;
        
        StatisticsCamera.Instance.Hide();
        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.ScrollOpen);
        _scrollMoveTween.OnTweenComplete = OnEditorOpened;
        _scrollMoveTween.Play(OpenedScrollPosition, 0.5f, Easing.EaseType.EaseOutQuint, 0.1f, true);
        _editorBackgroundScaleTween.Play( _openedBackgroundScale, 0.5f, Easing.EaseType.EaseOutQuint, 0.1f, false );
    }

    public void OpenFlagEditor()
    {
        OpenEditor(AvatarFlagSelector.ItemType.Flag);
    }

    public void OpenAvatarEditor()
    {
        OpenEditor(AvatarFlagSelector.ItemType.Avatar);
    }

    public void CloseEditor()
    {
        if (!_isEditorOpen)
        {
            return;
        }
        
        // Cleared before UpdateEditorObjects so it takes the fade-out branch.
        _isEditorOpen = false;
        UpdateEditorObjects();
    }

    #endregion

    #region Route

    private void OnEditorOpened()
    {
        // Set before UpdateEditorObjects so it takes the fade-in branch.
        _isEditorOpen = true;
        FacebookContainer.SetActive(false);
        StatisticsContainer.SetActive(false);
        
        UpdateEditorObjects();

        switch (_openType)
        {
            case AvatarFlagSelector.ItemType.Avatar:
                AvatarFlagSelector.Instance.ViewAvatars();
                break;
            case AvatarFlagSelector.ItemType.Flag:
                AvatarFlagSelector.Instance.ViewFlags();
                break;
        }
    }

    private void OnEditorClosed()
    {
        if (SideMenu.Instance.LeftMenuIsOpen)
        {
            StatisticsCamera.Instance.Show();
        }
    }

    #endregion

    /// <summary>
    /// Not used
    /// </summary>
    public override void Init()
    {
        
    }
}
