/*
 * Moves an intro cloud through its required MoveTween and, on Reset, stops the tween and returns
 * the cloud to the local position captured at Start.
 */
using UnityEngine;

using PirateKings;

[RequireComponent(typeof(MoveTween))]
public class IntroCloud : MonoBehaviour, IResetable {
	
	private MoveTween _moveTween;
	private Vector3 _initialPosition;
	
	void Start () {
	
		_moveTween = GetComponent<MoveTween>();
		_initialPosition = transform.localPosition;
	
	}
	
	public void Play() {	
		_moveTween.Play();
	}

	#region IResetable implementation
	
	public void Reset () {
		
		// _moveTween is still null if Reset runs before Start, so the stop is skipped.
		if(_moveTween != null)
			_moveTween.Stop();
		
		transform.localPosition = _initialPosition;
	
	}
	
	#endregion
}
