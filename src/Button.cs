/*
 * Drives the wheel's spin button. Presses come from touches, from Press and, on web builds, from
 * the space key; releases come from mouse-up, space-up or OnRelease. OnAnimationButtonPress sends
 * the spin request and starts the wheel locally when spins remain, SpinWheelCallback hands the
 * result to Wheel, and OnFinishSpin chains another spin while the button is still held. Holding
 * the button while auto spin is active but not running builds up time that first starts the button
 * effect, then starts auto spin or schedules a tutorial popup. While auto spin runs, OnRelease is
 * ignored, so the button stays held until the dark background, running out of spins or a pause
 * stops it.
 */
using MideRel;
using PirateKings.Game.AutoSpin;
using PirateKings.Game.FastSpin;
using PirateKings.GUI.Darkbackground;
using PirateKings.Input;
using PirateKings.Managers.Helpers;
using System;
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Animation))]
[RequireComponent(typeof(BoxCollider))]
public class Button : MonoBehaviour, ITouchable
{
    private const string BUTTON_CLICK_FAIL_ANIMATION_NAME = "ButtonClickFail";
    private const string BUTTON_RELEASE_ANIMATION_NAME = "ButtonRelease";
    private const string BUTTON_RELEASE_FAIL_ANIMATION_NAME = "ButtonReleaseFail";
    private const string BUTTON_CLICK_ANIMATION_NAME = "ButtonClick";

    public ParticleSystem FirstPressFxPrefab;

    /// <summary>
    /// Set from each valid spin response in SpinWheelCallback; it stays null until the first one
    /// arrives.
    /// </summary>
    public SpinWheelResponse LastSpinResponse { get; private set; }
    public bool IsSpinning { get; private set; }
    /// <summary>
    /// Clearing the flag also resets the hold timer, so every new hold starts auto-spin ignition
    /// from zero.
    /// </summary>
    public bool IsPressed
    {
        get { return _isPressed; }
        private set
        {
            _isPressed = value;
            if (!(_isPressed))
            {
                _continuesPressedTime = 0f;
            }
        }
    }

    public Action<WheelSegmentEconomy> OnReceivedSpinResult;
    public Wheel Wheel;

    [SerializeField]
    private PirateKings.Game.Wheel.AutoSpin.PirateButtonAutoSpinEffect _buttonAutoSpinEffect;

    /// <summary>
    /// True after a spin lands on an Attack or Steal segment; cleared when the transition back to
    /// the wheel completes.
    /// </summary>
    private bool _isInSpecialMode;
    /// <summary>
    /// Set when the click animation ends. OnRelease plays a release animation only after this, and
    /// the click callback calls OnRelease again if the button was let go mid-animation.
    /// </summary>
    private bool _isPressAnimFinish;
    /// <summary>
    /// True when the last press was refused or the server reported no spins. It selects the fail
    /// release animation and stops hold timing in Update.
    /// </summary>
    private bool _pressFailed;
    private bool _alreadyShownWheel;
    private bool _isPressed;
    /// <summary>
    /// Set when a hold reaches full ignition before the tutorial popup has been shown. The popup
    /// opens once the current spin finishes or the wheel transition completes, and until then
    /// OnRelease is ignored.
    /// </summary>
    private bool _shouldOpenAutoSpinTutorialPopup;
    private bool _isButtonEffectStarted;
    /// <summary>
    /// Time.time of the last accepted space-key press, used for the one-second repeat limit.
    /// </summary>
    private float _lastSpaceClickTime;
    private float _continuesPressedTime;
    private BoxCollider _collider;
    private Animation _btnAnimation;
    private bool _enabled = true;

    protected void Awake()
    {
        _btnAnimation = GetComponent<Animation>();
        _collider = GetComponent<BoxCollider>();

        Wheel.OnFinishSpin += OnFinishSpin;
        Wheel.OnResultFxStarted += OnWheelResultFxStarted;
    }

    private void OnWheelResultFxStarted()
    {
        // HACK when receiving special package (attack, steal), we do not expose the hide button semantic to the outer
        // world but instead determine to do so here. This means that we need to handle the complications of overlapping
        // transitions here. Since this wasn't designed from bottom-up, this is not a good fix.
        if (_isInSpecialMode)
        {
            // After an Attack or Steal result the button is released here. If auto spin is running
            // or a tutorial popup is pending, only the dark background is hidden and the held
            // state is kept.
            if (JellyServiceLocator.AutoSpinController.IsAutoSpinRunning || _shouldOpenAutoSpinTutorialPopup)
            {
                HideDarkBackground();
            }
            else
            {
                IsPressed = false;
                StopButtonEffect();
                _btnAnimation.Play(BUTTON_RELEASE_ANIMATION_NAME);
            }
        }
    }

    public void OnTouch()
    {
        // Touches are ignored while TotalSpins is zero and Press has not yet run with that count.
        // The space-key path calls Press directly and is not gated by this.
        if (JellySingletonHolder<ICKMClient, CKMClient>.Instance.LatestPlayerImage.TotalSpins == 0 && !_alreadyShownWheel)
        {
            return;
        }

        Press();
    }

    public void Press()
    {
        if (!_enabled || !gameObject.activeSelf || !Wheel.gameObject.activeSelf)
        {
            return;
        }

        // IsPressed is set even when the press is refused below, so a later mouse-up or space-up
        // still reaches OnRelease.
        IsPressed = true;

        // A press is refused while the wheel animation plays, a spin is pending, a transition
        // runs, or the current state is not the wheel.
        if (JellySingletonHolder<IWheelAnimationManager, WheelAnimationManager>.Instance.IsPlaying() ||
            IsSpinning ||
            JellySingletonHolder<TransitionManager, TransitionManager>.Instance.IsTransitioning ||
            JellySingletonHolder<TransitionManager, TransitionManager>.Instance.CurrentState != TransitionManager.TransitionState.Wheel)
        {
            _pressFailed = true;

            if (gameObject.activeSelf)
            {
                JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.WheelButtonPressFail);
                _btnAnimation.Play(BUTTON_CLICK_FAIL_ANIMATION_NAME);
            }

            return;
        }

        JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.WheelButtonPress);

        // On the very first spin (TotalSpins 0), a one-off particle effect plays and touches are
        // allowed from then on.
        if (JellySingletonHolder<ICKMClient, CKMClient>.Instance.LatestPlayerImage.TotalSpins < 1)
        {
            StartCoroutine(PlayFirstTimeFx());
            _alreadyShownWheel = true;
        }

        _isPressAnimFinish = false;
        _pressFailed = false;

        // When the click animation finishes, a release that happened during it is applied now,
        // because OnRelease returned early while _isPressAnimFinish was false.
        StartCoroutine(AnimationUtil.Play(_btnAnimation, BUTTON_CLICK_ANIMATION_NAME, false, 1, delegate
        {
            _isPressAnimFinish = true;

            if (!IsPressed)
                OnRelease();
        }));
    }

    /// <summary>
    /// The instance is parented to the button and destroyed one second after the prefab's duration;
    /// a 1.5-second effect is removed after 2.5 seconds.
    /// </summary>
    private IEnumerator PlayFirstTimeFx()
    {
        ParticleSystem fx = (ParticleSystem)Instantiate(FirstPressFxPrefab);
        fx.transform.parent = transform;
        fx.Play();

        yield return new WaitForSeconds(FirstPressFxPrefab.duration + 1);

        Destroy(fx.gameObject);
    }

    protected void Update()
    {
        HandleSpaceKeyIfWeb();

        // Hold timing, the button effect and auto-spin ignition only advance for an accepted
        // press.
        if (IsPressed && !_pressFailed)
        {
            CountPressingTimeUpdate();
            ChangeButtonColorUpdate();
            CheckAndActivateAutoSpin();
        }

        // Any left mouse button release ends the hold, wherever the pointer is.
        if (IsPressed && Input.GetMouseButtonUp(0))
        {
            OnRelease();
        }
    }

    private void HandleSpaceKeyIfWeb()
    {
        if (RuntimePlatformHelper.IsWeb)
        {
            if (IsSpaceKeyDown())
            {
                _lastSpaceClickTime = Time.time;
                Press();
            }
            else if (IsSpaceKeyUp())
            {
                OnRelease();
            }
        }
    }

    /// <summary>
    /// Time builds up unscaled, and only while auto spin is available but not already running, so a
    /// time-scale change does not stretch the hold; at 60 fps each frame adds about 0.0167 seconds.
    /// </summary>
    private void CountPressingTimeUpdate()
    {
        var isCounting = JellyServiceLocator.AutoSpinController.IsAutoSpinActive
            && !JellyServiceLocator.AutoSpinController.IsAutoSpinRunning;

        if (isCounting)
        {
            _continuesPressedTime += Time.unscaledDeltaTime;
        }
    }

    private void ChangeButtonColorUpdate()
    {
        var autoSpinController = JellyServiceLocator.AutoSpinController;
        if (autoSpinController.IsAutoSpinActive)
        {
            var preIgnitionTimeSecs = autoSpinController.PreIgnitionTimeSecs;
            // _isButtonEffectStarted stops the effect from restarting every frame once the
            // pre-ignition threshold is passed; StopButtonEffect clears it on release.
            var shouldStartCoroutine = _continuesPressedTime >= preIgnitionTimeSecs
                && _buttonAutoSpinEffect.IsEffectInProgress == false
                && _isButtonEffectStarted == false;

            if (shouldStartCoroutine)
            {
                StartButtonEffect(autoSpinController.IgnitionTimeSecs);
            }
        }
    }

    private void StartButtonEffect(float ignitionTimeSecs)
    {
        _isButtonEffectStarted = true;
        _buttonAutoSpinEffect.StartEffect(ignitionTimeSecs);
    }

    private void CheckAndActivateAutoSpin()
    {
        var autoSpinController = JellyServiceLocator.AutoSpinController;
        // This is skipped once a tutorial popup is scheduled, so reaching the threshold schedules
        // the popup only once per hold.
        var shouldCheck = autoSpinController.IsAutoSpinActive
                            && !autoSpinController.IsAutoSpinRunning
                            && !_shouldOpenAutoSpinTutorialPopup;

        if (shouldCheck)
        {
            var fullIgnitionTimeSecs = autoSpinController.FullIgnitionTimeSecs;

            if (_continuesPressedTime >= fullIgnitionTimeSecs)
            {
                // Auto spin starts directly when the popup was already shown or its flag is off;
                // otherwise the popup is scheduled and auto spin starts from its callback.
                if (autoSpinController.HasShownTutorialPopup)
                {
                    ActivateAutoSpin();
                }
                else if (autoSpinController.IsShowTutorialPopupFlag)
                {
                    ScheduleTutorialPopupShow();
                }
                else
                {
                    ActivateAutoSpin();
                }
            }
        }
    }

    private void ActivateAutoSpin()
    {
        // Below the required island level nothing happens, and the call is retried on every frame
        // of the hold.
        if (!JellyServiceLocator.AutoSpinController.IsMinIslandLevelAchieved)
            return;

        JellyServiceLocator.AutoSpinController.StartAutoSpin();
        ShowDarkBackground();
    }

    private void ScheduleTutorialPopupShow()
    {
        _shouldOpenAutoSpinTutorialPopup = true;
    }

    private void ShowAutoSpinTutorialPopupAndActivate()
    {
        // Once the popup closes, the schedule flag is cleared, the popup is marked as shown, auto
        // spin starts if the level allows, and a spin is requested right away.
        JellyServiceLocator.AutoSpinController.ShowAutoSpinTutorialPopup(false, () =>
        {
            _shouldOpenAutoSpinTutorialPopup = false;
            JellyServiceLocator.AutoSpinController.HasShownTutorialPopup = true;
            ActivateAutoSpin();
            OnAnimationButtonPress();
        });
    }

    private void OnDarkBackgroundTouched()
    {
        DeactivateAutoSpin(true);
    }

    /// <summary>
    /// Does nothing unless auto spin is running. Otherwise it stops auto spin, removes the dark
    /// background and its click handler, then runs the normal release.
    /// </summary>
    private void DeactivateAutoSpin(bool isStoppedByUser)
    {
        if(!JellyServiceLocator.AutoSpinController.IsAutoSpinRunning)
            return;

        JellyServiceLocator.AutoSpinController.StopAutoSpin(isStoppedByUser);
        HideDarkBackground();

        OnRelease();
    }

    private bool IsSpaceKeyDown()
    {
        // Space presses within one second of the last accepted one are ignored: a press at 10.0
        // blocks one at 10.6 but not one at 11.2. Input must also be open to the game world, with
        // no dark background visible.
        return Input.GetKeyDown(KeyCode.Space)
        && (Time.time - _lastSpaceClickTime) > 1
        && IsInputStateValid();
    }

    private bool IsInputStateValid()
    {
        return (JellySingletonHolder<LegacyInputManager, LegacyInputManager>.Instance.CurrentInputMode == InputMode.All
            || JellySingletonHolder<LegacyInputManager, LegacyInputManager>.Instance.CurrentInputMode == InputMode.GameWorldOnly)
            && !JellySingletonHolder<DarkBackgrounds, DarkBackgrounds>.Instance.IsVisible;
    }

    private bool IsSpaceKeyUp()
    {
        return Input.GetKeyUp(KeyCode.Space) && IsInputStateValid();
    }

    public void OnRelease()
    {
        // While auto spin runs or a tutorial popup is pending, releases are dropped, so the button
        // stays held and OnFinishSpin keeps chaining spins.
        if (JellyServiceLocator.AutoSpinController.IsAutoSpinRunning
            || _shouldOpenAutoSpinTutorialPopup)
        {
            return;
        }

        IsPressed = false;
        StopButtonEffect();

        // Before the click animation ends, only the state is cleared; the animation's callback
        // calls OnRelease again to play the release.
        if (!_isPressAnimFinish)
            return;

        if (_pressFailed)
            _btnAnimation.Play(BUTTON_RELEASE_FAIL_ANIMATION_NAME);
        else
        {
            _btnAnimation.Play(BUTTON_RELEASE_ANIMATION_NAME);

            if (_enabled)
                JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.WheelButtonRelease);
        }
    }

    private void StopButtonEffect()
    {
        _isButtonEffectStarted = false;
        _buttonAutoSpinEffect.StopEffect();
    }

    private void OnFinishSpin(WheelSegmentEconomy resultEconomy)
    {
        IsSpinning = false;

        // A pending tutorial popup takes precedence over everything else, except in special mode.
        if (_shouldOpenAutoSpinTutorialPopup && !_isInSpecialMode)
        {
            ShowAutoSpinTutorialPopupAndActivate();
            return;
        }

        // With the button still held, a special result releases it, running auto spin or a plain
        // held press requests the next spin, and a refused press is retried through OnTouch.
        if (IsPressed && _enabled)
        {
            if (_isInSpecialMode)
            {
                OnRelease();
            }
            else if (JellyServiceLocator.AutoSpinController.IsAutoSpinRunning)
            {
                OnAnimationButtonPress();
            }
            else if (_pressFailed)
            {
                OnTouch();
            }
            else
            {
                OnAnimationButtonPress();
                AnalyticsManager.IsAutoSpinContinuousPress = true;
            }
        }
    }

    private void ShowDarkBackground()
    {
        JellySingletonHolder<UguiDarkBackgrounds, UguiDarkBackgrounds>.Instance.Show(UguiDarkBackgrounds.BackgroundType.AutoSpinBackground);
        // Removing before adding keeps exactly one subscription when the background is shown
        // repeatedly.
        JellySingletonHolder<UguiDarkBackgrounds, UguiDarkBackgrounds>.Instance.OnBackgroundClickedEvent -= OnDarkBackgroundTouched;
        JellySingletonHolder<UguiDarkBackgrounds, UguiDarkBackgrounds>.Instance.OnBackgroundClickedEvent += OnDarkBackgroundTouched;
    }

    private void HideDarkBackground()
    {
        JellySingletonHolder<UguiDarkBackgrounds, UguiDarkBackgrounds>.Instance.Hide(UguiDarkBackgrounds.BackgroundType.AutoSpinBackground);
        JellySingletonHolder<UguiDarkBackgrounds, UguiDarkBackgrounds>.Instance.OnBackgroundClickedEvent -= OnDarkBackgroundTouched;
    }

    private void OnAnimationButtonPress()
    {
        // The wheel starts locally only when GameManager still counts spins. The server request
        // below is sent either way, and SpinWheelCallback starts the wheel if it was not started
        // here.
        if (JellySingletonHolder<GameManager, GameManager>.Instance.Spins > 0)
        {
            SpinWheel();
            JellySingletonHolder<LegacyInputManager, LegacyInputManager>.Instance.SetModal(new GameObject[] { gameObject });
            TutorialManager.Instance.OnRedButtonPress();
        }

        // Wheel.Cheat is sent only when cheats are allowed; otherwise -1 is sent.
        JellySingletonHolder<ICKMClient, CKMClient>.Instance.SpinWheel(JellySingletonHolder<GameManager, GameManager>.Instance.CanUseCheat ? Wheel.Cheat : -1, SpinWheelCallback);
        JellyServiceLocator.TraceLogManager.WriteEntry("* SPIN!   cash: " + JellySingletonHolder<ICKMClient, CKMClient>.Instance.LatestPlayerImage.Cash, "Main");
    }

    private void SpinWheel()
    {
        IsSpinning = true;

        // Auto spins may use the fast spin and are counted; manual spins always use the normal
        // spin.
        if (JellyServiceLocator.AutoSpinController.IsAutoSpinRunning)
        {
            TrySpinWheelFast();
            JellyServiceLocator.AutoSpinController.TotalAutoSpinUsed++;
        }
        else
        {
            Wheel.StartNormalSpin();
        }
    }

    private bool TrySpinWheelFast()
    {
        var fastSpinController = JellyServiceLocator.FastSpinController;
        var shouldSpinFast = fastSpinController.ShouldSpinFast(JellySingletonHolder<GameManager, GameManager>.Instance.Spins);
        // A fast spin needs both the feature flag and the controller's decision for the current
        // spin count; otherwise a normal spin starts.
        bool spinningFast = fastSpinController.IsFeatureFlagEnabled && shouldSpinFast;

        if (spinningFast)
        {
            Wheel.StartFastSpin(fastSpinController.MinSpinTimeSecs);
        }
        else
        {
            Wheel.StartNormalSpin();
        }

        return spinningFast;
    }

    private void SpinWheelCallback(SpinWheelResponse spinWheelResponse)
    {
        // On a connection failure, a started spin is cancelled by passing null to Wheel, and the
        // spins bar is redrawn one above GameManager's count. If no spin had started, nothing
        // changes.
        if (spinWheelResponse.IsConnectionFailure)
        {
            if (IsSpinning)
            {
                Wheel.ReceiveResult(null);
                IsSpinning = false;
                JellySingletonHolder<SpinBar, SpinBar>.Instance.UpdateSpinsBarVisual(JellySingletonHolder<GameManager, GameManager>.Instance.Spins + 1);
            }

            return;
        }

        // An invalid response also cancels the spin. The input modal is cleared unless a message
        // popup is open, and OutOfSpins zeroes the bar and runs the out-of-spins handling.
        if (!spinWheelResponse.IsValid)
        {
            Wheel.ReceiveResult(null);
            IsSpinning = false;

            if (!JellySingletonHolder<GUIManager, GUIManager>.Instance.MessagePopup.IsOpen)
            {
                JellySingletonHolder<LegacyInputManager, LegacyInputManager>.Instance.ClearModal();
            }

            if (spinWheelResponse.ErrorCode == ErrorCodeType.OutOfSpins)
            {
                JellySingletonHolder<SpinBar, SpinBar>.Instance.UpdateSpinsBarVisual(0);
                OnNoSpinsLeft();
            }

            return;
        }

        LastSpinResponse = spinWheelResponse;

        // Covers the case where OnAnimationButtonPress skipped the local spin because GameManager
        // counted no spins: the wheel starts now and the bar shows the server's count.
        if (!IsSpinning)
        {
            SpinWheel();
            JellySingletonHolder<SpinBar, SpinBar>.Instance.UpdateSpinsBarVisual(spinWheelResponse.PlayerState.Spins);
        }

        int slotId = spinWheelResponse.SlotId;
        WheelSegmentEconomy resultEconomy = JellySingletonHolder<ICKMClient, CKMClient>.Instance.LatestWheelEconomy.GetEconomyForSlot(slotId);

        // Attack and Steal results enter special mode, which changes how the result effect and the
        // spin finish release the button.
        _isInSpecialMode = resultEconomy.EconomyType == WheelEconomyType.Attack || resultEconomy.EconomyType == WheelEconomyType.Steal;

        if (spinWheelResponse.DidReceiveFBBonus)
        {
            JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowFacebookConnectedPopup();
            JellySingletonHolder<UserTrackingManager, UserTrackingManager>.Instance.ReportFBConnect();
        }

        if (OnReceivedSpinResult != null)
            OnReceivedSpinResult(resultEconomy);

        Wheel.ReceiveResult(spinWheelResponse);
        AnalyticsManager.LogSpin(spinWheelResponse.PlayerState.TotalSpins, resultEconomy);
    }

    private void OnNoSpinsLeft()
    {
        var autoSpin = JellyServiceLocator.AutoSpinController;

        // The out-of-spins message shows when auto spin is off, or when it runs with
        // IsZeroSpinContinue; a running auto spin without that flag stops silently.
        // DeactivateAutoSpin then stops any running auto spin.
        bool autoSpinContinue = autoSpin.IsAutoSpinRunning && autoSpin.IsZeroSpinContinue;

        if (autoSpinContinue)
        {
            ShowNoSpinsLeft();
        }
        else if (!autoSpin.IsAutoSpinRunning)
        {
            ShowNoSpinsLeft();
        }

        DeactivateAutoSpin(false);
    }

    private void ShowNoSpinsLeft()
    {
        // Marks the press as failed, so the release plays the fail animation and hold timing
        // stops.
        _pressFailed = true;
        JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowOutOfSpins();
        StartCoroutine(JellySingletonHolder<SpinBar, SpinBar>.Instance.PlayNoMoreSpinsEffect());
    }

    /// <summary>
    /// Both the press logic and the collider follow the flag, so a disabled button takes no touches
    /// and releases without sound.
    /// </summary>
    public void Enable(bool isVisible)
    {
        _enabled = isVisible;
        _collider.enabled = isVisible;
    }

    /// <summary>
    /// Returning to the wheel ends special mode. It then shows a pending tutorial popup or, if auto
    /// spin is still running, restores the dark background and requests the next spin.
    /// </summary>
    public void OnTransitionToWheelComplete()
    {
        _isInSpecialMode = false;

        if (_shouldOpenAutoSpinTutorialPopup)
        {
            ShowAutoSpinTutorialPopupAndActivate();
        }
        else if (JellyServiceLocator.AutoSpinController.IsAutoSpinRunning)
        {
            ShowDarkBackground();
            OnAnimationButtonPress();
        }
    }

    /// <summary>
    /// Runs for both pausing and resuming; auto spin is stopped as if by the user unless bragging
    /// has started.
    /// </summary>
    protected void OnApplicationPause(bool didPause)
    {
        if (BragManager.IsBraggingInitiated == false)
        {
            DeactivateAutoSpin(true);
        }
    }
}
