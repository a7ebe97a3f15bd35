using System;
using System.Collections;
using MideRel;
using UnityEngine;

/// <summary>
/// This class is the touchable/clickable floating spin bottle
/// which floats in the water and allows players to watch
/// ad for more spins after player has depleted his spins
/// </summary>
public class FloatingSpinBottle : JellySingleton<FloatingSpinBottle, FloatingSpinBottle>, ITouchable
{
	private MoveTween _positionTween;
	private Vector3 _sinkPosition;
	private Vector3 _floatPosition;

	public event Action OnFloatingBottleClicked;

	public ParticleSystem Ripples;
	public Easing.EaseType EaseType = Easing.EaseType.EaseInOutCubic;
	public float ShowHideTime = 2.0f;
	public float SinkAmount = 5;
	public Transform BottleTransform;
	private float _originalBottleScale;
	public float BottleScaleOnClick = 0.9f;
	private Easing.EaseType BottleClickEase = Easing.EaseType.EaseInOutQuad;
	public float ScaleTweenTime = 0.2f;
	private ScaleTween _scaleTween;

	public override void Init()
	{
		gameObject.SetActive(false);
		_positionTween = gameObject.AddComponent<MoveTween>();
		_scaleTween = gameObject.AddComponent<ScaleTween>();

		// The placed position is the floating spot. The bottle starts sunk SinkAmount below it and
		// hidden.
		_floatPosition = transform.localPosition;
		_sinkPosition = new Vector3(_floatPosition.x, _floatPosition.y - SinkAmount, _floatPosition.z);
		transform.localPosition = _sinkPosition;

		JellySingletonHolder<IWheel, Wheel>.Instance.OnFinishSpin += OnFinishSpin;
		JellySingletonHolder<TransitionManager, TransitionManager>.Instance.OnTransitionEnd += OnTransitionEnd;

		_originalBottleScale = transform.localScale.x;
	}

	private void OnTransitionEnd(TransitionManager.TransitionState transitionState)
	{
		if (transitionState == TransitionManager.TransitionState.Finished)
		{
			UpdateVisibility();
		}
	}

	private void OnFinishSpin(WheelSegmentEconomy resultEconomy)
	{
		switch (resultEconomy.EconomyType)
		{
			case WheelEconomyType.Cash:
			case WheelEconomyType.Spins:
			case WheelEconomyType.Shield:
				UpdateVisibility();
				break;
			case WheelEconomyType.Attack:
			case WheelEconomyType.Steal:
				break;
			default:
				// New economy types must be listed here, or finishing a spin throws.
				throw new ArgumentOutOfRangeException("spinResultType");
		}
	}

	private IEnumerator Show()
	{
		if (gameObject.activeSelf)
		{
			yield break;
		}

		gameObject.SetActive(true);

		// Waits a frame after activation so the tween component is running before Play is called.
		yield return new WaitForEndOfFrame();

		_positionTween.OnTweenComplete = OnTweenComplete;
		Ripples.Play();
		_positionTween.Play(_floatPosition, ShowHideTime, EaseType);
	}

	private void OnTweenComplete()
	{
	}

	public void Hide()
	{
		// An already sunk bottle ignores Hide, so OnSink does not run twice.
		if (!gameObject.activeSelf)
		{
			return;
		}

		Ripples.Stop();
		_positionTween.OnTweenComplete = OnSink;
		_positionTween.Play(_sinkPosition, ShowHideTime, EaseType);
	}

	/// <summary>
	/// The object is turned off only after sinking ends, so the sink stays visible.
	/// </summary>
	private void OnSink()
	{
		Ripples.Clear();
		_positionTween.OnTweenComplete = null;
		gameObject.SetActive(false);
	}

	public void OnTouch()
	{
		// Press shrinks the bottle and then scales it back to the size stored in Init.
		_scaleTween.OnTweenComplete = OnScaleTweenComplete;
		_scaleTween.Play(Vector3.one * BottleScaleOnClick, ScaleTweenTime, BottleClickEase);
	}

	private void OnScaleTweenComplete()
	{
		_scaleTween.OnTweenComplete = null;
		_scaleTween.Play(Vector3.one * _originalBottleScale, ScaleTweenTime, BottleClickEase);
	}

	public void OnRelease()
	{
		if (OnFloatingBottleClicked != null)
		{
			OnFloatingBottleClicked();
		}
	}

	public void UpdateVisibility()
	{
		Debugger.Log("\n\nSSA: Started checking bottle visibility\n\n", Debugger.LogLevelType.Log);

		// Players under 25 total spins keep the bottle as it is, neither shown nor hidden.
		if (JellySingletonHolder<ICKMClient, CKMClient>.Instance.LatestPlayerImage.TotalSpins < 25)
		{
			Debugger.Log("\n\nSSA: Player is still in the tutorial\n\n", Debugger.LogLevelType.Log);
			return;
		}

		string offersMinSpinsAmountStr = LoginResponseContainer.LoginResponse.
			GetDynamicParameterByName(DynamicParameterStrings.OFFERS_MIN_SPINS_AMOUNT, "-1");

		int offersMinSpinsAmount;
		bool parsed = int.TryParse(offersMinSpinsAmountStr, out offersMinSpinsAmount);

		// offersMinSpinsAmount default value is -1, because Backend always wants to be able
		// to set the value to 0, so they can disable the minimal spins amount and not the video offers in general
		if (!parsed || offersMinSpinsAmount < 0)
		{
			Debugger.Log("\n\nSSA: No minimal spin amount on the server!\n\n", Debugger.LogLevelType.Log);
			return;
		}

		if (!JellySingletonHolder<IncentiveManager, IncentiveManager>.Instance.IsVideosAvailable)
		{
			//This is there to combat the possible freeze on the spin wheel when RVInitSuccess callback is not called from the plugin. This callback marks availablity of rewarded videos. So we update the availability here again. Do not remove no matter how much it looks out of place! 
			Debugger.Log("\n\nSSA: No RVInitSuccess sent from plugin init, hiding bottle\n\n", Debugger.LogLevelType.Log);
			Hide();
			return;
		}

		//Spins amount larger than minimum spins configured on the server ==> video offers are not accessible
		if (JellySingletonHolder<ICKMClient, CKMClient>.Instance.LatestPlayerImage.Spins > offersMinSpinsAmount)
		{
			Debugger.Log("\n\nSSA: Player has more than minimal spins for a video\n\n", Debugger.LogLevelType.Log);
			Hide();
		}
		else
		{
			// Runs on GameManager because this object may be inactive, and inactive objects cannot
			// start coroutines.
			JellySingletonHolder<GameManager, GameManager>.Instance.StartCoroutine(Show());
		}
	}
}
