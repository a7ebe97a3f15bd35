using UnityEngine;

/// <summary>
/// Pulses its object's scale (grows and shrinks by Amount around its scale) while enabled;
/// disabling it puts the scale back.
/// </summary>
public class ScaleAnimation : MonoBehaviour
{
    #region Fields

    public float Amount = 0.1f;
    public float PulsesPerSecond = 1.5f;

    private Vector3 _restScale;
    private float _elapsed;

    #endregion

    #region Unity Methods

    private void OnEnable()
    {
        _restScale = transform.localScale;
        _elapsed = 0f;
    }

    private void Update()
    {
        _elapsed += Time.deltaTime;
        float pulse = 1f + Mathf.Sin(_elapsed * PulsesPerSecond * 2f * Mathf.PI) * Amount;
        transform.localScale = _restScale * pulse;
    }

    private void OnDisable()
    {
        transform.localScale = _restScale;
    }

    #endregion
}
