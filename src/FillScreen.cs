/*
 * Each frame, places the object just beyond the main camera's near plane, facing the camera. Its
 * scale is the view's width and height at that distance divided by ten.
 */
using UnityEngine;

public class FillScreen : MonoBehaviour {
	
	// Update is called once per frame
	void Update ()
	{
		Camera cam = Camera.main;

		float offsetZ = cam.nearClipPlane+0.01f;
		
		transform.position = cam.transform.position + cam.transform.forward * offsetZ;
		
		float height = Mathf.Tan(cam.fieldOfView * Mathf.Deg2Rad * 0.5f) * offsetZ * 2;
		
		transform.localScale = new Vector3(height * cam.aspect, height, 1)/10;
		
		transform.up = -(transform.position-cam.transform.position).normalized;
	}
}
