using System.Collections;
using UnityEngine;

/// <summary>
/// Jitters its object's local position for a while, weaker towards the end, then puts it back,
/// e.g. the cash display when cash is stolen.
/// </summary>
public class Shaker : MonoBehaviour
{
    #region Fields

    private bool _isShaking;
    private Vector3 _restPosition;

    #endregion

    #region Public Methods

    /// <summary>
    /// Shakes by up to strength (local units) for duration seconds; a shake already running
    /// starts over from the rest position.
    /// </summary>
    public void Shake(float strength, float duration)
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        StopShake();
        StartCoroutine(ShakeRoutine(strength, duration));
    }

    #endregion

    #region Unity Methods

    private void OnDisable()
    {
        StopShake();
    }

    #endregion

    #region Private Methods

    private IEnumerator ShakeRoutine(float strength, float duration)
    {
        _isShaking = true;
        _restPosition = transform.localPosition;

        float elapsed = 0f;
        while (elapsed < duration)
        {
            Vector2 offset = Random.insideUnitCircle * strength * (1f - elapsed / duration);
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
