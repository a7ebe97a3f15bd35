using UnityEngine;

/// <summary>
/// Sets one axis of a transform's position, keeping the other two.
/// </summary>
public static class TransformExtensions
{
    /// <summary>
    /// Sets the world x, or the local x when isLocal is set.
    /// </summary>
    public static void SetPositionX(this Transform transform, float x, bool isLocal = false)
    {
        Vector3 position = isLocal ? transform.localPosition : transform.position;
        position.x = x;
        Apply(transform, position, isLocal);
    }

    /// <summary>
    /// Sets the world y, or the local y when isLocal is set.
    /// </summary>
    public static void SetPositionY(this Transform transform, float y, bool isLocal = false)
    {
        Vector3 position = isLocal ? transform.localPosition : transform.position;
        position.y = y;
        Apply(transform, position, isLocal);
    }

    /// <summary>
    /// Sets the world z, or the local z when isLocal is set.
    /// </summary>
    public static void SetPositionZ(this Transform transform, float z, bool isLocal = false)
    {
        Vector3 position = isLocal ? transform.localPosition : transform.position;
        position.z = z;
        Apply(transform, position, isLocal);
    }

    private static void Apply(Transform transform, Vector3 position, bool isLocal)
    {
        if (isLocal)
        {
            transform.localPosition = position;
        }
        else
        {
            transform.position = position;
        }
    }
}
