/*
 * Rotates the back and front cloud layers and the ship around their vertical axes every frame, at
 * speeds that ValueToTween components on the cloud objects can ease toward new targets. Start
 * keeps the inspector speeds as resting speeds, subscribes to each tween's value callback so
 * tweened values overwrite the speed fields, and staggers render queues. ChangeSpeed and
 * ResetSpeed restart both tweens from the current speeds, and ResetSpeed also clears the reverse
 * flag once the front tween completes. Both use the tweens without a null check, so Start must
 * have run and found them first.
 */
using UnityEngine;

/// <summary>
/// Componenet controlling movement of front and back clouds.
/// </summary>
public class Clouds : JellySingleton<Clouds, Clouds> {
	
	public Transform BackClouds;
	public Transform FrontClouds;
	public Transform Ship;
	
	public float BackCloudsMovement = 0.4f;
	public float FrontCloudsMovement = 1;

	public float ShipMovement = 0.6f;
		
	public bool ReverseMoveDirection;
	
	bool _isShipActive;
	public bool IsShipActive {
		get {
			return _isShipActive;
		}
		set {
			_isShipActive = value;
			// The setter also toggles the ship's GameObject, so hiding the ship and stopping its
			// rotation in Update always go together.
			Ship.gameObject.SetActive(_isShipActive);
		}
	}
	
	// Use this for initialization
	private void Start() {
		// Captured before any tween writes these fields; ResetSpeed eases back to these values.
		_initialBackCloudsMovement = BackCloudsMovement;
		_initialFrontCloudsMovement = FrontCloudsMovement;
		
		_frontCloudsTween = FrontClouds.GetComponent<ValueToTween>();
		if (_frontCloudsTween != null) {
			_frontCloudsTween.OnValueChanged += OnFrontCloudsValueChanged;
		}

		_backCloudsTween = BackClouds.GetComponent<ValueToTween>();
		if (_backCloudsTween != null) {
			_backCloudsTween.OnValueChanged += OnBackCloudsValueChanged;
		}
		
		// If the three materials share a base queue, the offsets draw back clouds first, then
		// front clouds, then the ship on top.
		BackClouds.GetComponentInChildren<Renderer>().material.renderQueue += 1;
		FrontClouds.GetComponentInChildren<Renderer>().material.renderQueue += 2;
		Ship.GetComponentInChildren<Renderer>().material.renderQueue += 3;

		IsShipActive = true;
	}
	
	private void OnBackCloudsValueChanged(float currentValue) {
		BackCloudsMovement = currentValue;
	}

	private void OnFrontCloudsValueChanged(float currentValue) {
		FrontCloudsMovement = currentValue;
	}

	void Update() {
		float deltaTime = Time.deltaTime;
		
		// Speeds are degrees per second: FrontCloudsMovement 1 at 60 fps turns about 0.0167
		// degrees per frame, negated when reversed.
		if (ReverseMoveDirection)
		{
			FrontClouds.Rotate(0, -(FrontCloudsMovement * deltaTime), 0);
			BackClouds.Rotate(0, -(BackCloudsMovement * deltaTime), 0);
		}
		else
		{
			FrontClouds.Rotate(0, FrontCloudsMovement * deltaTime, 0);
			BackClouds.Rotate(0, BackCloudsMovement * deltaTime, 0);
		}
		// The ship ignores ReverseMoveDirection and always turns opposite to unreversed clouds.
		if (IsShipActive)
		{
			Ship.Rotate(0, -(ShipMovement * deltaTime), 0);
		}
	}
	
	ValueToTween _frontCloudsTween;
	ValueToTween _backCloudsTween;
	float _initialBackCloudsMovement;
	float _initialFrontCloudsMovement;
	public void ChangeSpeed(float frontCloudsSpeed, float backCloudsSpeed, bool reverse) {
		// Dropping the callback stops a pending ResetDirection from an earlier ResetSpeed from
		// clearing the reverse flag set here.
		_frontCloudsTween.OnTweenComplete = null;
		ReverseMoveDirection = reverse;
		_frontCloudsTween.Stop();
		_backCloudsTween.Stop();
		_frontCloudsTween.Play(FrontCloudsMovement, frontCloudsSpeed, 0.5f, Easing.EaseType.EaseInOutQuad);
		_backCloudsTween.Play(BackCloudsMovement, backCloudsSpeed, 0.5f, Easing.EaseType.EaseInOutQuad);
	}
	
	public void ResetSpeed() {
		// Direction is restored only when the front tween ends, so the clouds slow down in the
		// reversed direction before flipping back.
		_frontCloudsTween.OnTweenComplete = ResetDirection;
		_frontCloudsTween.Stop();
		_backCloudsTween.Stop();
		_frontCloudsTween.Play(FrontCloudsMovement, _initialFrontCloudsMovement, 0.3f, Easing.EaseType.EaseInOutQuad);
		_backCloudsTween.Play(BackCloudsMovement, _initialBackCloudsMovement, 0.3f, Easing.EaseType.EaseInOutQuad);
	}
	
	private void ResetDirection () {
		ReverseMoveDirection = false;
	}		

	#region implemented abstract members of JellySingletonBase
	public override void Init ()
	{
	}
	#endregion
}
