using System.Collections;
using UnityEngine;

/// <summary>
/// The dust and scaffolding of a building item going up (or, reversed, coming down): plays its
/// animation and particle systems on the item, then hides itself.
/// </summary>
public class BuildingAnimation : MonoBehaviour
{
    #region Public Methods

    /// <summary>
    /// Plays the build on the item (the caller places this object on it); reverse plays the
    /// animation backwards.
    /// </summary>
    public void Play(ItemContainerBase item, bool reverse)
    {
        gameObject.SetActive(true);
        StartCoroutine(PlayRoutine(reverse));
    }

    #endregion

    #region Private Methods

    private IEnumerator PlayRoutine(bool reverse)
    {
        foreach (ParticleSystem particles in GetComponentsInChildren<ParticleSystem>())
        {
            particles.Play();
        }

        Animation animation = GetComponent<Animation>();
        if (animation != null && animation.clip != null)
        {
            yield return StartCoroutine(AnimationUtil.Play(animation, animation.clip.name, reverse));
        }

        gameObject.SetActive(false);
    }

    #endregion
}
