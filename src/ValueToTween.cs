using Easing;
using UnityEngine;

/// <summary>
/// Tweens a plain number and hands each value to OnValueChanged, which does what the number
/// drives (a scale, an alpha, a bar). The last value is exactly the end value.
/// </summary>
public class ValueToTween : JellyTween
{
    #region Delegates

    public delegate void ValueChangedHandler(float value);

    #endregion

    #region Fields

    /// <summary>
    /// Receives every value of the tween. Users assign or add handlers, and may call it directly
    /// to apply a value without tweening.
    /// </summary>
    public ValueChangedHandler OnValueChanged;

    /// <summary>
    /// Values used by Play().
    /// </summary>
    public float From;
    public float To = 1f;

    private float _from;
    private float _to;

    #endregion

    #region Public Methods

    /// <summary>
    /// Plays From to To with this component's time, ease and delay.
    /// </summary>
    public override void Play()
    {
        Play(From, To, TweenTime, EaseType, Delay);
    }

    /// <summary>
    /// Tweens from one value to another with this component's time and ease.
    /// </summary>
    public void Play(float from, float to)
    {
        Play(from, to, TweenTime, EaseType);
    }

    /// <summary>
    /// Tweens from one value to another. With ignoreTimeScale the tween runs on unscaled time, so
    /// a fast-forward (Time.timeScale) does not speed it up.
    /// </summary>
    public void Play(float from, float to, float time, EaseType easeType = EaseType.Linear, float delay = 0f, bool ignoreTimeScale = false)
    {
        _from = from;
        _to = to;
        StartTween(time, easeType, delay, ignoreTimeScale);
    }

    #endregion

    #region Protected Methods

    protected override void OnBegin()
    {
    }

    protected override void Apply(float easedProgress)
    {
        if (OnValueChanged != null)
        {
            OnValueChanged(_from + (_to - _from) * easedProgress);
        }
    }

    #endregion
}
