/*
 * Drives the pirate-name popup. Show switches input to GUI only, fades the popup in, spins through
 * avatars after one second and opens the keyboard after a delay taken from the login response.
 * Typed names arrive through UpdateName. Save or skip sends the name and avatar through
 * ChangePlayerName. OnFinishedNameChange then either shows an error and reverts to the
 * server-generated name, or copies name and avatar into game and login state, hides the popup and
 * restores full input. _isSendingName blocks further requests until a failed or invalid response
 * clears it.
 */
using UnityEngine;
using PirateKings.Input;
using MideRel;
using MideRel.Utils;

public class EnterPirateNamePopup : JellySingleton<EnterPirateNamePopup,EnterPirateNamePopup>
{
    public const byte FB_AVATAR_ID = 0;
    public const byte FIRST_NON_FB_AVATAR_ID = 1;
    public PlayerAvatar Avatar;
    public EnterPirateName EnterPirateName;
    /// <summary>
    /// Tween added to the avatar in Init; it sweeps a value from 0 to _numberOfAvatarSwitches, and
    /// each whole-number step shows the next avatar.
    /// </summary>
    private ValueToTween _avatarRotatorValueTo;
    public GameObject ErrorTxtBox;
    private string NAME_ALREADY_EXISTS = "Name already exists";
    private string PROBLEM_WITH_UPDATING_NAME = "Problem with updating name, please try again";
    private string SWEAR_FILTER = "No cursing please!";
    private string NAME_RULES = "English letters and numbers only";
    public Vector2 ErrorTextSize = new Vector2(0.5f, 0.5f);

    /// <summary>
    /// Avatar id in the range 0 to 18; 0 is the Facebook avatar.
    /// </summary>
    private byte _currentAvatar;
    private exSpriteFont _nameWarning;
    private GUIFader _fader;
    /// <summary>
    /// True while a name request is pending; save and skip return early while it is set.
    /// </summary>
    private bool _isSendingName;
    private string _newPlayersName;
    public exSpriteFont PlayerNameTxt;
    public GameObject SaveBtn;
    public GameObject DisabledSaveBtn;
    public Color RandomNameColor;
    public Color PirateNameColor;

    private int _prevAvatarAniValue;

    private Easing.EaseType _avatarRotationEase = Easing.EaseType.EaseOutElastic;
    private float _avatarSwitchAnimationLength = 2;
    private float _numberOfAvatarSwitches = 40;
    /// <summary>
    /// This flag, _skippedName and _savedDefaultName are reported to the tutorial once the name is
    /// accepted.
    /// </summary>
    private bool _changedDefaultAvatar;
    private bool _skippedName;
    public float AfterSkipDelay = 1.5f;
    /// <summary>
    /// Cached generated name, cut to 10 characters by GetRandomName.
    /// </summary>
    private string _randomName;
    private Vector2 _initialNameRulesSize;
    private bool _savedDefaultName;

    public override void Init()
	{
		_nameWarning = ErrorTxtBox.GetComponent<exSpriteFont>();
        _nameWarning.text = NAME_RULES;
        _nameWarning.botColor=_nameWarning.topColor=RandomNameColor;
        _initialNameRulesSize = _nameWarning.scale;

        _avatarRotatorValueTo = Avatar.gameObject.AddComponent<ValueToTween>();
        _avatarRotatorValueTo.OnValueChanged += OnAvatarAniValueChange;
	    _avatarRotatorValueTo.OnTweenComplete += SetFBAvatarIfNeeded;
        // Random.Range with int bounds excludes the upper bound, so the starting avatar is 0 to
        // 16.
        _currentAvatar = (byte)Random.Range(0, 17);
        _fader = gameObject.GetComponent<GUIFader>();

        DisableSaveBtn();
	}

    /// <summary>
    /// Lowest id reached when cycling: 0 when logged in to Facebook, otherwise 1.
    /// </summary>
    private byte FirstAvatarId
    {
        get
        {
            return JBSingleton<FacebookProxy>.Instance.IsLoggedIn ? FB_AVATAR_ID : FIRST_NON_FB_AVATAR_ID;
        }
    }

    private void SetFBAvatarIfNeeded()
    {
        if (JBSingleton<FacebookProxy>.Instance.IsLoggedIn)
        {
            _currentAvatar = FB_AVATAR_ID;
            UpdateAvatar();
        }
    }

    /// <summary>
    /// The tween sweeps 0 to 40 over 2 seconds with an elastic ease. Each change of the rounded
    /// value, in either direction, advances one avatar.
    /// </summary>
    private void OnAvatarAniValueChange(float currentvalue)
    {
        var intValue = (int) Mathf.Round(currentvalue);
        if (intValue != _prevAvatarAniValue)
        {
            _prevAvatarAniValue = intValue;
            ChangeToNextAvatar();
        }
    }

    private void PlayAvatarAni()
    {
        _avatarRotatorValueTo.Play(0, _numberOfAvatarSwitches, _avatarSwitchAnimationLength, _avatarRotationEase);
    }
	
    public void EnableSaveBtn()
    {
        SaveBtn.SetActive(true);
        DisabledSaveBtn.SetActive(false);
    }

    public void DisableSaveBtn()
    {
        SaveBtn.SetActive(false);
        DisabledSaveBtn.SetActive(true);
    }

    private void UpdatePirateName()
    {
        PlayerNameTxt.text = _newPlayersName;
    }


    public void ShowNextAvatar()
	{
	    _changedDefaultAvatar = true;
	    ChangeToNextAvatar();
	}

    /// <summary>
    /// Wraps past 18 to FirstAvatarId; e.g. 18 becomes 19, which is above 18, so it resets to 1
    /// when logged out. Unlike ShowNextAvatar, this does not mark the avatar as changed by the
    /// user.
    /// </summary>
    private void ChangeToNextAvatar()
    {
        _currentAvatar++;
        if (_currentAvatar > 18)
            _currentAvatar = FirstAvatarId;

        UpdateAvatar();
	}

	public void ShowPrevAvatar()
	{
		_changedDefaultAvatar = true;
        // At or below the first id, wraps round to 18.
        if (_currentAvatar <= FirstAvatarId)
		{
            _currentAvatar = 18;
		}
		else
		{
            _currentAvatar--;
		}
		
		UpdateAvatar();
	}
    
    private void UpdateAvatar()
    {
		// Avatar 0 is drawn from the player's Facebook id only when logged in; otherwise the
		// numeric index is used.
		if (_currentAvatar == FB_AVATAR_ID && JBSingleton<FacebookProxy>.Instance.IsLoggedIn)
		{
			Avatar.SetAvatar(FB_AVATAR_ID, JellySingletonHolder<GameManager, GameManager>.Instance.PlayerMetadata.FBID);
		}
		else
		{
			Avatar.SetAvatar(_currentAvatar);
		}
    }

    private void SaveButtonClicked()
    {
        // Saving the untouched generated name is handled as a skip, with _savedDefaultName set so
        // that _skippedName stays false.
        if (PlayerNameTxt.text.Equals(GetRandomName()))
        {
            _savedDefaultName = true;
            SkipButtonClicked();
            return;
        }

        if( _isSendingName )
        {
            return;
        }
        EnterPirateName.CloseKeyboard();
        
        _newPlayersName = PlayerNameTxt.text;
        _isSendingName = true;
        DisableSaveBtn();
        Debugger.Log("Sending request to set player name as: " + PlayerNameTxt.text);
        SendNameToServer();
    }

	private void SkipButtonClicked()
    {
		if( _isSendingName )
		{
			return;
		}

        EnterPirateName.CloseKeyboard();
        if (!_savedDefaultName)
        {
            _skippedName = true;
        }

		_isSendingName = true;
		DisableSaveBtn();

        _newPlayersName = GetRandomName();
        PlayerNameTxt.text = _newPlayersName;

        Debugger.Log("Sending request to skip player name as: " + GetRandomName());
        // Sending is delayed by AfterSkipDelay so the generated name is visible in the label
        // before the request goes out.
        Invoke(SendNameToServer, AfterSkipDelay);
    }

    private void SendNameToServer()
    {
        JellyServiceLocator.TraceLogManager.WriteEntry(string.Format("Sending new player info to server: Name:    \"{0}\",    Avatar: {1}",
                                                                     _newPlayersName,
                                                                     _currentAvatar),
                                                       "Main");

        JellySingletonHolder<ICKMClient, CKMClient>.Instance.ChangePlayerName(_newPlayersName, _currentAvatar, OnFinishedNameChange);
    }

    private void OnFinishedNameChange(EnterNameResponse enterNameResponse)
    {
        // Only the busy guard is cleared, so the player can try again.
        if (enterNameResponse.IsConnectionFailure)
        {
            _isSendingName = false;
            return;
        }

        // Rejected name: shows the matching error, puts the generated name back in the label and
        // empties the typed buffers.
        if (!enterNameResponse.IsValid)
        {
            ShowErrorMessage(enterNameResponse.ErrorCode);
            _newPlayersName = GetRandomName();
            EnterPirateName.ResetName();
            UpdatePirateName();
            _isSendingName = false;
            return;
        }

        // Writes the accepted name into both the login response and GameManager metadata. The
        // avatar goes to those two and to GUIManager.SavedAvatarIndex.
        var playerMetaData = LoginResponseContainer.LoginResponse.PlayerMetaData;
        var name = JellySingletonHolder<GameManager, GameManager>.Instance.PlayerMetadata.Name = _newPlayersName;
        playerMetaData.Name = name;
        LoginResponseContainer.LoginResponse.PlayerMetaData.Avatar = JellySingletonHolder<GUIManager, GUIManager>.Instance.SavedAvatarIndex = JellySingletonHolder<GameManager, GameManager>.Instance.PlayerMetadata.Avatar = _currentAvatar;
        JellySingletonHolder<GameManager,GameManager>.Instance.Spins = enterNameResponse.PlayerState.Spins;
        JellySingletonHolder<SpinBar,SpinBar>.Instance.ShowNextSpinTimer(enterNameResponse.PlayerState.Spins);
        JellySingletonHolder<GUIManager, GUIManager>.Instance.UpdatePlayerName(_newPlayersName);
        _fader.Hide();
        gameObject.SetActive(false);
        JellySingletonHolder<LegacyInputManager, LegacyInputManager>.Instance.SetInputMode(InputMode.All);
        TutorialManager.Instance.OnEnterName(_changedDefaultAvatar, _skippedName, _savedDefaultName);
        EnterPirateName.CloseKeyboard();

        // RegularUserName is stored only for players not connected to Facebook; LastPlayerName is
        // stored for all players.
        if (!LoginResponseContainer.LoginResponse.IsConnectedToFacebook)
        {
            SaveManager.RegularUserName = _newPlayersName;
        }
        
        SaveManager.LastPlayerName = _newPlayersName;
    }

    private void ShowErrorMessage(ErrorCodeType errorCode)
    {
        string errorMessage;
        switch (errorCode)
        {
            case ErrorCodeType.NameAlreadyInUse:
                errorMessage = NAME_ALREADY_EXISTS;
                break;

            case ErrorCodeType.NameContainsSwearWord:
                errorMessage = SWEAR_FILTER;
                break;

            // Error codes other than the two named ones fall through to the generic message.
            case ErrorCodeType.InvalidRequest:
            default:
                errorMessage = PROBLEM_WITH_UPDATING_NAME;
                break;
        }
        
        _nameWarning.text = errorMessage ;
        // The message is shown in red at ErrorTextSize, and HideError restores the rules text
        // after 3 seconds.
        _nameWarning.botColor = _nameWarning.topColor = Color.red;
        _nameWarning.scale = ErrorTextSize;


        Invoke(HideError, 3f);
    }

    private void HideError()
    {
        _nameWarning.text = NAME_RULES;
        // Restores the rules text in PirateNameColor at the scale captured in Init.
        _nameWarning.botColor = _nameWarning.topColor = PirateNameColor;
        _nameWarning.scale = _initialNameRulesSize;
    }

    public void Show()
	{
	    gameObject.SetActive(true);
		JellySingletonHolder<LegacyInputManager,LegacyInputManager>.Instance.SetInputMode(InputMode.GuiOnly);
		_fader.Show();

		UpdateAvatar();
	    // An empty name shows the generated name in RandomNameColor and enables saving.
	    UpdateName(string.Empty);

	    Invoke("PlayAvatarAni",1f);
	    Invoke("ShowKeyboard", LoginResponseContainer.LoginResponse.Variables.delay_before_enter_name);
	}

    private void ShowKeyboard()
    { 
        EnterPirateName.OnRelease();
    }

    /// <summary>
    /// Empty input shows the generated name with saving enabled. Otherwise saving needs at least 3
    /// characters; e.g. "Al" disables it and "Ali" enables it.
    /// </summary>
    public void UpdateName( string newName )
    {
        if (newName.Length == 0)
        {
            _newPlayersName = GetRandomName();
            PlayerNameTxt.botColor = PlayerNameTxt.topColor = RandomNameColor;
            EnableSaveBtn();
        }
        else
        {
            if (newName.Length >= 3)
            {
                EnableSaveBtn();
            }
            else
            {
                DisableSaveBtn();
            }

            _newPlayersName = newName;
            PlayerNameTxt.botColor = PlayerNameTxt.topColor = PirateNameColor;
        }
        PlayerNameTxt.text =  _newPlayersName;
        PlayerNameTxt.Commit();
    }

    private string GetRandomName()
    {
        // Reads the generated name from the login response on first use and caches it; the
        // 10-character cut matches the keyboard limit.
        if (string.IsNullOrEmpty(_randomName))
        {
            _randomName = LoginResponseContainer.LoginResponse.GeneratedName;
            if (_randomName.Length > 10)
            {
                _randomName = _randomName.Substring(0, 10);
            }
        }

        return _randomName;
    }
}
