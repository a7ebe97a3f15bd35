using System.Collections;
using UnityEngine;

/// <summary>
/// Base of the wheel's result animations (spins, steal, shield): an object with a legacy
/// Animation whose default clip is the animation. The WheelAnimationManager resets and plays it
/// and asks whether it still plays; subclasses add their own steps.
/// </summary>
public class WheelAnimation : MonoBehaviour
{
    #region Fields

    private Animation _animation;
    private float _playEndTime;

    #endregion

    #region Public Methods

    /// <summary>
    /// Plays the default clip from its start and ends when it does.
    /// </summary>
    public virtual IEnumerator Play()
    {
        Animation animation = GetAnimation();
        if (animation == null || animation.clip == null)
        {
            yield break;
        }

        _playEndTime = Time.time + GetAnimationLength();
        yield return StartCoroutine(AnimationUtil.Play(animation, animation.clip.name));
    }

    /// <summary>
    /// True while a Play runs.
    /// </summary>
    public virtual bool IsPlaying()
    {
        return Time.time < _playEndTime;
    }

    /// <summary>
    /// Puts the default clip back to its start, for the next Play.
    /// </summary>
    public virtual void ResetAnimation()
    {
        _playEndTime = 0f;
        Animation animation = GetAnimation();
        if (animation != null && animation.clip != null)
        {
            animation.Rewind(animation.clip.name);
        }
    }

    /// <summary>
    /// Length of the default clip in seconds.
    /// </summary>
    public virtual float GetAnimationLength()
    {
        Animation animation = GetAnimation();
        if (animation == null || animation.clip == null)
        {
            return 0f;
        }
        return animation[animation.clip.name].length;
    }

    #endregion

    #region Unity Methods

    protected virtual void Start()
    {
        GetAnimation();
    }

    #endregion

    #region Private Methods

    private Animation GetAnimation()
    {
        if (_animation == null)
        {
            _animation = GetComponent<Animation>();
        }
        return _animation;
    }

    #endregion
}
