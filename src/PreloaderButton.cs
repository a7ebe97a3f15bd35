using UnityEngine;

/// <summary>
/// Basic press / release 2D button for preloader scene
/// </summary>
[RequireComponent(typeof(BoxCollider))]
public class PreloaderButton : MonoBehaviour 
{
	/// <summary>
	/// The GO to call with FunctionName on click
	/// </summary>
	public GameObject Target;
	public string FunctionName;
	
	public Camera Raycaster;

	public Transform Sprites;
	private Vector3 _originalSpriteScale;

	private bool _pressed;
	private bool _countingDown;

	private void Awake()
	{
		_originalSpriteScale = Sprites.localScale;
	}

	void Update () 
	{
		bool down = Input.GetMouseButtonDown(0);
		bool up = Input.GetMouseButtonUp(0);
		
		// check if a click even happened
		if (!down && !up || _countingDown)
		{
			return;
		}
		
		// raycast to see if collider was hit with correct raycaster
		RaycastHit hit;
		if (GetComponent<Collider>().Raycast(Raycaster.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity))
		{
			// A press only takes effect inside the collider. A release inside completes the click
			// only if the button was pressed first.
			if (down && !_pressed)
			{
				Pressed();
				return;
			}
			else if (_pressed)
			{
				Released();
				return;
			}
		}
	
		// if we pressed up, reset this button. completes when it enters the collider again later
		if (up)
		{
			_pressed = false;
			Sprites.localScale = _originalSpriteScale;
		}
	}

	/// <summary>
	/// called when the button is pressed into the collider
	/// </summary>
	private void Pressed()
	{
		_pressed = true;
		// The sprite shrinks to 90% while held and is always reset from the cached original scale.
		Sprites.localScale = _originalSpriteScale * 0.9f;
	}

	/// <summary>
	/// called when the button is released from the collider
	/// </summary>
	private void Released()
	{
		_pressed = false;
		Sprites.localScale = _originalSpriteScale;
		
		// if we have a connected target, call it
		if (Target != null && !string.IsNullOrEmpty(FunctionName))
		{
			Target.SendMessage(FunctionName);
		}
	}

	public void TimeOut(int time)
	{
		_countingDown = true;
	}
}
