/*
 * Scales the camera's vertical field of view every frame by the ratio of a target aspect ratio to
 * the screen's current one. Init records a frustum height at the test object's distance. It also
 * records the gap between the tk2d screen extents and the native resolution.
 */
using UnityEngine;

public class CameraResolutionManagerTEST : JellySingleton<CameraResolutionManagerTEST, CameraResolutionManagerTEST>
{
	private static Material lineMaterial;

	public float TargetFOV = 60f;
	public Vector2 TargetResolution = new Vector2(640, 960);

	public float FrustumDelta;
	public bool RunInEditor;
	public Transform TestObject;
	float _originalObjDist;
	public float frustumHeight;
	public float initialFrustumHeight;

	public float CurrentAspectRatioDelta { get; private set; }
	public float TargetAspectRatio { get; private set; }
	public Vector2 TargetSizeDelta { get; private set; }

	public override void Init()
	{
		initialFrustumHeight = CalculateFrustumHeight(TestObject.position);

		float screenWidthDelta = tk2dCamera.Instance.ScreenExtents.width - tk2dCamera.Instance.nativeResolutionWidth;
		float screenheightDelta = tk2dCamera.Instance.ScreenExtents.height - tk2dCamera.Instance.nativeResolutionHeight;
		TargetSizeDelta = new Vector2(screenWidthDelta, screenheightDelta);
	}

	float CalculateFrustumHeight(Vector3 target)
	{
		float dist = Vector3.Distance(transform.position, target);
		return 2.0f * dist * Mathf.Tan(GetComponent<Camera>().fieldOfView * 0.5f * Mathf.Deg2Rad);
	}

	private void Update()
	{
		GetComponent<Camera>().ResetAspect();

		UpdateFOV();
	}

	void UpdateFOV()
	{
		TargetAspectRatio = TargetResolution.x / TargetResolution.y;
		// Example: a 640x960 target gives 0.6667. On a screen with aspect 0.5625 the delta is
		// about 1.185, so a 60 degree target becomes about 71.1 degrees.
		CurrentAspectRatioDelta = TargetAspectRatio / GetComponent<Camera>().aspect;

		GetComponent<Camera>().fieldOfView = TargetFOV * CurrentAspectRatioDelta;
	}
}
