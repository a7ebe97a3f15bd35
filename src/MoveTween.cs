using UnityEngine;

/// <summary>
/// Tweens the position of its transform, local or world.
/// </summary>
public class MoveTween : Vector3JellyTween
{
    #region Protected Methods

    protected override Vector3 GetValue(bool isLocal)
    {
        return isLocal ? transform.localPosition : transform.position;
    }

    protected override void SetValue(Vector3 value, bool isLocal)
    {
        if (isLocal)
        {
            transform.localPosition = value;
        }
        else
        {
            transform.position = value;
        }
    }

    #endregion
}
