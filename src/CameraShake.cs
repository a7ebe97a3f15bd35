using System.Collections;
using UnityEngine;

/// <summary>
/// Shakes the camera it sits on (its local position jitters, weaker towards the end, then goes
/// back), e.g. when a cannon ball hits or the player's island is attacked.
/// </summary>
public class CameraShake : JellySingleton<CameraShake, CameraShake>
{
    #region Fields

    public float DefaultDuration = 0.3f;
    public float DefaultMagnitude = 0.05f;

    private bool _isShaking;
    private Vector3 _restPosition;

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
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        StopShake();
        StartCoroutine(ShakeRoutine(duration, magnitude));
    }

    #endregion

    #region Unity Methods

    private void OnDisable()
    {
        StopShake();
    }

    #endregion

    #region Private Methods

    private IEnumerator ShakeRoutine(float duration, float magnitude)
    {
        _isShaking = true;
        _restPosition = transform.localPosition;

        float elapsed = 0f;
        while (elapsed < duration)
        {
            Vector2 offset = Random.insideUnitCircle * magnitude * (1f - elapsed / duration);
            transform.localPosition = _restPosition + new Vector3(offset.x, offset.y, 0f);
            yield return null;
            elapsed += Time.deltaTime;
        }

        StopShake();
    }

    private void StopShake()
    {
        StopAllCoroutines();
        if (_isShaking)
        {
            _isShaking = false;
            transform.localPosition = _restPosition;
        }
    }

    #endregion
}
