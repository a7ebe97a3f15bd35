using UnityEngine;

/// <summary>
/// Tweens the local scale of its transform.
/// </summary>
public class ScaleTween : Vector3JellyTween
{
    #region Protected Methods

    protected override Vector3 GetValue(bool isLocal)
    {
        return transform.localScale;
    }

    protected override void SetValue(Vector3 value, bool isLocal)
    {
        transform.localScale = value;
    }

    #endregion
}
