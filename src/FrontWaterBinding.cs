/*
 * Pins the object's world Y to its value at Start each frame, leaving X and Z free.
 */
using PirateKings;
using UnityEngine;

public class FrontWaterBinding : MonoBehaviour {
	
	float _initialYaxis;

	void Start () {
		_initialYaxis = transform.position.y;
	}
	
	void Update () {
		
		if(transform.position.y == _initialYaxis)
			return;
		
		Vector3 position = transform.position;
		position.y = _initialYaxis;
		transform.position = position;
	}
}
