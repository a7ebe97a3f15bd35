// Stand-in for the tk2d SDK: the 2D camera, with its native resolution and the screen extents in its units.
using UnityEngine;

/// <summary>
/// The tk2d camera: a Camera whose world units are pixels of its native resolution. <see cref="Instance"/> is
/// the camera of the level.
/// </summary>
[RequireComponent(typeof(Camera))]
public class tk2dCamera : MonoBehaviour
{
    private static tk2dCamera _instance;

    /// <summary>Width of the resolution the game was laid out for.</summary>
    public int nativeResolutionWidth = 960;

    /// <summary>Height of the resolution the game was laid out for.</summary>
    public int nativeResolutionHeight = 640;

    #region Properties

    /// <summary>The tk2d camera of the level, or null when there is none.</summary>
    public static tk2dCamera Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<tk2dCamera>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// The part of the world the screen shows, centred on the camera, in the camera's units (one per screen pixel).
    /// </summary>
    public Rect ScreenExtents
    {
        get
        {
            float width = Screen.width;
            float height = Screen.height;
            return new Rect(-width * 0.5f, -height * 0.5f, width, height);
        }
    }

    #endregion

    #region Methods

    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
        if (GetComponent<Camera>() == null)
        {
            gameObject.AddComponent<Camera>();
        }
    }

    private void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }

    #endregion
}
