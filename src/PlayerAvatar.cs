using System.Collections;
using MideRel.Coroutines;
using MideRel.Utils;
using UnityEngine;

public class PlayerAvatar : MonoBehaviour
{
    public bool Rotates;									//!< Whether this avatar rotates when their profile is set (e.g. Into the view in the school, UI)
    public bool Scales;										//!< Whether this avatar scales when their profile is set (e.g. In and out of the printer, Squest UI)
    public Renderer FlagTexture;							//!< The texture for this player's flag (if any).
    public Renderer ProfilePicture;							//!< The texture for this player's profile picture.
    public Renderer Frame;									//!< The frame behind the avatar picture
    public exSpriteFont RankText;							//!< The player's rank (i.e. RANK: X) for those accounts which have ranks.  It will be hidden by default
    public tk2dSprite Crown;								//!< Crown shown over the avatar when requested
	public GameObject Ribbon;								//!< A string ribbon which displays the RankText, or anything else.  This GameObject's visibility will be changed when SetProfile is called.
    public exSpriteFont Name;								//!< This player's username.  This game object will be hidden by default

    /// <summary>
    /// The cached non-alpha UV when using the full texture (e.g. admins).  Not bothering to make this an atlas clip because it is needed so rarely.
    /// </summary>
    private readonly Rect _fullUV = new Rect(0.0f, 0.0f, 1.0f, 1.0f);
    private readonly Hashtable _rotateHashTable = new Hashtable();			//!< Starting hash for rotation

    
	private ValueToTween _valueToTween;										//!< Cached value to tween
    private ScaleTween _scaleTween;											//!< Cached scaling tween
    private Vector3 _targetScale;											//!< Cached target scale.  Needs Scales to be true for this component to be set.
    private MeshFilter _avatarMeshFilter;									//!< Cached mesh filter for the avatar.
    private MeshFilter _flagMeshFilter;										//!< Cached mesh filter for the flag
    private Vector3 _initialPosition;										//!< Where the avatar starts
    private Transform _transform;											//!< Cached transform
    private bool _isInitialized;											//!< Initialization check
    private SimplePlayer _currentPlayer;									//!< Saves the player whose profile was set.  

    /// <summary>
    /// Avatar and flag materials need their UV's to be modified to their atlas rect
    /// </summary>
    private void Awake()
    {
        if (!JellySingletonHolder<GameManager, GameManager>.Instance.IsInit)
        {
            return;
        }
        Initialize();
    }

    /// <summary>
    /// Cache our mesh filters, position, and scale
    /// </summary>
    private void Initialize()
    {
        // Runs only once, so the initial position, rotation and scale are captured before any
        // tween changes them.
        if (_isInitialized)
        {
            return;
        }

        _transform = transform;
        _initialPosition = _transform.position;

        if (ProfilePicture != null)
        {
            _avatarMeshFilter = ProfilePicture.GetComponent<MeshFilter>();
        }

        if (FlagTexture != null)
        {
            _flagMeshFilter = FlagTexture.GetComponent<MeshFilter>();
        }

        if (Rotates)
        {
            // The rotation target is the rest angle taken at first setup. OnEnable turns the
            // avatar 90 degrees away from it, so Show rotates it back.
            _rotateHashTable.Add("rotation", _transform.localEulerAngles);
            _rotateHashTable.Add("time", 0.5f);
            _rotateHashTable.Add("islocal", true);
            _rotateHashTable.Add("easetype", iTween.EaseType.easeOutQuad);
        }
        
        if (Scales)
        {
            _scaleTween = GetComponent<ScaleTween>();
            // The scale at setup is the scale Show tweens to. OnEnable and Hide shrink to zero
            // from there.
            _targetScale = _transform.localScale;
        }
        
        _isInitialized = true;
    }

    /// <summary>
    /// Event dispatcher observer.  This will fire after the <see cref="GUIManager"/> receives a message that the avatar, flag, or both have changed in the database.  If this is not set to show the main player's profile, it will <b>not</b> update.  Most of the settings are going to be administrators, who have a special avatar and flag.
    /// <para>For this settings changing event to work, the avatar's profile must be set to the user's profile by calling SetProfile(player, true) (Where the second param is whether to show the crown).</para>
    /// </summary>
    /// <param name="avatar">The new avatar index.  If this is -1, then the avatar was not changed.</param>
    /// <param name="flag">The new flag index.  If this is -1, then the flag was not changed.</param>
    private void OnChangedProfileSettings(byte avatar, byte flag)
    {
        if (ProfilePicture != null)
        {
            var player = JellySingletonHolder<GameManager, GameManager>.Instance.PlayerMetadata;
            SetAvatar(avatar, player.FBID);
        }

        if (FlagTexture != null)
        {
            SetFlag(flag);
        }
    }

    /// <summary>
    /// Adjusts values when enabled.
    /// </summary>
    private void OnEnable()
    {
        if (!JellySingletonHolder<GameManager, GameManager>.Instance.IsInit)
        {
            return;
        }
        
        // Uses _transform, which is set only by Initialize, so this depends on Initialize having
        // run in Awake.
        if (Rotates)
        {
            var eulerAngles = _transform.localEulerAngles;
            eulerAngles.z -= 90;
            _transform.localEulerAngles = eulerAngles;
        }

        if (Scales)
        {
            _transform.localScale = Vector3.zero;
        }
    }

    /// <summary>
    /// First tries to set a player's Facebook picture from the <see cref="FacebookProxy.Friends"/> cache, or it downloads the player's Facebook
    /// picture from Facebook's servers.  This function should <b>never</b> be called explicitly.  Use <see cref="SetAvatar"/> instead
    /// </summary>
    /// <param name="fbid">The player's FBID</param>
    /// <returns></returns>
    private IEnumerator SetFacebookPicture(string fbid)
    {
        if (ProfilePicture == null)
        {
            yield break;
        }
        
        var proxy = JBSingleton<FacebookProxy>.Instance;

        //
        // If they're cached, then just use those pictures from the Friends AtlasCache.
        //
        if (proxy.IsLoggedIn)
        {
            if ((proxy.Friends != null && proxy.Friends.ContainsKey(fbid)) || fbid == proxy.UserID)
            {
                proxy.FriendsAtlas.SetMeshSpriteByKey(ProfilePicture.GetComponent<MeshRenderer>(), fbid);
                yield break;
            }
        }

        //
        // If they're not in the Friends collection and they're not us, then just download their profile picture.  Download it using a JellyCoroutine because
        // it's expensive, and if multiple parts of the code try to get this persons' profile picture, we just want to know when it's done.  The first
        // one for each player will do the actual download, the rest will ride along.
        //

        JellySingletonHolder<AtlasManager, AtlasManager>.Instance.SetUV(ProfilePicture.gameObject, _fullUV, _avatarMeshFilter.mesh);
        ProfilePicture.material = JellySingletonHolder<AvatarMaterialContainer, AvatarMaterialContainer>.Instance.NonFriendFacebookMaterial;

        var downloadCoroutine = new JellyCoroutine<Texture2D>(proxy.LoadNonFriendProfilePicture(fbid));
        yield return JellySingletonHolder<GameManager, GameManager>.Instance.StartCoroutineHelper(downloadCoroutine);

        // Written after the download finishes, so the picture stays on the non-friend material
        // until then.
        ProfilePicture.material.mainTexture = downloadCoroutine.Value;
    }

    /// <summary>
    /// Sets the avatar to a regular, locally stored avatar, or to a player's Facebook profile picture.  Flag will not be set by this function, and needs to be done separately.
    /// </summary>
    /// <param name="avatar">The avatar index to show.
    /// <para>Indices 0 through 4 are the regular, locally stored avatars.  If this is 0 and the FBID is not 0, then their Facebook profile picture will be shown, if it's available.  Otherwise, the avatar will be set to the stock pirate.</para>
    /// <para>If the FBID is 0, then a local avatar should be used</para>
    /// </param>
    /// <param name="fbid">The id of the player's Facebook account, if they have connected via Facebook.  This is used to display their profile picture and to determine whether or not they are our Facebook friend.</param>
    public void SetAvatar(byte avatar, long fbid = 0)
    {
        // Because && binds tighter than ||, a Facebook picture is used either when the avatar is 0
        // and the FBID is not 0, or when the FBID belongs to a friend who is not the local user,
        // whatever the avatar index.
        if (avatar == 0 && fbid != 0 || 
            fbid.ToString() != JBSingleton<FacebookProxy>.Instance.UserID && 
            JBSingleton<FacebookProxy>.Instance.IsFriend(fbid.ToString()))
        {
            JellySingletonHolder<GameManager, GameManager>.Instance.StartCoroutineHelper(SetFacebookPicture(fbid.ToString()));
        }
        else
        {
            ProfilePicture.material = JellySingletonHolder<AvatarMaterialContainer, AvatarMaterialContainer>.Instance.RegularMaterial;
            // Local avatars are 1-based in the data and 0-based in the atlas, e.g. avatar 3 uses
            // rect 2.
            var index = (byte)(avatar - 1);
            var avatarRect = JellySingletonHolder<AtlasManager, AtlasManager>.Instance.GetAvatarRect(index);
            JellySingletonHolder<AtlasManager, AtlasManager>.Instance.SetUV(ProfilePicture.gameObject, avatarRect, _avatarMeshFilter.mesh);
        }
    }

    /// <summary>
    /// Sets this profile picture to the admin scientist
    /// </summary>
    public void SetAdminAvatar()
    {
        if (ProfilePicture == null) return;
        ProfilePicture.material = JellySingletonHolder<AvatarMaterialContainer, AvatarMaterialContainer>.Instance.AdminMaterial;
        JellySingletonHolder<AtlasManager, AtlasManager>.Instance.SetUV(ProfilePicture.gameObject, _fullUV, _avatarMeshFilter.mesh);
    }

    /// <summary>
    /// Sets this flag profile picture to the UN logo
    /// </summary>
    public void SetAdminFlag()
    {
        FlagTexture.material = JellySingletonHolder<AvatarMaterialContainer, AvatarMaterialContainer>.Instance.AdminFlagMaterial;
        JellySingletonHolder<AtlasManager, AtlasManager>.Instance.SetUV(FlagTexture.gameObject, _fullUV, _flagMeshFilter.mesh);
    }
    
    /// <summary>
    /// Sets the flag to the flag specified
    /// </summary>
    /// <param name="flag">The index of the flag to set</param>
    public void SetFlag(byte flag)
    {
        FlagTexture.material = JellySingletonHolder<AvatarMaterialContainer, AvatarMaterialContainer>.Instance.RegularFlagMaterial;
        var flagRect = JellySingletonHolder<AtlasManager, AtlasManager>.Instance.GetFlagRect(flag);
		JellySingletonHolder<AtlasManager, AtlasManager>.Instance.SetUV(FlagTexture.gameObject, flagRect, _flagMeshFilter.mesh);
    }

    /// <summary>
    /// Shows or hides the ribbon.  The ribbon is expected to have an attached <see cref="exSpriteFont"/> component.  A second exSpriteFont is the <see cref="RankText"/> property.
    /// <para>If <paramref name="enabled"/> is set to true, then the ribbon will be shown, otherwise it will be hidden</para>
    /// </summary>
    /// <param name="enabled">If the ribbon should be shown or not</param>
    private void ManageRibbon(bool enabled)
    {
        // Exits early when there is no ribbon. RankText also needs a current player, so set
        // _currentPlayer before calling.
        if (Ribbon == null)
        {
            return;
        }
		if (Ribbon != null)
		{
			Ribbon.SetActive(enabled);
			if (enabled) 
			{
				// Group separators, e.g. 12345 becomes "12,345".
				RankText.text = _currentPlayer.RankPoints.ToString("N0");
				RankText.Commit();
			}
		}
    }
    
    /// <summary>
    /// Returns whether or not the ribbon is displayed
    /// </summary>
    private bool IsRibbonEnabled { get { return Ribbon != null && Ribbon.activeSelf; } }

    /// <summary>
    /// Returns true if the player's name is being shown.
    /// </summary>
    private bool IsShowingName { get { return Name != null && Name.gameObject.activeSelf; }}


    /// <summary>
    /// Shows the player's name in the <see cref="Name"/> component.
    /// </summary>
    /// <param name="showName">Whether to show the name or not.  False hides the name object.</param>
    private void ManageNameDisplay(bool showName)
    {
        if (Name != null)
        {
            if (showName)
            {
                Name.gameObject.SetActive(true);
                Name.text = _currentPlayer.Name;
                Name.Commit();
            }
            else
            {
                Name.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Shows this player's flag.
    /// </summary>
    /// <param name="isMainPlayer">If this is the main player for this game instance (i.e. you), then the flag will be set with the one saved by <see cref="GUIManager"/>.  This is to show your saved flag while you are updating it, before it's been saved to the database</param>
    private void ManageFlag(bool isMainPlayer)
    {
        if (FlagTexture != null)
        {
            // The main player's flag comes from the GUIManager's saved index, so an edit shows
            // before it is saved to the database.
            var flag = isMainPlayer ? JellySingletonHolder<GUIManager, GUIManager>.Instance.SavedFlagIndex : _currentPlayer.Flag;
            SetFlag(flag);
        }
    }


    /// <summary>
    /// Shows or hides the crown
    /// </summary>
    /// <param name="displayCrown">True to show the crown, false to hide it.</param>
    private void ManageCrown(bool displayCrown)
    {
        if (Crown != null)
        {
            Crown.gameObject.SetActive(displayCrown);
        }
    }
    
    
    /// <summary>
    /// Returns whether or not the crown is displayed
    /// </summary>
    private bool IsCrownDisplayed { get { return Crown != null && Crown.gameObject.activeSelf; }}


	/// <summary>
	/// Copies all the profile setup from another PlayerAvatar.
	/// </summary>
	/// <param name="other">The PlayerAvatar to copy the setup from.</param>
	public void CopyProfile(PlayerAvatar other)
	{
		Initialize();
		
		// Shares the other avatar's player, so the other avatar must have had its profile set
		// already.
		_currentPlayer = other._currentPlayer;

		// If they r the same, we can just copy the material.
		bool isMainPlayer = _currentPlayer.Name == JellySingletonHolder<GameManager, GameManager>.Instance.PlayerMetadata.Name;
		// The material and UVs are copied directly, so a Facebook download the other avatar is
		// still running is not repeated. That requires both ProfilePicture and the mesh filter to
		// be set.
		ProfilePicture.material = other.ProfilePicture.material;
		_avatarMeshFilter.mesh.uv = other._avatarMeshFilter.mesh.uv;
		
		// All this should be the same as the other Player's.
		ManageRibbon(other.IsRibbonEnabled);
        ManageNameDisplay(other.IsShowingName);
		ManageCrown(other.IsCrownDisplayed);
		ManageFlag(isMainPlayer);
	}

    /// <summary>
    /// Sets the player's profile
    /// </summary>
    /// <param name="player">The player to display</param>
    /// <param name="displayCrown">If this is set to <b>true</b>, the <see cref="Crown"/> object will be displayed</param>
    /// <param name="ribbonEnabled">Whether to show the <see cref="Ribbon"/> or not.  True, the ribbon will display the <see cref="SimplePlayer.RankPoints"/></param>
    /// <param name="showName">Whether to display the player's <see cref="SimplePlayer.Name"/> or not</param>
    public void SetProfile(SimplePlayer player, bool displayCrown = false, bool ribbonEnabled = true, bool showName = true)
    {
        Initialize();

        if (player == null)
        {
            Debug.LogError("Failed to set avatar profile; player is null.");
            return;
        }

        // Must be set before the Manage calls, which read the name, rank and flag from it.
        _currentPlayer = player;

        bool isMainPlayer = _currentPlayer.Name == JellySingletonHolder<GameManager, GameManager>.Instance.PlayerMetadata.Name;

        // The name is the test for the main player. Other avatars unsubscribe, so reusing an
        // avatar for someone else stops the updates meant for the main player.
        if (isMainPlayer)
        {
            JellySingletonHolder<GUIManager, GUIManager>.Instance.OnChangedProfileSettings += OnChangedProfileSettings;
        }
        else
        {
            JellySingletonHolder<GUIManager, GUIManager>.Instance.OnChangedProfileSettings -= OnChangedProfileSettings;
        }

        
        ManageRibbon(ribbonEnabled);
        ManageCrown(displayCrown);
        
        
        // The main player's avatar comes from the GUIManager's saved index, matching ManageFlag.
        var avatarIndex = isMainPlayer ? JellySingletonHolder<GUIManager, GUIManager>.Instance.SavedAvatarIndex : _currentPlayer.Avatar;
        SetAvatar(avatarIndex, _currentPlayer.FBID);

        ManageNameDisplay(showName);
        ManageFlag(isMainPlayer);
    }
    

    /// <summary>
    /// Fully sets up the player profile display.  GameObject will be shown, (optionally) the player's crown, the username, their rank, and their flag, if it's shown
    /// </summary>
    /// <param name="player">The player to load all this data from</param>
    /// <param name="showCrown">Whether or not the crown should be displayed.  If true, the Crown GameObject will be enabled</param>
    /// <param name="ribbonEnabled">Whether the ribbon should be shown or not.  If true, the ribbon will be shown below the avatar</param>
    /// <param name="showName">Whether or not the name should be shown.</param>
    public void Show(SimplePlayer player, bool showCrown, bool ribbonEnabled, bool showName)
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        SetProfile(player, showCrown, ribbonEnabled, showName);

        if (Rotates)
        {
            iTween.RotateTo(gameObject, _rotateHashTable);
        }

        if (Scales)
        {
            // Clears any completion handler left by Hide, so a show that interrupts a hide does
            // not deactivate the object when it finishes.
            if (_scaleTween == null)
            {
                _transform.localScale = _targetScale;
            }
            else
            {
                _scaleTween.OnTweenComplete = null;
                _scaleTween.Play(_targetScale, 0.5f, Easing.EaseType.EaseOutBack);
            }
        }
    }

    /// <summary>
    /// Override of Show() which allows this avatar to instantly be set to the specified position
    /// </summary>
    /// <param name="player">The player to set this profile to</param>
    /// <param name="showCrown">True to display the <see cref="Crown"/> object; false to hide it</param>
    /// <param name="ribbonEnabled">True to show the <see cref="Ribbon"/>, which displays <see cref="SimplePlayer.RankPoints"/></param>
    /// <param name="showName">True to show the player's <see cref="SimplePlayer.Name"/></param>
    /// <param name="position">The position to set this PlayerProfile to before tweening it in the display</param>
    public void Show(SimplePlayer player, bool showCrown, bool ribbonEnabled, bool showName, Vector3 position)
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        // This is the start point for the tween. OnScaleTweenComplete moves the avatar back to its
        // initial position when it hides.
        _transform.position = position;
        Show(player, showCrown, ribbonEnabled, showName);
    }

    /// <summary>
    /// Tweens the profile back out of the display
    /// </summary>
    public void Hide()
    {
        // Only scaling avatars hide themselves. Other avatars stay visible.
        if (Scales)
        {
            if (_scaleTween == null)
            {
                // With no tween component, the avatar is hidden immediately.
                transform.localScale = Vector3.zero;
                OnScaleTweenComplete();
            }
            else
            {
                _scaleTween.OnTweenComplete = OnScaleTweenComplete;
                _scaleTween.Play(Vector3.zero, 0.1f, Easing.EaseType.EaseOutBack);
            }
        }
    }

    /// <summary>
    /// Handler for the end of the scale tween, disables the GameObject.
    /// </summary>
    private void OnScaleTweenComplete()
    {
        gameObject.SetActive(false);
        _transform.position = _initialPosition;
    }
}
