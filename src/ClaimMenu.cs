/*
 * Slides the claim panel, a ClaimBar and a claim button, in and out along local Y and keeps the
 * button's state in step with IslandCashCollector. Start waits until the collector has run its own
 * Start. If the collector is disabled it deactivates the panel; otherwise it runs Initialize,
 * which records the hidden Y and hooks the position tween. Show and Hide play that tween between
 * the hidden and visible Y. Showing subscribes to the collector's events, and the end of a hide
 * unsubscribes them.
 */
using System.Collections;
using UnityEngine;
using Easing;

[RequireComponent(typeof(ValueToTween))]
public class ClaimMenu : JellySingleton<ClaimMenu, ClaimMenu>
{
    public ClaimBar ClaimBar;
    public DynamicButton ClaimButton;

    public float TweenTime = 1.0f;


    public float VisiblePositionY;

    private ScaleAnimation _claimButtonScaleAnimation;

    private float _initialPositionY;

    private bool _isInit;

    private Transform _transform;
    private ValueToTween _valueTween;

    private IEnumerator Start()
    {
        // Polls once per frame, so the IsEnabled check and the data below read a collector that
        // has finished its own setup.
        while (!IslandCashCollector.Instance.RanStart)
        {
            yield return new WaitForEndOfFrame();
        }

        if (!IslandCashCollector.Instance.IsEnabled)
        {
            gameObject.SetActive(false);
            yield break;
        }

        _claimButtonScaleAnimation = ClaimButton.GetComponent<ScaleAnimation>();

        Initialize();
    }

    private void Initialize()
    {
        if (_isInit) return;
        _isInit = true;

        _transform = transform;
        _valueTween = GetComponent<ValueToTween>();

        _valueTween.OnValueChanged += OnValueChanged;

        // The Y the panel has at setup is treated as the hidden position: Show starts from it and
        // Hide returns to it.
        _initialPositionY = _transform.localPosition.y;

        ClaimBar.UpdateData();
    }

    private void OnChangedLockState(bool isLocked)
    {
        // Either event can enable the button, but both require the collector to be unlocked and to
        // report that a claim is possible.
        SetButtonActivity(!isLocked && IslandCashCollector.Instance.CanClaim);
    }

    private void OnGoldPassedClaimThreshold(bool passedThreshold)
    {
        SetButtonActivity(passedThreshold && !IslandCashCollector.Instance.IsLocked);
    }

    private void OnValueChanged(float currentValue)
    {
        _transform.SetPositionY(currentValue, true);
    }

    private void OnPressClaimButton()
    {
        if (!IslandCashCollector.Instance.IsEnabled) return;

        if (IslandCashCollector.Instance.IsLocked) return;

        // Attempt at preventing multi-tap cash craziness
        ClaimButton.GetComponent<Collider>().enabled = false;
        // The collider comes back through ShowClaimSuccess or ResetClaimButton, and the scale
        // animation through ResetClaimButton or OnGoldPercentageChanged.
        _claimButtonScaleAnimation.enabled = false;

        IslandCashCollector.Instance.ClaimGold();
    }

    public void ShowClaimSuccess(float animationLength)
    {
        ClaimButton.GetComponent<Collider>().enabled = true;
        ClaimBar.UpdateData();
        ClaimBar.TweenToZero(animationLength);
    }

    private void SetButtonActivity(bool isActive)
    {
        ClaimButton.GetComponent<Collider>().enabled = isActive;

        ClaimButton.ChangeVisual(isActive
            ? DynamicButton.ButtonColor.Green
            : DynamicButton.ButtonColor.Grey);
    }

    public override void Init()
    {
    }

    public IEnumerator Show()
    {
        if (!IslandCashCollector.Instance.IsEnabled) yield break;
        if (IslandCashCollector.Instance.IsLocked) yield break;

        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
            // A newly activated panel gets until the end of the frame before its children are
            // switched on and the slide starts.
            yield return new WaitForEndOfFrame();
        }

        SetActivity(true);

        // Clearing the completion handler stops a Hide still in progress from deactivating the
        // panel when this slide ends.
        _valueTween.OnTweenComplete = null;
        _valueTween.Play(_initialPositionY, VisiblePositionY, TweenTime, EaseType.easeInOutQuad, 0f, true);
    }

    public void Hide()
    {
        if (!IslandCashCollector.Instance.IsEnabled) return;
        if (!gameObject.activeSelf) return;

        // OnHid runs when the slide out completes; it switches off the bar and button and drops
        // the event subscriptions made in Show.
        _valueTween.OnTweenComplete = OnHid;
        _valueTween.Play(VisiblePositionY, _initialPositionY, TweenTime, EaseType.easeInOutQuad, 0f, true);
    }

    private void OnHid()
    {
        SetActivity(false);
    }

    private void SetActivity(bool isEnabled)
    {
        ClaimBar.gameObject.SetActive(isEnabled);
        ClaimButton.gameObject.SetActive(isEnabled);

        if (isEnabled)
        {
            IslandCashCollector.Instance.UpdateGoldPercentage += OnGoldPercentageChanged;
            IslandCashCollector.Instance.GoldPassedClaimThreshold += OnGoldPassedClaimThreshold;
            IslandCashCollector.Instance.ChangedLockState += OnChangedLockState;
        }
        else
        {
            IslandCashCollector.Instance.UpdateGoldPercentage -= OnGoldPercentageChanged;
            IslandCashCollector.Instance.GoldPassedClaimThreshold -= OnGoldPassedClaimThreshold;
            IslandCashCollector.Instance.ChangedLockState -= OnChangedLockState;
        }
    }

    private void OnGoldPercentageChanged(float f)
    {
        // The button pulses only while the store is full, for example at a percentage of 1.0 but
        // not at 0.99.
        _claimButtonScaleAnimation.enabled = f >= 1f;
    }

    public void ResetClaimButton()
    {
        ClaimButton.GetComponent<Collider>().enabled = true;
        _claimButtonScaleAnimation.enabled = true;
    }
}
