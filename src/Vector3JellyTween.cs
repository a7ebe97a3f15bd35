using Easing;
using UnityEngine;

/// <summary>
/// A tween of a Vector3 property of the transform (position, scale, rotation) from its current
/// value to a target. The start value is the property's value when the tween begins (after the
/// delay).
/// </summary>
public abstract class Vector3JellyTween : JellyTween
{
    #region Fields

    /// <summary>
    /// Target used by Play().
    /// </summary>
    public Vector3 Target;

    private Vector3 _from;
    private Vector3 _to;
    private bool _isLocal;

    #endregion

    #region Public Methods

    /// <summary>
    /// Gets the tween of type T on the object (adding one when there is none) and plays it.
    /// </summary>
    public static T Play<T>(GameObject target, Vector3 to, float time, EaseType easeType = EaseType.Linear, float delay = 0f, bool localPosition = true)
        where T : Vector3JellyTween
    {
        T tween = target.GetComponent<T>();
        if (tween == null)
        {
            tween = target.AddComponent<T>();
        }

        tween.Play(to, time, easeType, delay, localPosition);
        return tween;
    }

    /// <summary>
    /// Plays to Target with this component's time, ease and delay, in local space.
    /// </summary>
    public override void Play()
    {
        Play(Target, TweenTime, EaseType, Delay, true);
    }

    public void Play(VectorTweenData data)
    {
        Play(data.Target, data.Time, data.EaseType);
    }

    /// <summary>
    /// Tweens to the given value. localPosition picks the local value of the transform (as the
    /// game's callers mostly pass local values) or the world value; a scale is always local.
    /// </summary>
    public void Play(Vector3 to, float time, EaseType easeType = EaseType.Linear, float delay = 0f, bool localPosition = true)
    {
        _to = to;
        _isLocal = localPosition;
        StartTween(time, easeType, delay, false);
    }

    #endregion

    #region Protected Methods

    protected abstract Vector3 GetValue(bool isLocal);

    protected abstract void SetValue(Vector3 value, bool isLocal);

    protected override void OnBegin()
    {
        _from = GetValue(_isLocal);
    }

    protected override void Apply(float easedProgress)
    {
        SetValue(_from + (_to - _from) * easedProgress, _isLocal);
    }

    #endregion
}
