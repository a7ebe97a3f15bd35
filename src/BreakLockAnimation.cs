using System.Collections;
using UnityEngine;

/// <summary>
/// The "break the lock" message over the locked map bucket: shown, its animation played to the
/// end, then hidden.
/// </summary>
public class BreakLockAnimation : MonoBehaviour
{
    #region Public Methods

    public IEnumerator Show()
    {
        gameObject.SetActive(true);

        Animation animation = GetComponent<Animation>();
        if (animation != null && animation.clip != null)
        {
            yield return StartCoroutine(AnimationUtil.Play(animation, animation.clip.name));
        }

        gameObject.SetActive(false);
    }

    #endregion
}
