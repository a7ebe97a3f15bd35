using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Plays legacy Animation clips as coroutines that end when the clip does.
/// </summary>
public static class AnimationUtil
{
    #region Public Methods

    /// <summary>
    /// Plays the named clip at the given speed, forwards or (isReversed) from its end back to its
    /// start, waits for its length divided by the speed, then calls the callback. A missing
    /// animation or clip, or a speed that is not positive, ends at once with the callback.
    /// </summary>
    public static IEnumerator Play(Animation animation, string clipName, bool isReversed = false, float speed = 1f, Action callback = null)
    {
        AnimationState state = animation != null ? animation[clipName] : null;
        if (state == null || speed <= 0f)
        {
            if (callback != null)
            {
                callback();
            }
            yield break;
        }

        state.speed = isReversed ? -speed : speed;
        state.time = isReversed ? state.length : 0f;
        animation.Play(clipName);

        yield return new WaitForSeconds(state.length / speed);

        if (callback != null)
        {
            callback();
        }
    }

    #endregion
}
