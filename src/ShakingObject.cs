using System.Collections;
using UnityEngine;

/// <summary>
/// Wiggles its object (a rotation back and forth around z that dies down) to draw the eye, e.g.
/// the present in the invite popup.
/// </summary>
public class ShakingObject : MonoBehaviour
{
    #region Fields

    public float ShakeAngle = 10f;
    public float ShakeTime = 0.5f;
    public float ShakesPerSecond = 12f;

    private bool _isShaking;
    private Vector3 _restAngles;

    #endregion

    #region Public Methods

    /// <summary>
    /// Starts one wiggle; a wiggle already running starts over from the rest rotation.
    /// </summary>
    public void Shake()
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        StopShake();
        StartCoroutine(ShakeRoutine());
    }

    #endregion

    #region Unity Methods

    private void OnDisable()
    {
        StopShake();
    }

    #endregion

    #region Private Methods

    private IEnumerator ShakeRoutine()
    {
        _isShaking = true;
        _restAngles = transform.localEulerAngles;

        float elapsed = 0f;
        while (elapsed < ShakeTime)
        {
            float strength = 1f - elapsed / ShakeTime;
            float angle = Mathf.Sin(elapsed * ShakesPerSecond * 2f * Mathf.PI) * ShakeAngle * strength;
            transform.localEulerAngles = _restAngles + new Vector3(0f, 0f, angle);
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
            transform.localEulerAngles = _restAngles;
        }
    }

    #endregion
}
