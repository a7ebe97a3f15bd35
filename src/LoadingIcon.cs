/*
 * A spinning loading indicator that can be shown at its initial spot or moved under another
 * parent, with an optional percentage label. Init records the original parent and position and
 * starts hidden; Hide returns the icon to that parent.
 */
using UnityEngine;

public class LoadingIcon : JellySingleton<LoadingIcon, LoadingIcon>
{
	public exSpriteFont PercentageText;
	public Transform Icon;
	public float RotationSpeed = 5.0f;

	private GameObject _percentageGO;
	private int _previousPercent = -1;

	private Transform _initialParent;
	private Vector3 _initialPosition;

	public override void Init()
	{
		_initialParent = transform.parent;
		_initialPosition = transform.localPosition;

		Icon.GetComponent<Renderer>().enabled = true;

		gameObject.SetActive(false);

		_percentageGO = PercentageText.gameObject;
	}

	void Update () 
	{
		// Spins about Z at RotationSpeed degrees per second, independent of frame rate.
		Icon.Rotate(0.0f,0.0f, RotationSpeed * Time.deltaTime);
	}

	public void Show()
	{
		Show(_initialPosition, true, _initialParent);
	}

	public void Show(Vector3 position, bool localPosition = false, Transform parent = null)
	{
		// Resetting to -1 makes the first ShowPercent after each Show redraw, even for the same
		// value.
		_previousPercent = -1;
		PercentageText.gameObject.SetActive(false);

		if (parent != null)
		{
			transform.parent = parent;
		}

		if (localPosition)
		{
			transform.localPosition = position;
		}
		else
		{
			transform.position = position;
		}

		gameObject.SetActive(true);
	}

	public void ShowPercent(float percent)
	{
		// Truncates, so 0.999 shows 99%; unchanged values skip the text rebuild.
		var intPercent = (int) (percent*100f);

		if (_previousPercent == intPercent)
		{
			return;
		}

		if (!_percentageGO.activeSelf)
		{
			_percentageGO.SetActive(true);
		}

		PercentageText.text = string.Format("{0}%", intPercent);
		PercentageText.Commit();

		_previousPercent = intPercent;
	}

	public void Hide()
	{
		gameObject.SetActive(false);
		// Only the parent is restored; the next Show sets the position again.
		transform.parent = _initialParent;
	}
}
