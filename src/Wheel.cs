using System;
using System.Collections;
using Smackware.Promises;
using UnityEngine;

/// <summary>
/// The wheel of the main view. The spin button starts a spin here and asks the server; the server's
/// answer (ReceiveResult) names the slot the wheel lands on. When the wheel stops, the slot's
/// segment is applied: cash, spins and shields from the response's player state, an attack through
/// AttackManager, a steal through IslandManager and GameManager. OnFinishSpin reports the segment.
/// A new island's economy, when it comes during play, is queued and swapped in by
/// PlayQueuedWheelSwitchAnimation.
/// </summary>
public class Wheel : JellySingleton<IWheel, Wheel>, IWheel
{
    #region Fields

    /// <summary>
    /// Degrees between two slots of the wheel when the economy gives no slot count; slot n rests at
    /// n times this angle.
    /// </summary>
    public float SegmentAngle = 30f;

    /// <summary>
    /// Turning speed while the server has not answered, in degrees per second.
    /// </summary>
    public float SpinSpeed = 720f;

    /// <summary>
    /// Full turns the wheel makes while slowing down onto the result slot.
    /// </summary>
    public int StopTurns = 2;

    /// <summary>
    /// Time from the server's answer to the wheel's stop, when the login variables give none.
    /// </summary>
    public float DefaultStopTime = 2f;

    /// <summary>
    /// Wait after the wheel stops on an attack slot before the attack sequence starts.
    /// </summary>
    public float AttackResultDelay = 0.5f;

    /// <summary>
    /// Length of the wheel switch shown when a new island's wheel comes in.
    /// </summary>
    public float SwitchAnimationTime = 1f;

    [SerializeField]
    private Button _wheelButton;
    [SerializeField]
    private SpinBar _spinBar;
    [SerializeField]
    private Transform _animationContainer;
    [SerializeField]
    private Transform _wheelMesh;

    /// <summary>
    /// Raised when the wheel stopped and the result was applied, with the result's segment.
    /// </summary>
    public event Action<WheelSegmentEconomy> OnFinishSpin;

    /// <summary>
    /// Raised when the result's effect starts, right after the wheel stops.
    /// </summary>
    public Action OnResultFxStarted;

    private int _cheat = -1;
    private float _currentAngle;
    private bool _isFastSpin;
    private float _minSpinEndTime;
    private SpinWheelResponse _pendingResult;
    private bool _hasPendingResult;
    private WheelEconomy _economy;
    private WheelEconomy _queuedEconomy;

    #endregion

    #region Properties

    public bool AddedShield { get; private set; }

    /// <summary>
    /// The wheel result forced by cheats (-1 for none); sent with the spin when cheats are allowed.
    /// </summary>
    public int Cheat
    {
        get { return _cheat; }
        set { _cheat = value; }
    }

    public Button WheelButton
    {
        get { return _wheelButton; }
    }

    public bool IsSpinning { get; private set; }

    public Transform AnimationContainer
    {
        get { return _animationContainer; }
    }

    public Transform WheelMesh
    {
        get { return _wheelMesh != null ? _wheelMesh : transform; }
    }

    public SpinBar SpinBar
    {
        get { return _spinBar != null ? _spinBar : SpinBar.Instance; }
    }

    public bool HasQueuedWheelSwitch
    {
        get { return _queuedEconomy != null; }
    }

    public bool IsPlayingSwitchAnimation { get; private set; }

    #endregion

    #region Unity Methods

    private void Start()
    {
        CKMClient client = FindObjectOfType<CKMClient>();
        if (client != null)
        {
            client.OnPlayerIslandLevelChanged += OnPlayerIslandLevelChanged;
        }
    }

    protected override void OnDestroy()
    {
        CKMClient client = FindObjectOfType<CKMClient>();
        if (client != null)
        {
            client.OnPlayerIslandLevelChanged -= OnPlayerIslandLevelChanged;
        }
        base.OnDestroy();
    }

    #endregion

    #region Public Methods

    public override void Init()
    {
        if (_wheelButton != null)
        {
            _wheelButton.Wheel = this;
        }
    }

    /// <summary>
    /// The tap that closes the first-time message shows the wheel and presses the button: the new
    /// player's first spin, with the button's first-press effect.
    /// </summary>
    public void FirstTimeMessage()
    {
        SetWheelAndButtonVisibility(true);
        if (_wheelButton != null)
        {
            _wheelButton.Press();
        }
    }

    /// <summary>
    /// Takes the island's wheel economy. Immediate swaps it now (at login); otherwise it waits for
    /// PlayQueuedWheelSwitchAnimation, which the new island's treasure sequence plays.
    /// </summary>
    public void AdjustToIsland(PlayerIsland newIsland, WheelEconomy economy, bool immediate)
    {
        if (immediate || _economy == null)
        {
            _economy = economy;
            _queuedEconomy = null;
            return;
        }

        _queuedEconomy = economy;
    }

    /// <summary>
    /// Plays the switch to the queued wheel and resolves the promise when it is done.
    /// </summary>
    public Promise PlayQueuedWheelSwitchAnimation()
    {
        var promise = new Promise();
        StartCoroutine(PlayWheelSwitch(promise));
        return promise;
    }

    public void StartNormalSpin()
    {
        BeginSpin(false, 0);
    }

    public void StartFastSpin(float minSpinTimeSecs)
    {
        BeginSpin(true, minSpinTimeSecs);
    }

    /// <summary>
    /// Puts the current angle on the wheel mesh.
    /// </summary>
    public void WheelValueTweenHandler()
    {
        WheelMesh.localEulerAngles = new Vector3(0, 0, _currentAngle);
    }

    /// <summary>
    /// Lands the wheel on the response's slot and applies it. A null result (no answer, or an
    /// error) stops the wheel where it is without a result.
    /// </summary>
    public void ReceiveResult(SpinWheelResponse result)
    {
        if (result == null)
        {
            IsSpinning = false;
            _hasPendingResult = false;
            _pendingResult = null;
            StopAllCoroutines();
            JellySingletonHolder<AudioManager, AudioManager>.Instance.StopFXLoop();
            return;
        }

        _pendingResult = result;
        _hasPendingResult = true;

        // An answer to a spin the wheel did not start (the button starts it first) still lands.
        if (!IsSpinning)
        {
            BeginSpin(false, 0);
        }
    }

    public void ShowWheel()
    {
        SetWheelVisibility(true);
    }

    public void HideWheel()
    {
        SetWheelVisibility(false);
    }

    public void ShowButton()
    {
        SetButtonVisibility(true);
    }

    public void HideButton()
    {
        SetButtonVisibility(false);
    }

    public void SetWheelVisibility(bool isVisible, Action callback = null)
    {
        if (WheelMesh != transform)
        {
            WheelMesh.gameObject.SetActive(isVisible);
        }
        if (callback != null)
        {
            callback();
        }
    }

    public void SetButtonVisibility(bool isVisible, Action callback = null)
    {
        if (_wheelButton != null)
        {
            _wheelButton.gameObject.SetActive(isVisible);
        }
        if (callback != null)
        {
            callback();
        }
    }

    public void SetWheelAndButtonVisibility(bool isVisible)
    {
        SetWheelVisibility(isVisible);
        SetButtonVisibility(isVisible);
    }

    public void HideWheelForTutorial(Action callback = null)
    {
        SetWheelAndButtonVisibility(false);
        if (callback != null)
        {
            callback();
        }
    }

    #endregion

    #region Private Methods

    private void OnPlayerIslandLevelChanged(PlayerIsland island, WheelEconomy economy)
    {
        if (!this || economy == null)
        {
            return;
        }
        AdjustToIsland(island, economy, false);
    }

    private void BeginSpin(bool isFast, float minSpinTimeSecs)
    {
        if (IsSpinning)
        {
            return;
        }

        IsSpinning = true;
        AddedShield = false;
        _isFastSpin = isFast;
        _minSpinEndTime = Time.time + minSpinTimeSecs;

        if (SpinBar != null)
        {
            SpinBar.SpinStarted();
        }

        JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.WheelSpinLoop, true);
        StartCoroutine(Spin());
    }

    /// <summary>
    /// Turns until the server answered (and, for a fast spin, the minimum time passed), then slows
    /// down onto the result slot and applies it.
    /// </summary>
    private IEnumerator Spin()
    {
        while (!_hasPendingResult || (_isFastSpin && Time.time < _minSpinEndTime))
        {
            _currentAngle = Mathf.Repeat(_currentAngle + SpinSpeed * Time.deltaTime, 360f);
            WheelValueTweenHandler();
            yield return null;
        }

        SpinWheelResponse result = _pendingResult;
        _pendingResult = null;
        _hasPendingResult = false;

        float stopTime = _isFastSpin ? 0f : GetStopTime();
        float startAngle = _currentAngle;
        float targetAngle = result.SlotId * GetSegmentAngle() + 360f * (_isFastSpin ? 0 : StopTurns);
        if (targetAngle < startAngle)
        {
            targetAngle += 360f;
        }

        float elapsed = 0;
        while (elapsed < stopTime)
        {
            elapsed += Time.deltaTime;
            float t = Mathf.Clamp01(elapsed / stopTime);
            // Eases out: fast at first, slow onto the slot.
            _currentAngle = Mathf.Lerp(startAngle, targetAngle, 1 - (1 - t) * (1 - t));
            WheelValueTweenHandler();
            yield return null;
        }

        _currentAngle = Mathf.Repeat(targetAngle, 360f);
        WheelValueTweenHandler();

        AudioManager audio = JellySingletonHolder<AudioManager, AudioManager>.Instance;
        audio.StopFXLoop();
        audio.PlayFX(AudioManager.SoundFXType.WheelSpinEnd);

        yield return StartCoroutine(ApplyResult(result));
    }

    /// <summary>
    /// Degrees per slot: the circle shared by the economy's slots, else SegmentAngle.
    /// </summary>
    private float GetSegmentAngle()
    {
        return _economy != null && _economy.SlotCount > 0 ? 360f / _economy.SlotCount : SegmentAngle;
    }

    private float GetStopTime()
    {
        LoginResponse login = LoginResponseContainer.LoginResponse;
        if (login != null && login.Variables != null && login.Variables.spin_animation_duration_seconds > 0)
        {
            return login.Variables.spin_animation_duration_seconds;
        }
        return DefaultStopTime;
    }

    /// <summary>
    /// Applies the landed segment. The player state of the response is the truth for cash, spins
    /// and shields.
    /// </summary>
    private IEnumerator ApplyResult(SpinWheelResponse result)
    {
        WheelEconomy economy = JellySingletonHolder<ICKMClient, CKMClient>.Instance.LatestWheelEconomy ?? _economy;
        WheelSegmentEconomy segment = economy == null ? null : economy.GetEconomyForSlot(result.SlotId);
        if (segment == null)
        {
            Debugger.Log("No wheel segment for slot " + result.SlotId, Debugger.LogLevelType.Error);
            IsSpinning = false;
            yield break;
        }

        GameManager gameManager = GameManager.Instance;
        GUIManager guiManager = GUIManager.Instance;
        AudioManager audio = AudioManager.Instance;
        IWheelAnimationManager animations = WheelAnimationManager.Instance;
        Player player = result.PlayerState;

        if (OnResultFxStarted != null)
        {
            OnResultFxStarted();
        }

        switch (segment.EconomyType)
        {
            case WheelEconomyType.Cash:
                audio.PlayFX(AudioManager.SoundFXType.WheelWinCashSmall);
                if (player != null)
                {
                    gameManager.Cash = player.Cash;
                    guiManager.UpdateCash(player.Cash);
                }
                break;

            case WheelEconomyType.Spins:
                audio.PlayFX(AudioManager.SoundFXType.WheelWinSpins);
                animations.ShowWheelAnimation(WheelAnimationType.Spins);
                yield return new WaitForSeconds(animations.GetAnimationLength(WheelAnimationType.Spins));
                animations.HideWheelAnimation(WheelAnimationType.Spins);
                break;

            case WheelEconomyType.Shield:
                audio.PlayFX(AudioManager.SoundFXType.WheelWinShield);
                AddedShield = player != null && player.Shields > gameManager.Shields;
                animations.ShowWheelAnimation(WheelAnimationType.Shield);
                yield return new WaitForSeconds(animations.GetAnimationLength(WheelAnimationType.Shield));
                if (player != null)
                {
                    gameManager.Shields = player.Shields;
                    guiManager.UpdateShields(player.Shields);
                }
                break;

            case WheelEconomyType.Attack:
                audio.PlayFX(AudioManager.SoundFXType.WheelWinAttack);
                yield return new WaitForSeconds(AttackResultDelay);
                AttackManager.Instance.BeginAttackSequence(result, false);
                break;

            case WheelEconomyType.Steal:
                audio.PlayFX(AudioManager.SoundFXType.WheelWinSteal);
                animations.ShowWheelAnimation(WheelAnimationType.Steal);
                gameManager.StartCoroutineHelper(IslandManager.Instance.SetStealIslands(result.StealIslands));
                yield return new WaitForSeconds(animations.GetAnimationLength(WheelAnimationType.Steal));
                gameManager.BeginStealSequence(false);
                break;
        }

        if (player != null)
        {
            gameManager.Spins = player.Spins;
            guiManager.UpdateSpins(player.Spins);
        }

        IsSpinning = false;
        // The button made itself the only touchable object for the spin.
        PirateKings.Input.LegacyInputManager.Instance.ClearModal();

        if (OnFinishSpin != null)
        {
            OnFinishSpin(segment);
        }
    }

    private IEnumerator PlayWheelSwitch(Promise promise)
    {
        IsPlayingSwitchAnimation = true;
        AudioManager audio = AudioManager.Instance;

        audio.PlayFX(AudioManager.SoundFXType.WheelSwitchCenterIn);
        yield return new WaitForSeconds(SwitchAnimationTime * 0.5f);

        if (_queuedEconomy != null)
        {
            _economy = _queuedEconomy;
        }
        _queuedEconomy = null;
        audio.PlayFX(AudioManager.SoundFXType.WheelSwitchRegularSliceChange);

        yield return new WaitForSeconds(SwitchAnimationTime * 0.5f);
        audio.PlayFX(AudioManager.SoundFXType.WheelSwitchCenterOut);

        IsPlayingSwitchAnimation = false;
        promise.Resolve();
    }

    #endregion
}
