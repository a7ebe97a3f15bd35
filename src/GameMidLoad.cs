/*
 * Drives the preloader screen from the first scene until the game starts. Awake either shows a
 * loading view and starts timing, or shows login buttons in a popup. The button handlers choose
 * Facebook, Game Center or a local game and hand off to the Preloader. On Show the preloader fades
 * out and InitiateGame sets up game systems, replays a stored attack or steal or shows queued
 * popups, and saves login state on each server response; staged coroutines then destroy the
 * preloader canvas, cameras and this object.
 */
using System;
using UnityEngine;
using System.Collections;
using MideRel;
using MideRel.FacebookConnector.DataObjects;
using MideRel.Logs;
using PirateKings.Input;
using PirateKings.Utility;
public class GameMidLoad : MonoBehaviour
{
    public enum PreloaderView
    {
        NoButtons,
        WithButtons
    }

    [SerializeField]
    private GameObject _loadingCamera;
    [SerializeField]
    private CanvasGroup _fadeOutCanvasGroup;
    [SerializeField]
    private GameObject _preloaderViewWithButtons;
    [SerializeField]
    private GameObject _preloaderViewNoButtons;
    [SerializeField]
    private GameObject _preloaderCanvas;
    [SerializeField]
    private Preloader _preloader;
    [SerializeField]
    private GameObject _preloaderCamera;
    [SerializeField]
    private TemplatePopupManager _templatePopupManager;

    
    /// <summary>
    /// Static, so it outlives this object; ConnectToFB sets it true and ContinueLocalGame sets it
    /// false.
    /// </summary>
    public static bool DidConnectToFacebook
    {
        get;
        private set;    
    }

    
    private float _loadingStartTime;
    [SerializeField] private float _fadeOutTime = 1.0f;

    public Color PrevNameColor;


    /// <summary>
    /// Makes the fade group opaque and input-blocking again before choosing which of the two
    /// preloader views is active.
    /// </summary>
    private void ChangePreloaderView(PreloaderView view)
    {
        _fadeOutCanvasGroup.alpha = 1f;
        _fadeOutCanvasGroup.blocksRaycasts = true;
        switch (view)
        {
            case PreloaderView.NoButtons: 
                _preloaderViewNoButtons.SetActive(true);
                _preloaderViewWithButtons.SetActive(false);    
                break;
            
            case PreloaderView.WithButtons:
                _preloaderViewNoButtons.SetActive(false);
                _preloaderViewWithButtons.SetActive(true);
                break;
        }
    }
    
    
    private void RestartMeasuringLoadTime()
    {
        this._loadingStartTime = Time.time;
    }


    private void TraceLogLoadingTime()
    {
        // For example, timing restarted at 2.5 s and logged at 9.0 s writes "Loading time: 6.5".
        float secondsToLoad = Time.time - _loadingStartTime;
        JellyServiceLocator.TraceLogManager.WriteEntry("Loading time: " + secondsToLoad, "Main");
    }


    private void Awake()
    {
        // Acts only in the scene with build index 0; in any other scene neither the view nor the
        // timer is touched.
        if (Application.loadedLevel == 0)
        {
            if (SaveManager.IsConnectedRegular || SaveManager.IsConnectedToFacebook)
            {
                RestartMeasuringLoadTime();
                ChangePreloaderView(PreloaderView.NoButtons);       
            }
            else
            {
                ShowLoginControlButtons();
            }
        }
    }


    private enum ConnectionType
    {
        Facebook,
        Local
    }
    
    
    public void ShowLoginControlButtons()
    {
        ChangePreloaderView(PreloaderView.WithButtons);
        // The loading bar stays hidden while the player chooses. Timing restarts when the login
        // popup closes, so time spent choosing is not counted.
        _preloader.SetLoadingBarVisibility(false);
        JalsaVio.Log("GameMidLoad: Showing Buttons");

        TemplatePopupTemplate newPopup = _templatePopupManager.LoadPopupTemplate(TemplatePopupManager.PopupTemplateType.LoginControls);
        TemplatePopup.TemplatePopupConfig config = TemplateConfigPresets.LoginControls(this, PrevNameColor);
        config.ApplyToPopup(newPopup);
        newPopup.RegisterOnClose(RestartMeasuringLoadTime);
    }


    public void ReadMorePressed()
    {
        ExternalLinkManager.OpenGameCenterHelp();
        CanceledGameCenter();
    }
    
    
    public void CanceledGameCenter()
    {
        ShowLoginControlButtons();   
    }
    
    
    public void ClickedPlay()
    {
        // With no higher saved login, play continues locally at once; otherwise a save-conflict
        // popup built from this object is shown.
        bool isHigherLogin = Preloader.CheckForHigherLogin();

        if (!isHigherLogin)
        {
            ContinueLocalGame();
            
        }
        else
        {
            TemplatePopupTemplate newPopup = _templatePopupManager.LoadPopupTemplate(TemplatePopupManager.PopupTemplateType.GameSaveConflict);
            TemplatePopup.TemplatePopupConfig config = TemplateConfigPresets.GameSaveConflict(this);
            config.ApplyToPopup(newPopup);
        }
    }
    
    
    public void ClickedFB()
    {
        ConnectToFB();
    }

    
    public void ConnectToFB()
    {
        JalsaVio.Log("GameMidLoad: Connecting to FB");
        DidConnectToFacebook = true;
        _preloader.ConnectToFacebook();
    }

    
    public void ContinueSavedGame()
    {
        // Only Facebook and Game Center saved logins act here; any other saved type leaves the
        // screen as it is.
        var highestLoginType = SaveManager.HighestLoginSaved;
        
        if (highestLoginType == SaveManager.SavedLoginType.Facebook)
        {
            ClickedFB();
        }
        else if (highestLoginType == SaveManager.SavedLoginType.GameCenter)
        {
            // The handler is subscribed before Initialize, so a result raised during Initialize is
            // still caught.
            GameCenterManager.OnFinishedAuthentication += GameCenterCallback;
            GameCenterManager.Initialize(false);
        }
    }
    

    private void GameCenterCallback(bool success)
    {
        // Unsubscribes first, so each Initialize call handles only one result. On success the Game
        // Center flag is saved and play continues locally; on failure an error popup is shown.
        GameCenterManager.OnFinishedAuthentication -= GameCenterCallback;
        if (success)
        {
            SaveManager.IsConnectedToGameCenter = true;
            ContinueLocalGame();
        }
        else
        {
            TemplatePopupTemplate newPopup = _templatePopupManager.LoadPopupTemplate(TemplatePopupManager.PopupTemplateType.GameCenterError);
            TemplatePopup.TemplatePopupConfig config = TemplateConfigPresets.GameCenterError(this);
            config.ApplyToPopup(newPopup);
        }
    }
    
    
    public void ContinueLocalGame()
    {
        // Both Facebook flags are cleared before the Preloader resumes loading.
        DidConnectToFacebook = false;
        SaveManager.IsConnectedToFacebook = false;
        _preloader.ContinueLoading();
    }
    
    
    public void StartNewGame()
    {
        //  First reset memory of saved user just in case it wasn't reset when deleting (can't hurt).
        SaveManager.HighestLoginSaved = SaveManager.SavedLoginType.None;
        SaveManager.HighestLoginRank = -1;
        
        ContinueLocalGame();
    }
    
    
    /// <summary>
    /// Records the best known login from a valid response, checked in order: Facebook, then Game
    /// Center, then None. The Facebook status and the name come from
    /// LoginResponseContainer.LoginResponse, but the rank comes from the response passed in. Null
    /// metadata or player state leaves the saved value unchanged.
    /// </summary>
    private void SaveLoginState(BaseServerResponse serverResponse)
    {
        if (serverResponse == null || !serverResponse.IsValid)
        {
            return;
        }

        if (LoginResponseContainer.LoginResponse.IsConnectedToFacebook)
        {
            SaveManager.HighestLoginSaved = SaveManager.SavedLoginType.Facebook;
        }
        else if (GameCenterManager.Authenticated)
        {
            SaveManager.HighestLoginSaved = SaveManager.SavedLoginType.GameCenter;
        }
        else
        {
            SaveManager.HighestLoginSaved = SaveManager.SavedLoginType.None;
        }
        
        if (LoginResponseContainer.LoginResponse.PlayerMetaData != null)
        {
            SaveManager.HighestLoginUserName = LoginResponseContainer.LoginResponse.PlayerMetaData.Name;
        }

        if (serverResponse.PlayerState != null)
        {
            SaveManager.HighestLoginRank = serverResponse.PlayerState.RankPoints;
        }
    }

    
    public void Show()
    {
        // The completed-island GUI is set up before the fade starts.
        JellySingletonHolder<CompletedIslandGUIManager, CompletedIslandGUIManager>.Instance.SetUp();
        FadeOutPrelogin();
    }

    
    private void FadeOutPrelogin()
    {
        // Input stays off for the whole fade and is restored in OnFadeOutTweenEnd.
        JellySingletonHolder<LegacyInputManager, LegacyInputManager>.Instance.SetInputMode(InputMode.None);

        // Each call adds a new ValueToTween, whose value runs from 0 to 1 over _fadeOutTime.
        ValueToTween valueTween = gameObject.AddComponent<ValueToTween>();

        valueTween.OnValueChanged += OnFadeOutTweenChange;
        valueTween.OnTweenComplete += OnFadeOutTweenEnd;

        valueTween.Play(0, 1, _fadeOutTime, Easing.EaseType.Out | Easing.EaseType.Bounce, 0.3f, false);
    }

    
    private void OnFadeOutTweenChange(float v)
    {
        // Inverts the tween value: v = 0.25 gives alpha 0.75, and v = 1 makes the preloader fully
        // transparent.
        _fadeOutCanvasGroup.alpha = 1f - v;
    }
    
    
    /// <summary>
    /// Raycasts are released only after the fade ends. Input mode All is set last, so it follows
    /// any mode set inside InitiateGame.
    /// </summary>
    private void OnFadeOutTweenEnd()
    {
        _fadeOutCanvasGroup.blocksRaycasts = false;
        InitiateGame();
        CleanUp();
        JellySingletonHolder<LegacyInputManager, LegacyInputManager>.Instance.SetInputMode(InputMode.All);
    }


    private void CleanUp()
    {
        StartCoroutine(CleanUpCoro());
    }
    
    
    /// <summary>
    /// Tears the preloader down in stages separated by 0.2 s waits: canvas, preloader reference,
    /// preloader camera, then this object, followed by an unused-asset unload and a garbage
    /// collection.
    /// </summary>
    private IEnumerator CleanUpCoro()
    {
        CleanUpCanvas();
        yield return new WaitForSeconds(0.2f);
        CleanUpPreloader();
        yield return new WaitForSeconds(0.2f);
        CleanUpLoadingCamera();
        yield return new WaitForSeconds(0.2f);
        CleanUpSelf();
        yield return new WaitForSeconds(5.0f);
        Resources.UnloadUnusedAssets();
        yield return new WaitForSeconds(0.2f);
        GC.Collect();
        yield return new WaitForSeconds(0.2f);
    }

    
    private void CleanUpPreloader()
    {
        _preloader = null;
    }
    
    
    private void CleanUpCanvas()
    {
        Destroy(_preloaderCanvas);
        _preloaderCanvas = null;
    }
    
    
    private void CleanUpLoadingCamera()
    {
        Destroy(_preloaderCamera);
        _preloaderCamera = null;
    }


    private void CleanUpSelf()
    {
        Destroy(gameObject);
    }

    
    private void InitiateGame()
    {
        JellySingletonHolder<IncentiveManager, IncentiveManager>.Instance.RegisterGameLoad();
        JellySingletonHolder<LegacyInputManager, LegacyInputManager>.Instance.ClearInputLock();
        JellySingletonHolder<LegacyInputManager, LegacyInputManager>.Instance.SetInputMode(InputMode.All);
        JellySingletonHolder<SideMenu, SideMenu>.Instance.AddLockedIslandsNotification();
        PirateKingsTraceLogHelper.Initialize();
        JellyServiceLocator.FastSpinController.SetupController(LoginResponseContainer.LoginResponse);
        JellyServiceLocator.AutoSpinController.SetupController(LoginResponseContainer.LoginResponse);
        
        TraceLogLoadingTime();
        
        // Saves login state now from the stored login response, then again on every later server
        // response until OnDestroy unsubscribes.
        SaveLoginState(LoginResponseContainer.LoginResponse);
        JellySingletonHolder<ICKMClient, CKMClient>.Instance.OnServerResponse += SaveLoginState;
        
        bool isSkippingIntialPopups = false;

        LoginResponse loginResponse = LoginResponseContainer.LoginResponse;
        
        // States from BuildMines to ArriveOnIslandAfterStealing, inclusive by enum order, go
        // straight to the island view and skip the startup popups.
        if (TutorialManager.Instance.CurrentState >= TutorialManager.TutorialState.BuildMines 
            && TutorialManager.Instance.CurrentState <= TutorialManager.TutorialState.ArriveOnIslandAfterStealing)
        {
            isSkippingIntialPopups = true;
            JellySingletonHolder<GameManager, GameManager>.Instance.StartCoroutineHelper(
                JellySingletonHolder<TransitionManager, TransitionManager>.Instance.TransitionTo(
                    TransitionManager.TransitionState.MyIslandView, TransitionManager.TransitionTrigger.None));
        }
        else if (JellySingletonHolder<CompletedIslandsTutorial, CompletedIslandsTutorial>.Instance.TryStartingIslandsTutorial())
        {
            isSkippingIntialPopups = true;
        }
        else if (loginResponse.StoredAttackOrSteal != null)
        {
            // The stored result's slot id selects a wheel economy entry, and its type picks the
            // attack or steal sequence. Popups are skipped even when the type is neither.
            SpinWheelResponse stolenOrAttackedResponse = loginResponse.StoredAttackOrSteal;
            int slotId = loginResponse.StoredAttackOrSteal.SlotId;
            WheelSegmentEconomy wheelSegmentEconomy 
                = JellySingletonHolder<ICKMClient, CKMClient>.Instance.LatestWheelEconomy.GetEconomyForSlot(slotId);

            isSkippingIntialPopups = true;
            
            if (wheelSegmentEconomy.EconomyType == WheelEconomyType.Attack)
            {
                JellySingletonHolder<AttackManager, AttackManager>.Instance.BeginAttackSequence(stolenOrAttackedResponse, true);
            }
            else if (wheelSegmentEconomy.EconomyType == WheelEconomyType.Steal)
            {
                // The steal path locks input, runs steal-island setup and particles as GameManager
                // coroutines, and then begins the steal sequence.
                JellySingletonHolder<LegacyInputManager, LegacyInputManager>.Instance.SetInputMode(InputMode.None, true);
                JellySingletonHolder<GameManager, GameManager>.Instance.StartCoroutineHelper(
                    JellySingletonHolder<IslandManager, IslandManager>.Instance.SetStealIslands(stolenOrAttackedResponse.StealIslands));
                JellySingletonHolder<GameManager, GameManager>.Instance.StartCoroutineHelper(JellySingletonHolder<CashKingBar, CashKingBar>.Instance.ShowParticles(0.0f));
                JellySingletonHolder<GameManager, GameManager>.Instance.BeginStealSequence(true);
            }
        }
        
        
        // These queue flags are set even when popups are skipped. The Facebook bonus needs the
        // bonus received and at least one spin, and the daily bonus needs a free slot spin outside
        // the tutorial. Promotions are always queued, and news needs at least one unread item.
        LoginResponseContainer.IsFacebookConnectedQueued =
            loginResponse.DidReceiveFBBonus && loginResponse.PlayerState.TotalSpins > 0;
        LoginResponseContainer.IsDailyBonusQueued = loginResponse.HasFreeSlotSpin 
            && !TutorialManager.Instance.InTutorial;
        LoginResponseContainer.IsPromotionalQueued = true;
        LoginResponseContainer.AreNewsQueued = JellySingletonHolder<NewsManager, NewsManager>.Instance.UnreadNewsCount > 0;

        // The promotional icon, queued popups and spin bottle are shown only when no tutorial or
        // replay took over above.
        if (!isSkippingIntialPopups)
        {
            JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowPromotionalIcon(loginResponse);
            JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowQueuedPopups();
            JellySingletonHolder<FloatingSpinBottle, FloatingSpinBottle>.Instance.UpdateVisibility();
        }
        
        StartCoroutine(DestroyLoadingCamera());

    }
    
    
    private IEnumerator DestroyLoadingCamera()
    {
        yield return new WaitForSeconds(0.2f);
        // After a 0.2 s wait, the loading camera is destroyed with asset destruction allowed,
        // followed by a collection and an unused-asset unload.
        DestroyImmediate(_loadingCamera, true);
        GC.Collect();
        Resources.UnloadUnusedAssets();
    }
    
    
    public void UpdateClientClicked()
    {
        ExternalLinkManager.OpenAppInStore();
    }


    protected void OnDestroy()
    {
        // Removes both event handlers, so neither the server client nor GameCenterManager calls
        // back into a destroyed object.
        JellySingletonHolder<ICKMClient, CKMClient>.Instance.OnServerResponse -= SaveLoginState;
        GameCenterManager.OnFinishedAuthentication -= GameCenterCallback;
    }
    
}
