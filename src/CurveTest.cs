using UnityEngine;

public class CurveTest : MonoBehaviour {

	public AnimationCurve curve;
	public float time;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Scale follows the curve at a fixed inspector time.
		transform.localScale = Vector3.one * curve.Evaluate(time);
	}
}
