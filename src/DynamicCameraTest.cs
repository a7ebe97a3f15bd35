/*
 * Moves a test object down as the camera's frustum height, measured at the object's start
 * position, grows past its value at Start. Example: a ratio of 1.5 puts the object 0.5 units below
 * its start, and an unchanged frustum leaves it where it began.
 */
using UnityEngine;

public class DynamicCameraTest : MonoBehaviour {

	public Transform TestObject;

	public float frustumHeight;
	public float initialFrustumHeight;
	public float FrustumDelta;

	Vector3 _originalObjPos;

	// Use this for initialization
	void Start () {
		if(TestObject == null)
		{
			Destroy(this);
			return;
		}
		initialFrustumHeight = CalculateFrustumHeight(TestObject.position);
		_originalObjPos = TestObject.position;
	}
	
	// Update is called once per frame
	void Update () {
		frustumHeight = CalculateFrustumHeight(_originalObjPos);
		FrustumDelta = frustumHeight/initialFrustumHeight;

		TestObject.transform.position = _originalObjPos + Vector3.down*(FrustumDelta - 1);
	}

	float CalculateFrustumHeight(Vector3 target)
	{
		float dist = Vector3.Distance(transform.position, target);
		return 2.0f * dist * Mathf.Tan(GetComponent<Camera>().fieldOfView * 0.5f * Mathf.Deg2Rad);
	}
}
