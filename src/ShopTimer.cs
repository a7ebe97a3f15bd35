/*
 * Shows a sale countdown on a sprite-font label. Initialize subscribes to the TimeCounter's tick
 * and done events and records whether its Init succeeded. Show and Hide do nothing until that
 * succeeds. Each tick formats the remaining time in a long or a short style. At the end the label
 * shows an ending message and starts pulsing forever.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(TimeCounter))]
[RequireComponent(typeof(ScaleTween))]
[RequireComponent(typeof(exSpriteFont))]
public class ShopTimer : MonoBehaviour  
{
	public float BigScale = 1.1f;
	public float SmallScale = 1f;
	
	public float ShrinkEnlargeTime = 0.5f;
	public Easing.EaseType ShrinkEnlargeEase = Easing.EaseType.EaseInCubic;

	private ScaleTween _tween;
	private TimeCounter _timer;
	private exSpriteFont _text;
	private bool _isShortMode;
	private bool _timerDone;

	public bool IsInit { get; private set; }

	protected void Awake()
	{
		_timer = GetComponent<TimeCounter>();
		_text = GetComponent<exSpriteFont>();
		_tween = GetComponent<ScaleTween>();

		_text.text = string.Empty;

		_text.enabled = false;
	}

	public void Initialize(float saleTimeSeconds, bool shortMode = false)
	{		
		_timer.OnTimerTick += SetText;
		_timer.OnTimerDone += TimerDone;
		_isShortMode = shortMode;
		// IsInit takes the result of the timer's Init, which gates Show and Hide.
		IsInit = _timer.Init(saleTimeSeconds, 0f);
	}

	private void TimerDone()
	{
		// Ticking stops so the ending text stays; _timerDone also drops any tick that still
		// arrives.
		_timer.OnTimerTick -= SetText;
		_timerDone = true;

		if (_isShortMode)
		{
			_text.text = string.Format("Ending!");
			_text.Commit();
		}
		else
		{
			_text.text = string.Format("Sale ending...");
			_text.Commit();
		}
		// Starts the pulse loop: each finished tween swaps the callback, growing to BigScale, then
		// shrinking to SmallScale, and so on.
		OnShrinkComplete();
	}

	private void SetText(TimeSpan time)
	{
		if (_timerDone)
		{
			return;
		}

		string text = string.Empty;

		if (!_isShortMode)
		{
			if (time.Days > 0)
			{
				// Example: 1 day 2 h 3 min 4 s shows "Sale ends: 1d 02:03:04".
				text = string.Format(
					"Sale ends: {0}d {1:D2}:{2:D2}:{3:D2}",
					Math.Floor(time.TotalDays),
					time.Hours,
					time.Minutes,
					time.Seconds);
			}
			else
			{
				text = string.Format(
					"Sale ends: {0:D2}:{1:D2}:{2:D2}",
					time.Hours,
					time.Minutes,
					time.Seconds);
			}
		}
		else
		{
			// Short style drops fields as time runs down: 1 day 5 h gives "1d 05h", 90 s gives
			// "01:30", 45 s gives "45s".
			if (time.Days > 0)
			{
				text = string.Format(
					"{0}d {1:D2}h",
					Math.Floor(time.TotalDays),
					time.Hours);
			}
			else if (time.Hours > 0)
			{
				text = string.Format(
					"{0:D2}:{1:D2}:{2:D2}",
					time.Hours,
					time.Minutes,
					time.Seconds);
			}
			else if (time.Minutes > 0)
			{
				text = string.Format(
					"{0:D2}:{1:D2}",
					time.Minutes,
					time.Seconds);
			}
			else
			{
				text = string.Format(
					"{0:D2}s",
					time.Seconds);
			}

		}


		_text.text = text;
		_text.Commit();
	}

	private void OnEnlargeComplete()
	{
		_tween.OnTweenComplete = OnShrinkComplete;
		_tween.Play(Vector3.one * SmallScale, ShrinkEnlargeTime, ShrinkEnlargeEase);
	}

	private void OnShrinkComplete()
	{
		_tween.OnTweenComplete = OnEnlargeComplete;
		_tween.Play(Vector3.one * BigScale, ShrinkEnlargeTime, ShrinkEnlargeEase);
	}

	public void Show()
	{
		if (!IsInit)
		{
			return;
		}
		_text.enabled = true;
		// Runs the timer only after a successful Initialize; Hide pauses it and hides the label
		// again.
		_timer.Run();
	}

	public void Hide()
	{
		if (!IsInit)
		{
			return;
		}
		_text.enabled = false;
		_timer.Pause();
	}
}
