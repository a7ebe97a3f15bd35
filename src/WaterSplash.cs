using UnityEngine;

/// <summary>
/// The splash where something falls into the sea: moved to the spot, its particle systems
/// played and the splash sound made.
/// </summary>
public class WaterSplash : JellySingleton<WaterSplash, WaterSplash>
{
    #region Fields

    /// <summary>
    /// How long a splash lasts, in seconds.
    /// </summary>
    public float SplashTime = 1f;

    #endregion

    #region Public Methods

    public override void Init()
    {
    }

    /// <summary>
    /// Plays the splash at the world position.
    /// </summary>
    public void Play(Vector3 position)
    {
        transform.position = position;
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        foreach (ParticleSystem particles in GetComponentsInChildren<ParticleSystem>())
        {
            particles.Play();
        }

        AudioManager audioManager = JellySingletonHolder<AudioManager, AudioManager>.Instance;
        if (audioManager != null)
        {
            audioManager.PlayFX(AudioManager.SoundFXType.WaterSplash);
        }
    }

    /// <summary>
    /// How long a splash lasts, for callers that wait until it is over.
    /// </summary>
    public float GetSplashTime()
    {
        return SplashTime;
    }

    #endregion
}
