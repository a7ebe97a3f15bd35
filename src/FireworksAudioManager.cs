using UnityEngine;

/// <summary>
/// The looping fireworks sound of a finished island: full volume while the player looks at the
/// island, lowered otherwise; always scaled by the player's effects volume.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class FireworksAudioManager : JellySingleton<FireworksAudioManager, FireworksAudioManager>
{
    #region Fields

    /// <summary>
    /// Share of the effects volume while lowered.
    /// </summary>
    public float LowVolumeFactor = 0.3f;

    private AudioSource _source;
    private bool _isLoud;

    #endregion

    #region Properties

    public bool IsPlaying { get; private set; }

    #endregion

    #region Public Methods

    public override void Init()
    {
        _source = GetComponent<AudioSource>();
        _source.loop = true;
    }

    /// <summary>
    /// Starts the loop (or keeps it going) at full volume when loud, else lowered.
    /// </summary>
    public void Play(bool loud)
    {
        _isLoud = loud;
        UpdateVolume();
        if (!IsPlaying)
        {
            IsPlaying = true;
            _source.Play();
        }
    }

    /// <summary>
    /// Keeps the loop going, lowered.
    /// </summary>
    public void LowerVolume()
    {
        _isLoud = false;
        UpdateVolume();
    }

    public void Stop()
    {
        IsPlaying = false;
        _source.Stop();
    }

    /// <summary>
    /// Follows a change of the player's effects volume.
    /// </summary>
    public void UpdateVolume()
    {
        AudioManager audioManager = JellySingletonHolder<AudioManager, AudioManager>.Instance;
        float volume = audioManager != null ? audioManager.AudioVolume : 1f;
        _source.volume = volume * (_isLoud ? 1f : LowVolumeFactor);
    }

    #endregion
}
