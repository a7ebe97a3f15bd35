using Easing;
using UnityEngine;

/// <summary>
/// Base of the game's tweens: runs one tween at a time on the engine clock, in Update, so it
/// advances only while its object is active. A tween waits its delay, takes its start value, then
/// eases to its end over its time; at the end it sets the exact end value and calls
/// OnTweenComplete once. A new Play replaces the running tween; Stop ends it without
/// OnTweenComplete.
/// </summary>
public abstract class JellyTween : MonoBehaviour
{
    #region Delegates

    public delegate void TweenCompleteHandler();

    #endregion

    #region Fields

    /// <summary>
    /// Called once when a tween reaches its end. Users assign it (replacing any earlier handler)
    /// or add to it; a handler may start the next tween.
    /// </summary>
    public TweenCompleteHandler OnTweenComplete;

    /// <summary>
    /// Settings used by the Play overloads that take no time, ease or delay.
    /// </summary>
    public float TweenTime = 1f;
    public EaseType EaseType = EaseType.Linear;
    public float Delay;

    private bool _isPlaying;
    private bool _hasBegun;
    private float _time;
    private float _delayLeft;
    private float _elapsed;
    private bool _ignoreTimeScale;
    private EasingFunction _easingFunction;

    #endregion

    #region Public Methods

    /// <summary>
    /// Plays the tween with the settings of this component.
    /// </summary>
    public abstract void Play();

    /// <summary>
    /// Ends the running tween where it is, without OnTweenComplete.
    /// </summary>
    public void Stop()
    {
        _isPlaying = false;
    }

    #endregion

    #region Protected Methods

    /// <summary>
    /// Starts a tween of the given time, ease and delay. Without a delay the start value is taken
    /// now, else when the delay ends.
    /// </summary>
    protected void StartTween(float time, EaseType easeType, float delay, bool ignoreTimeScale)
    {
        EasingFunctions.GetEasingFunction(easeType, out _easingFunction);
        _time = time;
        _delayLeft = delay;
        _elapsed = 0f;
        _ignoreTimeScale = ignoreTimeScale;
        _hasBegun = false;
        _isPlaying = true;

        if (_delayLeft <= 0f)
        {
            Begin();
        }
    }

    /// <summary>
    /// Takes the start value of the tween.
    /// </summary>
    protected abstract void OnBegin();

    /// <summary>
    /// Applies the tween at the eased progress: 0 is the start value, 1 the end value (Back and
    /// Elastic eases go beyond).
    /// </summary>
    protected abstract void Apply(float easedProgress);

    #endregion

    #region Unity Methods

    protected virtual void Update()
    {
        if (!_isPlaying)
        {
            return;
        }

        float deltaTime = _ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;

        if (!_hasBegun)
        {
            _delayLeft -= deltaTime;
            if (_delayLeft > 0f)
            {
                return;
            }

            // The part of the frame past the delay counts towards the tween.
            deltaTime = -_delayLeft;
            Begin();
        }

        _elapsed += deltaTime;
        float progress = _time <= 0f ? 1f : Mathf.Clamp01(_elapsed / _time);

        if (progress < 1f)
        {
            Apply(_easingFunction(0f, 1f, progress));
            return;
        }

        Apply(1f);
        // Cleared before the handler runs, so the handler can start the next tween.
        _isPlaying = false;
        if (OnTweenComplete != null)
        {
            OnTweenComplete();
        }
    }

    #endregion

    #region Private Methods

    private void Begin()
    {
        _hasBegun = true;
        OnBegin();
    }

    #endregion
}
