/*
 * Press-feedback button: OnTouch tweens a 0-to-1 value that shrinks the sprite toward TargetScale
 * and tints it toward PressedColor, releasing the mouse anywhere plays it back, and OnRelease
 * calls Function on Receiver by name after ScaleTime.
 */
using UnityEngine;

[RequireComponent(typeof(ValueToTween))]
public class SideMenuButton : MonoBehaviour, ITouchable {
	public float TargetScale = 0.9f;
	public float ScaleTime = 0.05f;
	public Color PressedColor = Color.white;
	public GameObject Receiver;
	public string Function;
	
	private bool _isPressed;
	private tk2dSprite _sprite;
	private Vector3 _targetScaleVector;
	private ValueToTween _valueToTween;
	
	// Use this for initialization
	void Start () {
		_sprite = GetComponent<tk2dSprite>();
		_valueToTween = GetComponent<ValueToTween>();
		_valueToTween.OnValueChanged += OnValueChanged;
		_valueToTween.OnTweenComplete += OnTweenComplete;
		
		_targetScaleVector = Vector3.one * TargetScale;
	}
	
	private void OnValueChanged(float currentValue) {
		// For example, with TargetScale 0.9 a tween value of 0.5 gives scale 0.95 and a colour
		// halfway between white and PressedColor.
		_sprite.scale = Vector3.Lerp(Vector3.one, _targetScaleVector, currentValue);
		_sprite.color = Color.Lerp(Color.white, PressedColor, currentValue);
	}
	
	private void OnTweenComplete() {
	}
	
	void Update() {
		// Polling the mouse here restores the button even when the release happens off the button.
		if(_isPressed && Input.GetMouseButtonUp(0)) {
			_isPressed = false;
			_valueToTween.Play(1, 0, ScaleTime, Easing.EaseType.InExpo);
		}
	}
	
	public void OnTouch () {
		_isPressed = true;
		_valueToTween.Play(0, 1, ScaleTime, Easing.EaseType.InExpo);
	}
	
	public void OnRelease () {
		// Invoke finds the method by its string name, so renaming SendMessage breaks the delayed
		// call; the delay lets the press animation finish first.
		Invoke("SendMessage", ScaleTime);
	}
	
	private void SendMessage() {
		if(Receiver != null && !string.IsNullOrEmpty(Function)) {
			Receiver.SendMessage(Function);
		}
	}
}
