using System;
using UnityEngine;

/// <summary>
/// A singleton instance for management of the game's camera resolution.
/// Logic details:
/// 1) This will prevent a camera to go outside of our designed target resolution. This is mostly important for desktop platforms
///     since the game was originally designed for tablets - which fires a specific resolution when the game is launched.
/// 2) This will also make sure loading screens don't also go outside the target resolution.
/// </summary>
[ExecuteInEditMode]
public class CameraResolutionManager : JellySingleton<CameraResolutionManager, CameraResolutionManager>
{
    /// <summary>
    /// A single instance of retaining the current aspect ratio delta between the current and target camera.
    /// </summary>
    public float CurrentAspectRatioDelta { get; private set; }
    /// <summary>
    /// Camera pixel size over TargetResolution, e.g. 1280 px wide / 640 = 2.
    /// </summary>
    public float CurrentXRatio { get; private set; }
    public float CurrentYRatio { get; private set; }
    public float TargetAspectRatio { get; private set; }
    /// <summary>
    /// How far the tk2d screen extents exceed its native resolution.
    /// </summary>
    public Vector2 TargetSizeDelta { get; private set; }

    public bool RunInEditor;

    /// <summary>
    /// Our target camera fov. We choose this value since this makes our game into its designed fov.
    /// Note that this value may also differ on loading screens.
    /// </summary>
    public float TargetFOV = 60f;

    public Vector2 TargetResolution = new Vector2(640f, 960f);

    public EnforcedFOV[] EnforcedFovs;

    private static Material lineMaterial;


    public override void Init()
    {
        // Does nothing in edit mode or before GameManager has initialised.
        if (!Application.isPlaying || !JellySingletonHolder<GameManager, GameManager>.Instance.IsInit)
        {
            return;
        }

        // Lets camera.aspect follow the current screen before UpdateFOV reads it.
        GetComponent<Camera>().ResetAspect();
        
        UpdateFOV();

        float xDelta = tk2dCamera.Instance.ScreenExtents.width - tk2dCamera.Instance.nativeResolutionWidth;
        float yDelta = tk2dCamera.Instance.ScreenExtents.height - tk2dCamera.Instance.nativeResolutionHeight;
        TargetSizeDelta = new Vector2(xDelta, yDelta);
    }
    

    private bool IsCloseToRatio(float x, float y, float marginOfError = 0.04f)
    {
        float currentRatio = (float)GetComponent<Camera>().pixelWidth / GetComponent<Camera>().pixelHeight;
        float compareValue = Mathf.Abs(currentRatio - x / y);
        // Ratios within 0.04 match, so a 3:4 entry (0.75) accepts screens from 0.71 to 0.79.
        bool isCloseToRatio = compareValue <= marginOfError;
        return isCloseToRatio;
    }

    /// <summary>
    /// Gets an enforced fov based on current resolution.
    /// For example, although we set our target resolution to 640x960, iPad for some reason results another resolution (768x1024)
    /// which results in another fov and size delta, which reverts the game to another fov - and without this, the game will look stretched.
    /// </summary>
    /// <returns></returns>
    private EnforcedFOV GetEnforcedFOVForResolution()
    {
        // First match in array order wins. An empty array returns null.
        foreach (EnforcedFOV enforcedFov in EnforcedFovs)
        {
            
            if (IsCloseToRatio(enforcedFov.RatioX, enforcedFov.RatioY))
            {
                return enforcedFov;
            }
        }
        return null;
    }

    private void UpdateFOV()
    {
        TargetAspectRatio = TargetResolution.x / TargetResolution.y;
        // Example: 640/960 = 0.667 against a 768x1024 screen (0.75) gives 0.889, so FOV 60 becomes
        // about 53.3.
        CurrentAspectRatioDelta = TargetAspectRatio / GetComponent<Camera>().aspect;

        EnforcedFOV enforcedFov = GetEnforcedFOVForResolution();
        if (enforcedFov != null)
        {
            // A matching enforced entry replaces the computed FOV entirely.
            GetComponent<Camera>().fieldOfView = enforcedFov.TargetFOV;
        }

        else
        {
            GetComponent<Camera>().fieldOfView = TargetFOV * CurrentAspectRatioDelta;
        }
        CurrentXRatio = GetComponent<Camera>().pixelWidth / TargetResolution.x;
        CurrentYRatio = GetComponent<Camera>().pixelHeight / TargetResolution.y;
    }

    [Serializable]
    public class EnforcedFOV
    {
        public float RatioX;
        public float RatioY;
        public float TargetFOV;
    }
}
