using UnityEngine;

/// <summary>
/// Tweens the rotation of its transform as Euler angles, local or world. The angles are eased
/// as numbers, so a target beyond 360 degrees spins the object more than once.
/// </summary>
public class RotateTween : Vector3JellyTween
{
    #region Protected Methods

    protected override Vector3 GetValue(bool isLocal)
    {
        return isLocal ? transform.localEulerAngles : transform.eulerAngles;
    }

    protected override void SetValue(Vector3 value, bool isLocal)
    {
        if (isLocal)
        {
            transform.localEulerAngles = value;
        }
        else
        {
            transform.eulerAngles = value;
        }
    }

    #endregion
}
