/*
 * Drives the spin bar HUD: a water-level texture offset, a "current/max" spins label, a bubble
 * emitter placed along the bar, and a countdown to the next batch of spins. Start reads the spin
 * cap, the tick length and the tick amount from the login variables, and subscribes to the wheel's
 * spin-finish event. It returns early if GameManager is not initialised. UpdateSpinsBarVisual is
 * the central path: it stores the count in GameManager, moves the bubbles, starts ChangeBar to
 * tween the offset once wheel animations finish, and refreshes the label. The countdown runs in
 * UpdateNextSpinTime, which ShowNextSpinTimer invokes every second.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(ValueToTween))]
public class SpinBar : JellySingleton<SpinBar, SpinBar> {
    public Renderer Sprite;
    public Vector3 LeftBarLocation;
    public Vector3 CenterBarLocation;
    public Vector3 RightBarLocation;
    public exSpriteFont SpinsText;
    public exSpriteFont LeftTextBox;
    public exSpriteFont CenterTextBox;
    public exSpriteFont RightTextBox;
    public float BarMovementSpeed = 10;
    /// <summary>
    /// Cap shown in place of MaxSpins while the tutorial sets FakeMaxSpins.
    /// </summary>
    public const int FAKE_SPINS = 30;
    public ParticleSystem SpinUsedBubbleParticles;

    public Color32 NoSpinsColor = Color.red;
    public float NoSpinsEffectColorSwitchDelay = 0.2f;
    public int NoSpinsEffectNumberOfSwitches = 3;
    public float NoSpinsEffectScale = 0.1f;

    private const string NEXT_SPIN_TIME_FORMAT = "    {0}:{1:D2}";
    private const string NEXT_SPIN_TIME_HOUR_FORMAT = "     {0}:{1}:{2:D2}";
    private const string SPINS_TEXT_FORMAT = "{0}/{1}";
    private const string FULL_TEXT = "FULL";

    /// <summary>
    /// False until the first ChangeBar run, which sets the offset at once instead of tweening.
    /// </summary>
    private bool _isInit;
    private Material _material;
    private ValueToTween _valueToTween;
    private int _currentSpins;
    private DateTime _nextSpinReceiveTime;
    /// <summary>
    /// With _reachedMaxSpins, this makes UpdateNextSpinTime rewrite the left and center labels only
    /// on the first call or when the count crosses the cap.
    /// </summary>
    private bool _firstUpdate = true;
    private bool _reachedMaxSpins;
    /// <summary>
    /// Current texture offset of the bar; only x is ever changed, so y stays 0.
    /// </summary>
    private Vector2 _materialOffset;
    /// <summary>
    /// Captured in Start and restored after each flash of the no-spins effect.
    /// </summary>
    private Vector2 _spinsTextBaseScale;

    public int ExtraSpinsAmount { get; private set; }
    public int MaxSpins { get; private set; }
    public int NextSpinSeconds { get; private set; }


    private void Start() {
        // Without an initialised GameManager nothing is set up, including _material and
        // _valueToTween.
        if (!JellySingletonHolder<GameManager, GameManager>.Instance.IsInit) {
            return;
        }

        ClientABVariables variables = LoginResponseContainer.LoginResponse.Variables;
        MaxSpins = variables.max_spins;        
        NextSpinSeconds = variables.spin_tick_duration_seconds;
        ExtraSpinsAmount = variables.spin_tick_amount;

        _material = Sprite.material;
        _valueToTween = GetComponent<ValueToTween>();
        _valueToTween.OnValueChanged += OnTweenValueChanged;

        JellySingletonHolder<IWheel, Wheel>.Instance.OnFinishSpin += OnFinishSpin;

        _spinsTextBaseScale = SpinsText.scale;
       
    } //private void Start() 

    /// <summary>
    /// The bar refreshes from the server player image when the landed segment gave spins, or on any
    /// result outside the tutorial. A non-spins result during the tutorial leaves the bar as it is.
    /// </summary>
    private void OnFinishSpin(WheelSegmentEconomy resultEconomy) {
        if (resultEconomy.EconomyType == WheelEconomyType.Spins) {
            UpdateSpinsBarVisual( JellySingletonHolder<ICKMClient, CKMClient>.Instance.LatestPlayerImage.Spins );
        }
        else if (TutorialManager.Instance != null && TutorialManager.Instance.InTutorial == false){
            UpdateSpinsBarVisual(JellySingletonHolder<ICKMClient, CKMClient>.Instance.LatestPlayerImage.Spins);
        }
    } //private void OnFinishSpin(WheelSegmentEconomy resultEconomy) 

    private IEnumerator ChangeBar(float targetOffset) {
        // Waits until wheel animations finish, so the level does not change before the result is
        // shown.
        while (JellySingletonHolder<IWheelAnimationManager, WheelAnimationManager>.Instance.IsPlaying()) {
            yield return new WaitForEndOfFrame();
        }
        if (!_isInit) {
            _isInit = true;
            // Calls the handler directly, which jumps to the target offset with no tween.
            _valueToTween.OnValueChanged(targetOffset);
            yield break;
        }
        // Stops any running tween so the new one starts from the offset reached so far.
        _valueToTween.Stop();        
        // The third argument grows with distance: going from 0.1 to 0.4 with BarMovementSpeed 10
        // passes 0.3 × 10 = 3.
        _valueToTween.Play(_materialOffset.x, targetOffset, Mathf.Abs(targetOffset - _materialOffset.x) * BarMovementSpeed, Easing.EaseType.EaseInBack, 0, true);
    } //private IEnumerator ChangeBar(float targetOffset) 

    public void Initialize(LoginResponse response) {
        // When the tutorial shows the timer, the bar fills and the countdown starts. Otherwise the
        // labels are cleared and only the bar updates.
        if (TutorialManager.Instance.ShowSpinBarTimer) {
            ShowNextSpinTimer(response.PlayerState.Spins);
        } else {
            HideNextSpinTimer();
            UpdateSpinsBarVisual(response.PlayerState.Spins);
        }
    } //public void Initialize(LoginResponse response) 

    private void SetNextSpinReceiveTime(int nextSpinClaimSeconds) {
        _nextSpinReceiveTime = DateTime.Now.AddSeconds(nextSpinClaimSeconds);
        // Strips the milliseconds so the target lands on a whole second, for example ...:07.750
        // becomes ...:07.000.
        _nextSpinReceiveTime = _nextSpinReceiveTime.AddMilliseconds(-_nextSpinReceiveTime.Millisecond);
    } //private void SetNextSpinReceiveTime(int nextSpinClaimSeconds) 

    public void ShowNextSpinTimer(int numberOfSpins) {
        UpdateSpinsBarVisual(numberOfSpins);
        // The first tick comes after 0.1 seconds, then one tick per second.
        InvokeRepeating("UpdateNextSpinTime", 0.1f, 1f);
    } //public void ShowNextSpinTimer(int numberOfSpins) 

    private void HideNextSpinTimer() {
        LeftTextBox.text = string.Empty;
        RightTextBox.text = string.Empty;
        CenterTextBox.text = string.Empty;
    } //private void HideNextSpinTimer() 

    public TimeSpan GetTimeForFullSpins() {
        int nSpinsMissing = MaxSpins - JellySingletonHolder<GameManager, GameManager>.Instance.Spins;
        // Ticks needed are the missing spins divided by ExtraSpinsAmount, rounded up. The first
        // tick is only NextSpinTime away, so the part of a tick already elapsed is subtracted. For
        // example, 7 missing, 5 per tick, 3600 s ticks and 600 s left give ceil(1.4) = 2, and 2 ×
        // 3600 − (3600 − 600) = 4200 s.
        float fullSpinCycles = Mathf.Ceil((float) nSpinsMissing / (float) ExtraSpinsAmount);
        int totalSeconds =(int) (fullSpinCycles * NextSpinSeconds -  (NextSpinSeconds - JellySingletonHolder<GameManager, GameManager>.Instance.NextSpinTime.TotalSeconds));
        return new TimeSpan(0, 0, totalSeconds);
    }

    /// <summary>
    /// Client-side N+SPIN_TICK_DURATION_SECONDS counters
    /// </summary>
    private void UpdateNextSpinTime() {
        if ( JellySingletonHolder<GameManager, GameManager>.Instance == null) { 
            return;
        }
        if (JellySingletonHolder<GameManager, GameManager>.Instance.Spins < MaxSpins) {

            TimeSpan timeSpan = JellySingletonHolder<GameManager, GameManager>.Instance.NextSpinTime;
            // The labels are rewritten on the first call, or when the count has dropped back below
            // the cap.
            if (_firstUpdate || _reachedMaxSpins) {
                _firstUpdate = false;
                _reachedMaxSpins = false;
                LeftTextBox.text = ExtraSpinsAmount + " SPINS";
                CenterTextBox.text = "     IN";
            }
            
            // Under an hour, this shows total minutes and padded seconds, for example 5 min 7 s as
            // "5:07". From an hour up it shows hours, minutes and seconds.
            RightTextBox.text = timeSpan.TotalMinutes < 60 ? string.Format(NEXT_SPIN_TIME_FORMAT, (int)timeSpan.TotalMinutes, timeSpan.Seconds) : string.Format(NEXT_SPIN_TIME_HOUR_FORMAT, timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
        } else {
            if (_firstUpdate || !_reachedMaxSpins) {
                _firstUpdate = false;
                _reachedMaxSpins = true;
                LeftTextBox.text = String.Empty;
                RightTextBox.text = String.Empty;
            }
            JellySingletonHolder<GameManager, GameManager>.Instance.UpdateNextSpinClaimTime(LoginResponseContainer.LoginResponse.Variables.spin_tick_duration_seconds-1); //setting the next time we check to almost the end of the tick time
            // Spins above the cap show as "+N  EXTRA", so 55 with a cap of 50 gives "+5  EXTRA".
            // Exactly at the cap, the label shows FULL.
            int moreSpinsBeyondMax = JellySingletonHolder<GameManager, GameManager>.Instance.Spins - MaxSpins;
            if (moreSpinsBeyondMax > 0) {
                CenterTextBox.text = string.Format("+{0}  EXTRA", moreSpinsBeyondMax);
            }
            else {
                CenterTextBox.text = FULL_TEXT;
            }
        }
        // All three labels are committed on every tick, whichever branch ran.
        LeftTextBox.Commit();
        CenterTextBox.Commit();
        RightTextBox.Commit();
        
    } //private void UpdateNextSpinTime() 

    private void OnTweenValueChanged(float currentValue) {
        // Only x moves, which slides the water texture horizontally.
        _materialOffset.x = currentValue;
        _material.SetTextureOffset("_MainTex", _materialOffset);
    } //private void OnTweenValueChanged(float currentValue) 

    /// <summary>
    /// Called when the Spin button is pressed
    /// </summary>
    public void SpinStarted() {
        // While the tutorial is running, the local count is decremented and shown. Otherwise the
        // server player image is decremented, only while the local count is above zero, and that
        // value is copied back into GameManager.
        if (TutorialManager.Instance != null && TutorialManager.Instance.CurrentState != TutorialManager.TutorialState.Ended) {
            UpdateSpinsBarVisual( --JellySingletonHolder<GameManager, GameManager>.Instance.Spins);
        }else { //no tutorial manager or in service tutorial

            if ( JellySingletonHolder<GameManager, GameManager>.Instance.Spins > 0)
                JellySingletonHolder<ICKMClient, CKMClient>.Instance.LatestPlayerImage.Spins--;
            
            UpdateSpinsBarVisual( JellySingletonHolder<ICKMClient, CKMClient>.Instance.LatestPlayerImage.Spins); //no -1 since svc tutorial responds with accurate spin number eo tutorial in response
            JellySingletonHolder<GameManager, GameManager>.Instance.Spins = JellySingletonHolder<ICKMClient, CKMClient>.Instance.LatestPlayerImage.Spins;
        }
        // Bubbles play only when the player image still has spins in total.
        if(JellySingletonHolder<ICKMClient, CKMClient>.Instance.LatestPlayerImage.TotalSpins > 0 ) {
            SpinUsedBubbleParticles.Play();
            
        }
    } //public void SpinStarted() 

    public int MaxDisplayedSpins {
        get {
            return (TutorialManager.Instance != null && TutorialManager.Instance.FakeMaxSpins) ? FAKE_SPINS : MaxSpins;
        }
    }
    public int CurrentSpins {
        get {
            return JellySingletonHolder<GameManager, GameManager>.Instance.Spins;
        }
    }

    /// <summary>
    /// Updates the water-level visual and the text
    /// </summary>
    public void UpdateSpinsBarVisual(int numberOfSpins) {
        // The count is stored first, so CurrentSpins and the countdown read the new value.
        JellySingletonHolder<GameManager, GameManager>.Instance.Spins = numberOfSpins;


        // Fill fraction in 0..1, for example 15 of 30 gives 0.5. The texture offset is half of
        // that, so a full bar has offset 0.5.
        float offset = Mathf.Clamp((float)numberOfSpins / (float)MaxDisplayedSpins, 0, 1);
        float materialOffsetLevel = offset*0.5f; 
        

        // Bubbles move from left to center over the lower half of the fill and from center to
        // right over the upper half. For example, 0.75 lerps from center to right at 0.5.
        if (offset < 0.5f) {
            SpinUsedBubbleParticles.gameObject.transform.localPosition = Vector3.Lerp(LeftBarLocation, CenterBarLocation, offset*2f);
        }
        else {
            SpinUsedBubbleParticles.gameObject.transform.localPosition = Vector3.Lerp(CenterBarLocation, RightBarLocation, (offset-0.5f)*2f);
        }

        // Coroutines cannot start on an inactive object, so the offset is only stored here and the
        // material is left as it is.
        if (this.gameObject.activeInHierarchy) {
            StopCoroutine("ChangeBar");
            StartCoroutine(ChangeBar(materialOffsetLevel));
        }
        else {
            _materialOffset.x = materialOffsetLevel;
        }
        // The label clamps the count to 0..max, while GUIManager receives the raw count.
        SpinsText.text = string.Format(SPINS_TEXT_FORMAT, Mathf.Clamp(numberOfSpins, 0, MaxDisplayedSpins), MaxDisplayedSpins);
        SpinsText.Commit();
        JellySingletonHolder<GUIManager, GUIManager>.Instance.UpdateSpins(numberOfSpins);
    } //public void UpdateSpinsBarVisual(int numberOfSpins) 

    private void OpenCashPremiumShop(){
        // Opens the spins premium store, tagged with the spin bar as its source, only outside the
        // tutorial.
        if ( !TutorialManager.Instance.InTutorial) {
            JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowSpinPremiumStore(
                PremiumStore.PremiumStoreAnalytics.OpenStoreButton.SpinBar.ToString());
        }
    }

    /// <summary>
    /// Shows the no-more-spins effect
    /// </summary>
    public IEnumerator PlayNoMoreSpinsEffect() {
        // Each switch shows red at NoSpinsEffectScale times the base scale, then white at base
        // scale, with a delay after each. The defaults give 3 × 2 × 0.2 = 1.2 seconds.
        int switchId = 0;
        while (switchId < NoSpinsEffectNumberOfSwitches) {
            SpinsText.botColor =  Color.red;
            SpinsText.topColor = Color.red;
            SpinsText.scale = _spinsTextBaseScale * NoSpinsEffectScale;
            yield return new WaitForSeconds(NoSpinsEffectColorSwitchDelay);
            SpinsText.botColor = Color.white;
            SpinsText.topColor = Color.white;
            SpinsText.scale = _spinsTextBaseScale;
            yield return new WaitForSeconds(NoSpinsEffectColorSwitchDelay);
            switchId++;
        } //while 
    } //public IEnumerator PlayNoMoreSpinsEffect() 


    #region Jelly Singelton init

    /// <summary>
    /// Required by JellySingleton; this class does its setup in Start instead.
    /// </summary>
    public override void Init() {
    }

    #endregion


}
