using UnityEngine;

/// <summary>
/// Shakes the camera it sits on through its Shaker (the local position jitters, weaker towards
/// the end, then goes back), e.g. when a cannon ball hits or the player's island is attacked.
/// </summary>
[RequireComponent(typeof(Shaker))]
public class CameraShake : JellySingleton<CameraShake, CameraShake>
{
    #region Fields

    public float DefaultDuration = 0.3f;
    public float DefaultMagnitude = 0.05f;

    #endregion

    #region Public Methods

    public override void Init()
    {
    }

    /// <summary>
    /// Shakes with the default duration and magnitude.
    /// </summary>
    public void Shake()
    {
        Shake(DefaultDuration, DefaultMagnitude);
    }

    /// <summary>
    /// Shakes for duration seconds by up to magnitude (local units); a shake already running
    /// starts over from the rest position.
    /// </summary>
    public void Shake(float duration, float magnitude)
    {
        GetComponent<Shaker>().Shake(magnitude, duration);
    }

    #endregion
}
