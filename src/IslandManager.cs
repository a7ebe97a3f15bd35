/*
 * Runs the island scene: the player's own island, the steal islands used during a steal round, the
 * attack island, and the switch between the intro world and the game world. New player-island data
 * comes in through OnPlayerIslandChanged, which is subscribed to the client in Start and also
 * called by InitializePlayerIsland. It toggles the fireworks, then runs SetPlayerIsland when the
 * island view is showing and UpdatePlayerIsland otherwise. A steal round runs SetStealIslands,
 * then OnReachedSteal, then a button press, InitiateSteal, the server's StealCallback,
 * ShowStealResult, the action popup, OnHidActionPopup and finally ReturnToWheel.
 * _stealIslandIndex, the load counter and the reached-steal flag carry state between these steps,
 * and the static shop prices feed GetItemPrice.
 */
using System;
using System.Collections;
using Assets.Scripts.Managers;
using Assets.Scripts.Web_Service.ServerObjects;
using MideRel;
using MideRel.Utils;
using UnityEngine;
using Input = PirateKings.Input;
using Object = UnityEngine.Object;

/// <summary>
/// Singleton scene manager, reached elsewhere through IslandManager.Instance; its Init override
/// does nothing.
/// </summary>
public class IslandManager : JellySingleton<IslandManager, IslandManager>
{
    /// <summary>
    /// An island counts as complete only when all five of its items (Animal, Artifact, Building,
    /// Nature, Ship) are at this level and none is damaged.
    /// </summary>
    public const int ITEM_MAX_LEVEL = 5;

    /// <summary>
    /// Raised at the end of OnPlayerIslandChanged with the incoming island's level, but only when
    /// that level is above PlayerIsland.CurrentLevel.
    /// </summary>
    public event Action<int> OnReachedNewIsland;

    private const int NATURE_BASE_PRICE = 0;
    private const int SHIP_BASE_PRICE = 1;
    private const int ARTIFACT_BASE_PRICE = 5;
    private const int BUILDING_BASE_PRICE = 3;
    private const int ANIMAL_BASE_PRICE = 2;

    private const int BASE_ITEM_PRICE = 50;
    private const float MinMulti = 1.1f;
    private const int CategoryChange = 50;

    public Intro IntroPrefab;
    public GameObject StealIslandContainer;
    public GameObject PlayerIslandContainer;
    public GameObject ViewIslandContainer;
    public Island[] StealIslands;
    public Island PlayerIsland;
    public Island AttackIsland;
    public Vector3 SmokeRotation = new Vector3(-90f, 0f, 0f);
    public GUIFader StealText;
    public float StealTextWebHeight = 6.830179F;
    public ParticleSystem FinishIslandFireworksParticles;
    public ParticleSystem Waves;
    public Transform Sea;
    public GameObject AttackIslandShallowWater;
    public Debris ItemDebrisPrefab;

    // web GUI
    public float WebPlayerIslandWheelX = -9.069756F;
    public float WebPlayerIslandDefaultX = -1.069756F;
    public float WebPlayerIslandMoveTime = .9F;
    public Easing.EaseType WebPlayerIslandMoveEase = Easing.EaseType.Out;

    /// <summary>
    /// PlayerIsland and its IslandObject are null-checked before Level is read, and DidFinishIsland
    /// runs last, so the item checks happen only once the level is at least Island.MaxIslandLevel.
    /// </summary>
    public bool DidFinishMaxIsland
    {
        get
        {
            return PlayerIsland != null && PlayerIsland.IslandObject != null && PlayerIsland.IslandObject.Level >= Island.MaxIslandLevel &&
                   DidFinishIsland;
        }
    }

    /// <summary>
    /// Passes the player island's own data to CheckIslandCompletion, so the check covers all five
    /// items at max level and undamaged.
    /// </summary>
    public bool DidFinishIsland
    {
        get { return CheckIslandCompletion(PlayerIsland.IslandObject); }
    }

    /// <summary>
    /// Tests the same four tutorial states as IsPlayerShallowWaterVisible, which negates each of
    /// them, so the flag and the shallow water are never both shown.
    /// </summary>
    public bool IsPlayerIslandFlagVisible
    {
        get
        {
            return TutorialManager.Instance.CurrentState == TutorialManager.TutorialState.BeforeBasicGame ||
                   TutorialManager.Instance.CurrentState == TutorialManager.TutorialState.BasicGame ||
                   TutorialManager.Instance.CurrentState == TutorialManager.TutorialState.Ended ||
                   TutorialManager.Instance.CurrentState == TutorialManager.TutorialState.ReturnToWheel;
        }
    }

    public bool IsPlayerShallowWaterVisible
    {
        get
        {
            return TutorialManager.Instance.CurrentState != TutorialManager.TutorialState.BeforeBasicGame &&
                   TutorialManager.Instance.CurrentState != TutorialManager.TutorialState.BasicGame &&
                   TutorialManager.Instance.CurrentState != TutorialManager.TutorialState.Ended &&
                   TutorialManager.Instance.CurrentState != TutorialManager.TutorialState.ReturnToWheel;
        }
    }

    /// <summary>
    /// Example: with the container at (2, 1, 5), this gives (-1.069756, 1, 5).
    /// </summary>
    public Vector3 PlayerIslandDefaultPos
    {
        get
        {
            Vector3 currPos = PlayerIslandContainer.transform.localPosition;
            return new Vector3( WebPlayerIslandDefaultX, currPos.y, currPos.z );
        }
    }

    public Vector3 PlayerIslandWheelPos
    {
        get
        {
            Vector3 currPos = PlayerIslandContainer.transform.localPosition;
            return new Vector3( WebPlayerIslandWheelX, currPos.y, currPos.z );
        }
    }

    /// <summary>
    /// Written only by ShowIntroWorld and ShowGameWorld.
    /// </summary>
    public WorldType VisibleWorld { get; private set; }

    public enum WorldType
    {
        Game,
        Intro
    };

    /// <summary>
    /// Cash-king cash taken just before the steal request; the popup compares it with the stolen
    /// amount.
    /// </summary>
    int _previousCashKingCash;
    /// <summary>
    /// Together with _didReachSteal, this gates ShowStealInput: the buttons appear only after three
    /// islands have loaded and the steal step has been reached, in either order.
    /// </summary>
    int _loadedStealIslands;
    bool _didReachSteal;
    Intro _intro;
    int _stealIslandIndex;
    /// <summary>
    /// Recorded in Start; the sea-level tween moves the island relative to this point.
    /// </summary>
    Vector3 _originalPlayerIslandPos;
    ValueToTween _seaLevelValueTween;
    MoveTween _playerIslandViewTween;
    /// <summary>
    /// Static so the static GetItemPrice can read it; it stays null until UpdateShopPrices receives
    /// a non-null value.
    /// </summary>
    static IslandShopPrices _islandShopPrices;
    bool _isPlayerIslandInWheelView = false;

    /// <summary>
    /// Returns before any setup when the game manager isn't initialized, which leaves the sea-level
    /// tween uncreated and no events subscribed.
    /// </summary>
    void Start()
    {
        if( !GameManager.Instance.IsInit ) return;

        _seaLevelValueTween = gameObject.AddComponent<ValueToTween>();
        _seaLevelValueTween.OnValueChanged += OnSeaLevelValueChanged;
        
        PlayerIsland.SetFlag(GameManager.Instance.PlayerMetadata.Flag);

        DisableStealIslands();
        DisableViewIsland();

        CKMClient.Instance.OnPlayerIslandChanged += OnPlayerIslandChanged;
        GUIManager.Instance.OnChangedProfileSettings += OnChangedProfileSettings;

        for (int i = 0; i < GUIManager.Instance.StealButtons.Length; i++)
        {
            GUIManager.Instance.StealButtons[i].OnButtonPressed += OnStealButtonPressed;
        }

        // Captured before any sea-level tween runs, because OnSeaLevelValueChanged interpolates
        // from this stored point.
        _originalPlayerIslandPos = PlayerIsland.transform.localPosition;

        if (PlayerIsland.FlagAnimation != null)
        {
            PlayerIsland.InitializeFlag(IsPlayerIslandFlagVisible);
        }
        // The comparison depends on the tutorial enum's order: the shallow water is set only in
        // states before PlayerIslandPresentation.
        if (PlayerIsland.ShallowWater != null && TutorialManager.Instance.CurrentState < TutorialManager.TutorialState.PlayerIslandPresentation)
        {
            PlayerIsland.ShallowWater.SetActive(IsPlayerShallowWaterVisible);
        }
    }

    public void MovePlayerIsland( bool toWheelView )
    {
    }

    /// <summary>
    /// A null argument is ignored, so the last prices received stay in use.
    /// </summary>
    public void UpdateShopPrices(IslandShopPrices islandShopPrices)
    {
        if (islandShopPrices != null)
        {
            _islandShopPrices = islandShopPrices;
        }
    }

    /// <summary>
    /// Runs the same path as a server island update, then sinks the island and hides its waves
    /// while the tutorial is still before BasicGame.
    /// </summary>
    public void InitializePlayerIsland( PlayerIsland island )
    {
        OnPlayerIslandChanged(island);

        if (TutorialManager.Instance.CurrentState < TutorialManager.TutorialState.BasicGame)
        {
            PlayerIsland.SinkIsland(true);
            PlayerIsland.HideWaves();
        }
    }

    void OnChangedProfileSettings(byte avatar, byte flag)
    {
        PlayerIsland.SetFlag(flag);
    }

    /// <summary>
    /// The tween value runs from 0 to 1, moving the sea and the player island down together by up
    /// to 0.5. Example: at 0.5 both sit 0.25 below their rest positions.
    /// </summary>
    void OnSeaLevelValueChanged( float currentValue )
    {
        Sea.localPosition = Vector3.Lerp( Vector3.zero, Vector3.down * .5f, currentValue );
        PlayerIsland.transform.localPosition = Vector3.Lerp( _originalPlayerIslandPos,
            _originalPlayerIslandPos + Vector3.down * .5f, currentValue );
    }

    /// <summary>
    /// The Unity object checks make the handler stop when this manager was destroyed while still
    /// subscribed to the client event. newIsland is read before either coroutine changes
    /// PlayerIsland.
    /// </summary>
    public void OnPlayerIslandChanged( PlayerIsland playerIsland )
    {
        if( !this || !gameObject || playerIsland == null ) return;

        bool newIsland = PlayerIsland.CurrentLevel < playerIsland.Level;

        if( CheckIslandCompletion( playerIsland ) )
        {
            FinishIslandFireworksParticles.Play();

            if( FireworksAudioManager.Instance != null )
            {
                // Tells the audio whether the player is currently in the island view.
                FireworksAudioManager.Instance.Play( TransitionManager.Instance.CurrentState == TransitionManager.TransitionState.MyIslandView );
            }
        }
        else
        {
            if( FinishIslandFireworksParticles.isPlaying )
                FinishIslandFireworksParticles.Stop();

            if( FireworksAudioManager.Instance != null &&
                FireworksAudioManager.Instance.IsPlaying )
                FireworksAudioManager.Instance.Stop();
        }

        // In the island view, SetPlayerIsland drives the UI reaction; in any other view only the
        // items are refreshed.
        if (TransitionManager.Instance != null && TransitionManager.Instance.CurrentState == TransitionManager.TransitionState.MyIslandView)
        {
            StartCoroutine(SetPlayerIsland(playerIsland, newIsland));
        }
        else
        {
            StartCoroutine(UpdatePlayerIsland(playerIsland));
        }

        // Set as soon as any item with a nonzero level is damaged; it drives the repair
        // notification. Example: a damaged level-3 Ship sets it, while a damaged level-0 item is
        // skipped.
        bool hasLampInstallation = false;

        foreach( IslandItem item in playerIsland )
        {
            if( item == null || item.IsDamaged == false || item.Level == 0 ) { continue; }

            hasLampInstallation = true;
            break;
        }

        if( SideMenu.Instance != null )
        {
            SideMenu.Instance.RepairNotification.SetActive( hasLampInstallation );
        }

        if( newIsland && OnReachedNewIsland != null )
            OnReachedNewIsland( playerIsland.Level );
    }

    /// <summary>
    /// Waits for the items to finish loading before the shop recomputes item directions.
    /// </summary>
    public IEnumerator UpdatePlayerIsland( PlayerIsland playerIsland )
    {
        yield return StartCoroutine( PlayerIsland.SetItems( playerIsland ) );
        IslandShop.Instance.SetItemDirections();
      
        yield break;
    }

    /// <summary>
    /// IslandObject is assigned first, so DidFinishMaxIsland and later checks see the new data. If
    /// the shop panel is open, the coroutine waits for it to close. A complete island shows the
    /// final message at max level and otherwise opens the shop tab. A new, incomplete island only
    /// hides the finish banner. Any other update refreshes the items and shows the island name
    /// view.
    /// </summary>
    public IEnumerator SetPlayerIsland( PlayerIsland playerIsland, bool newIsland )
    {
        PlayerIsland.IslandObject = playerIsland;
        if (IslandShop.Instance.DraggbleUI.IsOpen)
        {
            yield return IslandShop.Instance.DraggbleUI.WaitSlideClose();
        }

        if (CheckIslandCompletion(playerIsland))
        {
            if (IslandNameView.Instance.IsOpen)
            {
                IslandNameView.Instance.Hide(false);
            }

            if (DidFinishMaxIsland)
            {
                GUIManager.Instance.ShowFinalIslandMessage();
            }
            else if (!IslandShop.Instance.IsTabShowing)
            {
                StartCoroutine(IslandShop.Instance.SetIslandShopVisibility(true));
            }
        }
        else if (newIsland)
        {
            if (GUIManager.Instance.FinishedIsland.IsVisible)
            {
                GUIManager.Instance.HideFinishIsland();
            }
        }
        else
        {
            StartCoroutine(UpdatePlayerIsland(playerIsland));

            if (GUIManager.Instance.FinishedIsland.IsVisible)
            {
                GUIManager.Instance.HideFinishIsland();
            }

            if (!IslandNameView.Instance.IsOpen)
            {
                StartCoroutine(IslandNameView.Instance.Show(GameManager.Instance.PlayerMetadata));
            }
        }
    }

    /// <summary>
    /// With no argument, it checks PlayerIsland.IslandObject. Example: all five items at level 5
    /// but with the Ship damaged gives false.
    /// </summary>
    public bool CheckIslandCompletion( PlayerIsland island = null )
    {
        if (island != null)
        {
            return island.Animal.Level == ITEM_MAX_LEVEL && !island.Animal.IsDamaged &&
                   island.Artifact.Level == ITEM_MAX_LEVEL && !island.Artifact.IsDamaged &&
                   island.Building.Level == ITEM_MAX_LEVEL && !island.Building.IsDamaged &&
                   island.Nature.Level == ITEM_MAX_LEVEL && !island.Nature.IsDamaged &&
                   island.Ship.Level == ITEM_MAX_LEVEL && !island.Ship.IsDamaged;
        }

        return PlayerIsland.IslandObject.Animal.Level == ITEM_MAX_LEVEL && !PlayerIsland.IslandObject.Animal.IsDamaged &&
               PlayerIsland.IslandObject.Artifact.Level == ITEM_MAX_LEVEL && !PlayerIsland.IslandObject.Artifact.IsDamaged &&
               PlayerIsland.IslandObject.Building.Level == ITEM_MAX_LEVEL && !PlayerIsland.IslandObject.Building.IsDamaged &&
               PlayerIsland.IslandObject.Nature.Level == ITEM_MAX_LEVEL && !PlayerIsland.IslandObject.Nature.IsDamaged &&
               PlayerIsland.IslandObject.Ship.Level == ITEM_MAX_LEVEL && !PlayerIsland.IslandObject.Ship.IsDamaged;
    }

    /// <summary>
    /// Callback passed to the steal popup in ShowStealResult. It plays confetti and hides the
    /// cash-king banner when that banner is up, then hides the robbed island's avatar and heads
    /// back to the wheel.
    /// </summary>
    void OnHidActionPopup()
    {
        if( GUIManager.Instance.FoundCashKing.IsVisible )
        {
            StartCoroutine( ConfettiEffect.Instance.PlayDiagonalEffect( 1.2F ) );
            GUIManager.Instance.FoundCashKing.Hide();
        }

        StealIslands[ _stealIslandIndex ].HideAvatar();
        StartCoroutine( ReturnToWheel() );
    }

    /// <summary>
    /// Returns every island except the robbed one, zooms the camera for that island, waits the
    /// matching zoom time, and only then starts the transition to the wheel.
    /// </summary>
    IEnumerator ReturnToWheel()
    {
        for( int islandIndex = 0; islandIndex < IslandManager.Instance.StealIslands.Length; islandIndex++ )
        {
            if( islandIndex == _stealIslandIndex ) continue;

            IslandManager.Instance.StealIslands[ islandIndex ].ReturnIsland( false );
        }

        CameraManager.Instance.ZoomEnemyIsland( _stealIslandIndex, true );

        yield return new WaitForSeconds(
            CameraManager.Instance.GetZoomEnemyIslandTime( _stealIslandIndex ) );

        AudioManager.Instance.PlayFX( AudioManager.SoundFXType.StealReturnToWheel );
        StartCoroutine( TransitionManager.Instance.TransitionTo(
            TransitionManager.TransitionState.Wheel ) );
    }

    /// <summary>
    /// Each steal island is sunk and its item load is started with OnStealIslandItemsLoaded as the
    /// callback, one island per frame. The islands argument must have an entry for every index of
    /// StealIslands.
    /// </summary>
    public IEnumerator SetStealIslands( PlayerIsland[] islands )
    {
        StealIslandContainer.SetActive( true );

        _loadedStealIslands = 0;
        _didReachSteal = false;

        for( int islandIndex = 0;
            islandIndex < IslandManager.Instance.StealIslands.Length;
            islandIndex++ )
        {
            IslandManager.Instance.StealIslands[ islandIndex ].SinkIsland( true );
            StartCoroutine( IslandManager.Instance.StealIslands[ islandIndex ].SetItems(
                islands[ islandIndex ], OnStealIslandItemsLoaded ) );

            yield return new WaitForEndOfFrame();
        }

        yield break;
    }

    /// <summary>
    /// An island that finishes loading before the steal step is reached gets ReturnIsland(true);
    /// one that finishes after gets false. Input is shown when the third load completes after
    /// OnReachedSteal.
    /// </summary>
    void OnStealIslandItemsLoaded( Island island )
    {
        _loadedStealIslands++;

        island.ReturnIsland( !_didReachSteal );

        if( _loadedStealIslands == 3 && _didReachSteal )
            ShowStealInput();
    }

    /// <summary>
    /// Whichever comes last, the third load or this call, shows the input. Example: with two
    /// islands loaded, ShowLoading runs here and the third load's callback shows the buttons.
    /// </summary>
    public void OnReachedSteal()
    {
        _didReachSteal = true;

        if( _loadedStealIslands == 3 )
            ShowStealInput();
        else
            StartCoroutine( ShowLoading() );
    }

    /// <summary>
    /// Polls once per frame, showing the progress of the island ResourceManager reports as
    /// currently loading, and hides the icon once three islands are loaded.
    /// </summary>
    private IEnumerator ShowLoading()
    {
        LoadingIcon.Instance.Show();

        while( _loadedStealIslands != 3 )
        {
            LoadingIcon.Instance.ShowPercent( ResourceManager.Instance.GetIslandLoadProgress( ResourceManager.Instance.CurrentLoadingIsland ) );
            yield return new WaitForEndOfFrame();
        }

        LoadingIcon.Instance.Hide();
    }

    /// <summary>
    /// Shows the steal buttons and the steal text, then releases the input lock so only the GUI
    /// takes input.
    /// </summary>
    void ShowStealInput()
    {
        StartCoroutine( GUIManager.Instance.ShowStealButtons() );
        StartCoroutine( IslandManager.Instance.StealText.FadeIn() );

        Input.LegacyInputManager.Instance.ClearInputLock();
        Input.LegacyInputManager.Instance.SetInputMode( Input.InputMode.GuiOnly, false );
    }

    void OnStealButtonPressed( byte islandIndex )
    {
        StartCoroutine( InitiateSteal( islandIndex ) );
    }

    /// <summary>
    /// The one-second wait lets the button effect play before the request is sent. The chosen index
    /// is stored only after that wait, and the cash-king cash is read just before the request, for
    /// later comparison in the popup.
    /// </summary>
    IEnumerator InitiateSteal( byte islandIndex )
    {
        // Input is locked while the request is in flight. Every response path unlocks it again.
        Input.LegacyInputManager.Instance.SetInputMode( Input.InputMode.None, true );

        StealText.FadeOut( null, true );
        StealCashKingAvatar.Instance.PinToTopMenu();
        
        TopMenu.Instance.UnpinTop( false, false );

        GUIManager.Instance.PlayStealButtonEffect(islandIndex);

        yield return new WaitForSeconds(1F);

        _stealIslandIndex = islandIndex;
        _previousCashKingCash = CKMClient.Instance.LatestPlayerImage.CashKingCash;
        CKMClient.Instance.Steal( islandIndex, FacebookProxy.Instance.PlayingFriendIDsIfShouldSend, StealCallback );
    }

    /// <summary>
    /// There are four outcomes. A null response or a connection failure reopens the steal step. An
    /// expired session only unlocks input and clears the modal. An invalid response is logged and
    /// reopens the step. A valid response is logged, recorded and posted, and then the result
    /// sequence plays.
    /// </summary>
    void StealCallback( StealResponse stealResponse )
    {
        if( stealResponse == null || stealResponse.IsConnectionFailure )
        {
            Input.LegacyInputManager.Instance.ClearInputLock();
            Input.LegacyInputManager.Instance.SetInputMode( Input.InputMode.GuiOnly, false );
            ShowStealInput();

            StartCoroutine( StealMenu.Instance.Show() );
            StealCashKingAvatar.Instance.MoveToTopBar( true );
            return;
        }

        if( stealResponse.ErrorCode == ErrorCodeType.SessionExpired )
        {
            Input.LegacyInputManager.Instance.ClearInputLock();
            Input.LegacyInputManager.Instance.SetInputMode( Input.InputMode.GuiOnly, false );
            Input.LegacyInputManager.Instance.ClearModal();
            return;
        }

        // An invalid response logs, and the steal step is reopened so the player can pick again.
        if( !stealResponse.IsValid )
        {
            Debugger.Log( "Invalid steal request", Debugger.LogLevelType.Error );
            ShowStealInput();

            StartCoroutine( StealMenu.Instance.Show() );
            StealCashKingAvatar.Instance.MoveToTopBar( true );
            return;
        }

        // The cash king is found when the chosen island's index equals CashKingIndex. Example: the
        // player picked 1 and CashKingIndex is 1.
        var stolenPlayerIdentity = stealResponse.IslandIdentities[ _stealIslandIndex ];
        bool didFindCashKing = _stealIslandIndex == stealResponse.CashKingIndex;

        JellyServiceLocator.TraceLogManager.WriteEntry( 
            "Stole amount:    " + stealResponse.StolenAmount + 
            " Found CashKing?     " + didFindCashKing + 
            ", Victim name:    " + stolenPlayerIdentity.Name + 
            ",    fbid: " + stolenPlayerIdentity.FBID +
            ",   updated cash: " + CKMClient.Instance.LatestPlayerImage.Cash, "Main" );
        AnalyticsManager.AddEarnings(stealResponse.StolenAmount, false);
        OpenGraph.PostIslandSteal( didFindCashKing, FacebookProxy.Instance.FirstName, stealResponse.StolenAmount, stolenPlayerIdentity.Name );
        StartCoroutine( ShowStealResult( stealResponse ) );
    }

    /// <summary>
    /// Plays the timed result sequence. The other islands first reveal their owners 0.2 s apart,
    /// then their cash amounts with a bounce sound. After that they move away, the camera zooms to
    /// the robbed island, and its stolen amount, animation and alert avatar appear. Input is
    /// unlocked only just before the popup opens.
    /// </summary>
    public IEnumerator ShowStealResult(StealResponse stealResponse)
    {   
        yield return StartCoroutine(GUIManager.Instance.HideStealButtons(_stealIslandIndex));

        bool didFindCashKing = _stealIslandIndex == stealResponse.CashKingIndex;
        SimplePlayer stolenPlayerIdentity = stealResponse.IslandIdentities[_stealIslandIndex];
        bool isVictimFriend = FacebookProxy.Instance.IsFriend(stolenPlayerIdentity.FBID.ToString());
           
        // Clears the stored attack-or-steal on the login response; the analytics call below
        // receives the index as 1-based.
        LoginResponseContainer.LoginResponse.StoredAttackOrSteal = null;
        AnalyticsManager.LogStealEnded(_stealIslandIndex + 1, StealIslands[ _stealIslandIndex ].IslandObject.Level, didFindCashKing, GameManager.Instance.StealForcedAfterDisconnection, stealResponse.StolenAmount, isVictimFriend, stealResponse.PublicID, _previousCashKingCash);

        for( int islandIndex = 0;
            islandIndex < IslandManager.Instance.StealIslands.Length;
            islandIndex++ )
        {
            if( islandIndex == _stealIslandIndex ) continue;

            SimplePlayer player = stealResponse.IslandIdentities[ islandIndex ];
            IslandManager.Instance.StealIslands[ islandIndex ].ShowAvatar( player,
                islandIndex == stealResponse.CashKingIndex );

            yield return new WaitForSeconds( 0.2F );
        }

        yield return new WaitForSeconds( 0.5F );

        for( int islandIndex = 0; islandIndex < IslandManager.Instance.StealIslands.Length; islandIndex++ )
        {
            if( islandIndex == _stealIslandIndex ) continue;

            IslandManager.Instance.StealIslands[ islandIndex ].Cash.Show( islandIndex,
                stealResponse.CashAmounts[ islandIndex ].ToString( "N0" ) );

            yield return new WaitForSeconds( 0.1F );

            AudioManager.Instance.PlayFX( AudioManager.SoundFXType.StealCashBounce );

            yield return new WaitForSeconds( 0.1F );
        }

        yield return new WaitForSeconds( 1.25F );

        AudioManager.Instance.PlayFX( didFindCashKing
            ? AudioManager.SoundFXType.StealSuccessWinnning
            : AudioManager.SoundFXType.StealSuccessNotWinning );

        yield return new WaitForSeconds( 0.75F );

        // Hides the owners of the islands that were not chosen and moves those islands away before
        // the camera zoom.
        for( int islandIndex = 0; islandIndex < IslandManager.Instance.StealIslands.Length; islandIndex++ )
        {
            if( islandIndex == _stealIslandIndex ) continue;

            Island enemyIsland = IslandManager.Instance.StealIslands[ islandIndex ];
            enemyIsland.HideAvatar();
            enemyIsland.MoveIsland( false );
        }

        AudioManager.Instance.PlayFX( AudioManager.SoundFXType.Transition );
        CameraManager.Instance.ZoomEnemyIsland( _stealIslandIndex, false );

        yield return new WaitForSeconds(
            CameraManager.Instance.GetZoomEnemyIslandTime( _stealIslandIndex ) );

        AudioManager.Instance.PlayFX( AudioManager.SoundFXType.StealCashBounce );
        AudioManager.Instance.PlayFX( AudioManager.SoundFXType.StealCashExplode );

        IslandManager.Instance.StealIslands[ _stealIslandIndex ].Cash.Show( _stealIslandIndex,
            stealResponse.StolenAmount.ToString( "N0" ) );

        IslandManager.Instance.StealIslands[ _stealIslandIndex ].PlayStealAnimation( didFindCashKing );

        // The displayed cash is refreshed from the client's latest player image, and achievements
        // are credited with the stolen amount.
        GUIManager.Instance.UpdateCash( CKMClient.Instance.LatestPlayerImage.Cash, true, false );
        AchievementManager.OnSteal(stealResponse.StolenAmount, didFindCashKing);
        AchievementManager.OnCashGain(stealResponse.StolenAmount);

        if (didFindCashKing)
        {
            yield return
            StartCoroutine(GUIManager.Instance.FoundCashKing.FadeIn());
        }

        // The alert is placed from the robbed island's position on screen, offset from it, so it
        // follows wherever the zoom left the island.
        Vector3 alertPos = CameraManager.WorldPointToGUIPoint(
            IslandManager.Instance.StealIslands[ _stealIslandIndex ].transform.position );
        alertPos.x += -30F;
        alertPos.y += 230F;
        alertPos.z = 30F;

        AudioManager.Instance.PlayFX( AudioManager.SoundFXType.FoundCashKing );

        IslandManager.Instance.StealIslands[ _stealIslandIndex ].ShowAvatar(
            stealResponse.IslandIdentities[ _stealIslandIndex ], didFindCashKing, false,
            alertPos );

        // Input stays locked through the whole sequence and is released here so the popup can be
        // used.
        Input.LegacyInputManager.Instance.ClearInputLock();
        Input.LegacyInputManager.Instance.SetInputMode( Input.InputMode.GuiOnly, false );

        // The third argument is true only when the cash king was found and the stolen amount is
        // below that player's cash from before the steal. Example: found, stealing 800 of 1000
        // gives true; stealing 1000 of 1000 gives false.
        GUIManager.Instance.ActionPopup.ShowSteal(
            stealResponse.IslandIdentities[ _stealIslandIndex ],
            stealResponse.StolenAmount,
            didFindCashKing && ( stealResponse.StolenAmount < _previousCashKingCash ), OnHidActionPopup );
    }

    /// <summary>
    /// Logs an error and returns 0 until shop prices have arrived. The price depends only on the
    /// item type's base price and step and on the item level. Example: base 100, step 0.5, level 3
    /// gives 100 * (1 + 0.5 * 2) = 200, and level 1 gives the base price. Math.Round rounds halves
    /// to the nearest even integer.
    /// </summary>
    public static int GetItemPrice( int islandLevel, IslandItemType type, int level )
    {
        if (_islandShopPrices == null)
        {
            Debug.LogError("Island shop prices is null!!");
            return 0;
        }

        // The enum value is used directly as the index into both price arrays.
        int itemType = (int)type;
        int basePrice = _islandShopPrices.BasePrices[itemType];
        float priceStep = (float)_islandShopPrices.PriceSteps[itemType];
        
        return (int)Math.Round(basePrice * (1 + priceStep * (level - 1)));
    }

    /// <summary>
    /// Runs the tween from 0 to 1 to lower the sea and the player island, and from 1 back to 0 to
    /// raise them.
    /// </summary>
    public void SetSeaLevel( bool isLower )
    {
        if( isLower )
            _seaLevelValueTween.Play( 0, 1, 1, Easing.EaseType.InOut );
        else
            _seaLevelValueTween.Play( 1, 0, 1, Easing.EaseType.InOut );
    }

    /// <summary>
    /// Texture references are cleared before Resources.UnloadUnusedAssets so that call can release
    /// the textures.
    /// </summary>
    public void DisableStealIslands()
    {
        StealIslandContainer.SetActive( false );
        foreach( Island island in StealIslands )
        {
            island.ClearTextures();
        }
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Hides the shield renderer, deactivates the attack island and drops its textures.
    /// </summary>
    public void DisableViewIsland()
    {
        IslandManager.Instance.AttackIsland.Shield.ShieldObject.GetComponent<Renderer>().enabled = false;
        AttackIsland.gameObject.SetActive( false );
        AttackIsland.ClearTextures();
    }

    /// <summary>
    /// The order matters: ShowIntroWorld creates _intro, which StartIntroSequence then uses.
    /// </summary>
    public void ShowIntro(bool isLooping = false)
    {
        ShowIntroWorld();
        StartIntroSequence(isLooping);
    }

    /// <summary>
    /// Hides all three island containers and the camera manager's object. The intro is created
    /// under this manager only when none exists, and is reused otherwise.
    /// </summary>
    void ShowIntroWorld()
    {
        VisibleWorld = WorldType.Intro;

        PlayerIslandContainer.SetActive( false );
        StealIslandContainer.SetActive( false );
        ViewIslandContainer.SetActive( false );
        CameraManager.Instance.gameObject.SetActive( false );

        if( _intro == null )
        {
            _intro = Instantiate( IntroPrefab );
            _intro.transform.parent = this.transform;
        }
        _intro.gameObject.SetActive( true );
    }
    
    /// <summary>
    /// The intro is destroyed here, so the next ShowIntro creates a fresh one. The steal container
    /// isn't reactivated here; SetStealIslands does that.
    /// </summary>
    public void ShowGameWorld()
    {
        VisibleWorld = WorldType.Game;

        if( _intro != null )
        {
            // Destroys the intro's GameObject along with its component.
            Destroy( _intro.gameObject );
            _intro = null;
        }
        PlayerIslandContainer.SetActive( true );
        ViewIslandContainer.SetActive( true );
        CameraManager.Instance.gameObject.SetActive( true );
    }

    /// <summary>
    /// Requires _intro to exist already, which ShowIntroWorld ensures.
    /// </summary>
    void StartIntroSequence(bool isLooping = false)
    {
        _intro.Sequencer.IsLopping = isLooping;
        _intro.Sequencer.Play();
    }

    public override void Init()
    {
    }
}
