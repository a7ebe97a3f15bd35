using UnityEngine;

/// <summary>
/// Finds the object under a screen point: the first collider a ray from the camera through the
/// point hits.
/// </summary>
public static class MouseHelper
{
    #region Constants

    /// <summary>
    /// Every layer but Unity's Ignore Raycast layer (2), as Physics.Raycast uses by default.
    /// </summary>
    private const int DEFAULT_RAYCAST_LAYERS = ~(1 << 2);

    #endregion

    #region Public Methods

    /// <summary>
    /// The object under the mouse (or touch) position, or null.
    /// </summary>
    public static GameObject GetMouseRaycastHitGameObject(Camera camera, int layerMask = DEFAULT_RAYCAST_LAYERS)
    {
        return GetRaycastHitGameObject(Input.mousePosition, camera, layerMask);
    }

    /// <summary>
    /// The object under the screen position, or null (also with no camera).
    /// </summary>
    public static GameObject GetRaycastHitGameObject(Vector3 screenPosition, Camera camera, int layerMask = DEFAULT_RAYCAST_LAYERS)
    {
        if (camera == null)
        {
            return null;
        }

        Ray ray = camera.ScreenPointToRay(screenPosition);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask))
        {
            return hit.collider.gameObject;
        }
        return null;
    }

    #endregion
}
