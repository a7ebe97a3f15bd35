using System.Collections;
using PirateKings.Input;
using UnityEngine;

/// <summary>
/// Drives the first-time tutorial with the hand animations of TutorialAssets: the first-time
/// message, the first spins on the wheel, the player's island rising, the first item bought in the
/// island shop, and the way back to the wheel, where the player names their pirate. The end is
/// saved (SaveManager.FinishedTutorial), so a player who finished it skips it on later logins.
/// </summary>
public class TutorialManager : JellySingleton<TutorialManager, TutorialManager>
{
    #region Types

    /// <summary>
    /// The tutorial's steps, in order; Ended once it is done.
    /// </summary>
    public enum TutorialState
    {
        BeforeBasicGame,
        BasicGame,
        PlayerIslandPresentation,
        BuildMines,
        BeforeFirstItemBought,
        ArriveOnIslandAfterStealing,
        ReturnToWheel,
        Ended
    }

    #endregion

    #region Fields

    /// <summary>
    /// Spins made in the basic game before the player's island is presented, when the login
    /// variables give none.
    /// </summary>
    public int DefaultIslandHintSpins = 3;

    private int _tutorialSpins;
    private Coroutine _handCoroutine;

    #endregion

    #region Properties

    public TutorialState CurrentState { get; private set; }

    public bool InTutorial
    {
        get { return CurrentState != TutorialState.Ended; }
    }

    /// <summary>
    /// The spin bar shows the timer of the next free spin only outside the tutorial.
    /// </summary>
    public bool ShowSpinBarTimer
    {
        get { return !InTutorial; }
    }

    /// <summary>
    /// During the tutorial's first spins the bar counts against a small fake maximum.
    /// </summary>
    public bool FakeMaxSpins
    {
        get { return CurrentState <= TutorialState.BasicGame; }
    }

    public bool ShowNameOverIsland
    {
        get { return !InTutorial || CurrentState >= TutorialState.ReturnToWheel; }
    }

    public bool ShowShop
    {
        get { return CurrentState >= TutorialState.BuildMines; }
    }

    /// <summary>
    /// Until the first item is bought, the shop lists its items in the tutorial's order.
    /// </summary>
    public bool ShowFakeShop
    {
        get { return CurrentState == TutorialState.BuildMines || CurrentState == TutorialState.BeforeFirstItemBought; }
    }

    public bool ShowSideMenu
    {
        get { return !InTutorial; }
    }

    public bool ShowTopMenu
    {
        get { return !InTutorial; }
    }

    #endregion

    #region Public Methods

    public override void Init()
    {
        CurrentState = TutorialState.Ended;
    }

    /// <summary>
    /// Starts the tutorial for a player who has not finished it; others skip it.
    /// </summary>
    public void Initialize()
    {
        _tutorialSpins = 0;

        // The hand's animations need the assets set up, also for a player who comes back mid-tutorial or past it
        // (the completed-islands tutorial).
        TutorialAssets assets = TutorialAssets.Instance;
        if (assets != null)
        {
            assets.Initialize();
        }

        if (SaveManager.DidFinishTutorial)
        {
            CurrentState = TutorialState.Ended;
            return;
        }

        Player player = JellySingletonHolder<ICKMClient, CKMClient>.Instance.LatestPlayerImage;
        PlayerIsland island = JellySingletonHolder<ICKMClient, CKMClient>.Instance.LatestPlayerIslandImage;

        // A player who already built, or spun past the tutorial, gets the game straight away.
        if ((island != null && island.Level > 1) || SaveManager.BoughtTutorialItem)
        {
            CurrentState = TutorialState.Ended;
            SaveManager.FinishedTutorial();
            return;
        }

        if (player != null && player.TotalSpins > 0)
        {
            CurrentState = TutorialState.BasicGame;
            _tutorialSpins = player.TotalSpins;
            return;
        }

        CurrentState = TutorialState.BeforeBasicGame;
        AnalyticsManager.LogSimpleEvent(AnalyticsManager.SimpleEventType.Tutorial_Started, true);

        if (assets != null)
        {
            Wheel.Instance.HideWheelForTutorial();
            assets.FirstTimeMessage.Show();
        }
        StartCoroutine(ShowIntroBehindFirstTimeMessage());
    }

    /// <summary>
    /// Destroys the tutorial and its assets (before a new login).
    /// </summary>
    public void DestroySingletone(bool destroyAssets)
    {
        if (destroyAssets && TutorialAssets.Instance != null)
        {
            TutorialAssets.Instance.DestroySingletone();
        }
        Destroy(gameObject);
    }

    /// <summary>
    /// Plays a hand animation after a delay; with needFade the hand fades out after it.
    /// </summary>
    public void EnableTutorialHandAnimation(TutorialAssets.HandAnimations animation, float delay = 0, float yOffset = 0, bool needFade = false)
    {
        if (TutorialAssets.Instance == null)
        {
            return;
        }
        if (_handCoroutine != null)
        {
            StopCoroutine(_handCoroutine);
        }
        _handCoroutine = StartCoroutine(PlayHand(animation, delay, needFade));
    }

    public void OnCloseFirstTimeMessage()
    {
        if (IslandManager.Instance.VisibleWorld == IslandManager.WorldType.Intro)
        {
            IslandManager.Instance.ShowGameWorld();
        }
        if (CurrentState == TutorialState.BeforeBasicGame)
        {
            CurrentState = TutorialState.BasicGame;
        }
    }

    /// <summary>
    /// A spin of the tutorial; after the hint spins the player's island rises.
    /// </summary>
    public void OnRedButtonPress()
    {
        if (CurrentState == TutorialState.BeforeBasicGame)
        {
            CurrentState = TutorialState.BasicGame;
        }
        if (CurrentState != TutorialState.BasicGame)
        {
            return;
        }

        FadeHand();
        _tutorialSpins++;
        if (_tutorialSpins >= GetIslandHintSpins())
        {
            StartCoroutine(PresentPlayerIsland());
        }
    }

    public void OnShopOpenStateChange(bool isShopOpen)
    {
        if (isShopOpen && CurrentState == TutorialState.BuildMines)
        {
            CurrentState = TutorialState.BeforeFirstItemBought;
            EnableTutorialHandAnimation(TutorialAssets.HandAnimations.PressItemInShopAnimation, 0.5f);
        }
    }

    public void OnShopItemPressed()
    {
        if (CurrentState != TutorialState.BeforeFirstItemBought)
        {
            return;
        }

        FadeHand();
        SaveManager.BoughtTutorialItem = true;
        CurrentState = TutorialState.ReturnToWheel;
    }

    /// <summary>
    /// The first item's star reached the counter: the player is sent back to the wheel.
    /// </summary>
    public void OnStarCollected()
    {
        if (CurrentState == TutorialState.ReturnToWheel)
        {
            EnableTutorialHandAnimation(TutorialAssets.HandAnimations.ClickToShowWheel, 1f);
            StartCoroutine(WaitForWheel());
        }
    }

    /// <summary>
    /// The name popup saved the player's name (typed, or the generated one when skipped): the name
    /// event is logged with the popup's flags, and the tutorial ends.
    /// </summary>
    public void OnEnterName(bool changedDefaultAvatar, bool skippedName, bool savedDefaultName)
    {
        SimplePlayer player = GameManager.Instance.PlayerMetadata;
        AnalyticsManager.LogEnterName(player.Name, player.Avatar, changedDefaultAvatar, skippedName, savedDefaultName);
        if (CurrentState != TutorialState.Ended)
        {
            EndTutorial();
        }
    }

    public void OnSpinsPopupClosed()
    {
        if (CurrentState == TutorialState.BasicGame)
        {
            EnableTutorialHandAnimation(TutorialAssets.HandAnimations.PressButtonAnimation, 0.5f);
        }
    }

    public void ShowClickLeaderboardAnimation()
    {
        if (!SaveManager.FinishedLeaderboardTutorial)
        {
            EnableTutorialHandAnimation(TutorialAssets.HandAnimations.ClickOnLeaderboard, 0.5f, 0, true);
        }
    }

    public void OnCloseLeaderboard()
    {
        if (!SaveManager.FinishedLeaderboardTutorial)
        {
            SaveManager.FinishedLeaderboardTutorial = true;
            FadeHand();
        }
    }

    public void ShowCloseDailyAnimation()
    {
        if (!SaveManager.FinishedDailyTutorial)
        {
            EnableTutorialHandAnimation(TutorialAssets.HandAnimations.ClickToCloseDaily, 1f, 0, true);
        }
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// The intro plays over and over behind the first-time message, once the player's island is set up (hiding
    /// the islands before would stop the island's own set-up); the message's tap shows the game world.
    /// </summary>
    private IEnumerator ShowIntroBehindFirstTimeMessage()
    {
        while (IslandManager.Instance.PlayerIsland.IslandData == null)
        {
            yield return null;
        }
        if (CurrentState == TutorialState.BeforeBasicGame)
        {
            IslandManager.Instance.ShowIntro(true);
        }
    }

    private int GetIslandHintSpins()
    {
        LoginResponse login = LoginResponseContainer.LoginResponse;
        if (login != null && login.Variables != null && login.Variables.tutorial_island_hint_spins > 0)
        {
            return login.Variables.tutorial_island_hint_spins;
        }
        return DefaultIslandHintSpins;
    }

    /// <summary>
    /// Raises the player's island once the wheel stopped and points at the way there.
    /// </summary>
    private IEnumerator PresentPlayerIsland()
    {
        CurrentState = TutorialState.PlayerIslandPresentation;

        while (Wheel.Instance.IsSpinning || WheelAnimationManager.Instance.IsPlaying())
        {
            yield return null;
        }

        Island island = IslandManager.Instance.PlayerIsland;
        island.ReturnIsland(false);
        island.InitializeFlag(false);
        CurrentState = TutorialState.BuildMines;
        EnableTutorialHandAnimation(TutorialAssets.HandAnimations.ClickToShowIsland, 1f);
        TutorialAssets assets = TutorialAssets.Instance;
        if (assets != null)
        {
            assets.FirstIslandMessage.Show();
        }

        // The shop is pointed at once the player reached the island.
        TransitionManager transitions = TransitionManager.Instance;
        while (transitions.CurrentState != TransitionManager.TransitionState.MyIslandView || transitions.IsTransitioning)
        {
            yield return null;
        }
        if (assets != null)
        {
            assets.FirstIslandMessage.Hide();
        }

        if (CurrentState == TutorialState.BuildMines)
        {
            EnableTutorialHandAnimation(TutorialAssets.HandAnimations.ClickToOpenShop, 0.5f);
        }
    }

    /// <summary>
    /// Back on the wheel, the player names their pirate; the name ends the tutorial.
    /// </summary>
    private IEnumerator WaitForWheel()
    {
        TransitionManager transitions = TransitionManager.Instance;
        while (transitions.CurrentState != TransitionManager.TransitionState.Wheel || transitions.IsTransitioning)
        {
            yield return null;
        }

        FadeHand();
        TutorialAssets assets = TutorialAssets.Instance;
        if (assets != null && assets.EnterNamePopup != null)
        {
            assets.ShowEnterNamePopup();
        }
        else
        {
            EndTutorial();
        }
    }

    private void EndTutorial()
    {
        CurrentState = TutorialState.Ended;
        SaveManager.FinishedTutorial();
        SaveManager.BoughtTutorialItem = true;

        Player player = JellySingletonHolder<ICKMClient, CKMClient>.Instance.LatestPlayerImage;
        AnalyticsManager.LogTutorialEnded(player != null ? player.Cash : 0);
        if (UserTrackingManager.Instance != null)
        {
            UserTrackingManager.Instance.ReportTutorialEnd();
        }

        Island island = IslandManager.Instance != null ? IslandManager.Instance.PlayerIsland : null;
        if (island != null)
        {
            island.ShowFlag();
        }
        if (GUIManager.Instance != null)
        {
            GUIManager.Instance.ShowSideMenu();
        }
        if (SpinBar.Instance != null && GameManager.Instance != null)
        {
            SpinBar.Instance.ShowNextSpinTimer(GameManager.Instance.Spins);
        }
        Wheel.Instance.SetWheelAndButtonVisibility(TransitionManager.Instance.CurrentState == TransitionManager.TransitionState.Wheel);
        LegacyInputManager.Instance.SetInputMode(InputMode.All, false);
    }

    private IEnumerator PlayHand(TutorialAssets.HandAnimations animation, float delay, bool needFade)
    {
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }

        TutorialAssets assets = TutorialAssets.Instance;
        if (assets == null)
        {
            yield break;
        }

        assets.PlayHandAnimation(animation);

        if (needFade)
        {
            yield return new WaitForSeconds(2f);
            assets.FadeHand();
        }
        _handCoroutine = null;
    }

    private void FadeHand()
    {
        if (_handCoroutine != null)
        {
            StopCoroutine(_handCoroutine);
            _handCoroutine = null;
        }
    }

    #endregion
}
