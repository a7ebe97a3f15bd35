using UnityEngine;
/// <summary>
/// Inspector fields only; Start and Update are empty.
/// </summary>
public class ParticleCurveTest : MonoBehaviour {
	
	public float Speed = 10f;
	public Vector2 Offset = new Vector2(5, 5);
	
	public Vector3 Curve = Vector3.zero;
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}
