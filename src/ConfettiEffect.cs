using System.Collections;
using UnityEngine;

/// <summary>
/// Confetti over the screen (e.g. when the Cash King is found): its particle systems play for a
/// while and stop.
/// </summary>
public class ConfettiEffect : JellySingleton<ConfettiEffect, ConfettiEffect>
{
    #region Public Methods

    public override void Init()
    {
    }

    /// <summary>
    /// Plays the confetti for duration seconds, then stops it; the last pieces keep falling.
    /// </summary>
    public IEnumerator PlayDiagonalEffect(float duration)
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        foreach (ParticleSystem particles in GetComponentsInChildren<ParticleSystem>())
        {
            particles.Play();
        }

        yield return new WaitForSeconds(duration);

        Stop();
    }

    /// <summary>
    /// Stops the confetti.
    /// </summary>
    public void Stop()
    {
        foreach (ParticleSystem particles in GetComponentsInChildren<ParticleSystem>(true))
        {
            particles.Stop();
        }
    }

    #endregion
}
