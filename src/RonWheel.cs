using UnityEngine;

public class  RonWheel : MonoBehaviour {
	public float  spin = 0.0f;

	private float  _currentX;
	
	// Use this for initialization
	void  Start () {	
	}
	
	// Update is called once per frame
	void  Update () {
		transform.Rotate(spin, 0.0f, 0.0f);
		
		_currentX += spin;
		// Wrapping keeps the logged angle below 360 in magnitude; a negative spin yields negative
		// values.
		_currentX %= 360.0f;
		
		Debug.Log(_currentX);
	}
}
