/*
 * Drives a UI loading bar by tweening the fill RectTransform's width between zero and the width it
 * had at Start. Tween time is proportional to the share of the bar covered. Start hooks the
 * ValueToTween callbacks, records the original fill size and empties the bar at once.
 * UpdateProgress clamps its input to 0–1, stops any running tween, and then either sets the width
 * directly or tweens from the current width.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILoadingBar : MonoBehaviour {

	[SerializeField]
	private RectTransform _fill;

	[SerializeField]
	private Text _text;

	[SerializeField]
	private float _fullBarTweenTime = 5f;

	private ValueToTween _tween;

	private bool _isTweening;

	/// <summary>
	/// Read in Start before the bar is emptied, so it holds the full-bar width used to turn
	/// fractions into widths.
	/// </summary>
	private float _originalFillWidth;
	private float _originalFillHeight;

	private void Start()
    {
        _tween = GetComponent<ValueToTween>();

        _tween.OnValueChanged = delegate(float currentvalue) {
			UpdateFillWidth(currentvalue);
		};

        _tween.OnTweenComplete = delegate {
			// Cleared when a tween ends, so the next update does not need to stop anything.
			_isTweening = false;
		};

		_originalFillWidth = _fill.sizeDelta.x;
		_originalFillHeight = _fill.sizeDelta.y;

		UpdateProgress(0f, true);
	}

	public void UpdateText(string text)
    {
		// Text is always shown upper-cased.
		_text.text = text.ToUpper();
	}

	public void UpdateProgress(float clampedValue, bool immediate = false)
    {
		//////////////////////////////////////////////////////////////////////////
		/// If the progress bar is already tweening (filling up), overwrite current tween
		//////////////////////////////////////////////////////////////////////////
		if (_isTweening) {
			_tween.Stop ();
		}

		_isTweening = true;

		//////////////////////////////////////////////////////////////////////////
		/// Tween the new percentage value for the fill
		//////////////////////////////////////////////////////////////////////////
		clampedValue = Mathf.Clamp01 (clampedValue);

		float desiredWidth = Mathf.Lerp (0f, _originalFillWidth, clampedValue);

		if (immediate) {
			UpdateFillWidth (desiredWidth);
			return;
		}

		// Compares fractions rather than pixels, dividing the current width by the full width.
		float fillDifference = Mathf.Abs (clampedValue - _fill.sizeDelta.x / _originalFillWidth);

		// Example: with 5 s for a full bar, moving from 20% to 70% covers 0.5 and takes 2.5 s.
		float calculatedTime = (_fullBarTweenTime * fillDifference);

		_tween.Play (_fill.sizeDelta.x, desiredWidth, calculatedTime);
	}

	private void UpdateFillWidth(float width)
    {
		// Only the width changes. The height stays at the value recorded in Start.
		_fill.sizeDelta = new Vector2 (width, _originalFillHeight);
	}

}
