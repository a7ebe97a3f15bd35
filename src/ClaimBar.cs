/*
 * Shows the island gold store as a shader-cut bar and three text labels, fed by the
 * IslandCashCollector singleton. OnEnable pulls fresh data and paints it at once. It then
 * subscribes to the collector's amount, percentage and pirate-purchase events, which OnDisable
 * removes. Two ValueToTween components drive animated changes: the one on this object writes the
 * bar's _Cutoff value through SetBarPercentage, and the one on CurrentAmountText rewrites the
 * amount label on each step.
 */
using System;
using UnityEngine;
using Easing;
using Random = UnityEngine.Random;

[RequireComponent(typeof(ValueToTween))]
public class ClaimBar : MonoBehaviour
{
    public Renderer Mesh;

    public exSpriteFont GoldRateText;
    public exSpriteFont CurrentAmountText;
    public exSpriteFont GoldCapacityText;

    /// <summary>
    /// Floor for every _Cutoff value written here: with the default, a requested 0 or -1 shows as
    /// 0.05, and anything above 1 shows as 1.
    /// </summary>
    public float MinBarFill = 0.05f;

    private Material _material;
    private ValueToTween _barValueTween;
    private ValueToTween _textValueTween;

    private const string SHADER_CUTOFF_VARIABLE_NAME = "_Cutoff";

    private Action _onLerpCompleteCallback;

    private int _currentGoldAmount;

    private bool _isInit;

    private void Initialize()
    {
        // OnEnable runs on each activation, so this guard keeps the tween handlers from being
        // attached more than once.
        if (_isInit) return;
        _isInit = true;

        _material = Mesh.material;
        _barValueTween = GetComponent<ValueToTween>();
        _textValueTween = CurrentAmountText.GetComponent<ValueToTween>();

        _barValueTween.OnValueChanged += SetBarPercentage;
        _barValueTween.OnTweenComplete += OnBarTweenComplete;
        _textValueTween.OnValueChanged += OnTextValueChanged;
    }

    private void OnEnable()
    {
        Initialize();

        IslandCashCollector.Instance.UpdateGoldData();

        // Paints the current values before subscribing, so the bar is correct even if no event
        // fires soon.
        OnUpdateGoldAmount(IslandCashCollector.Instance.CurrentGoldAmount);
        SetBarPercentage(IslandCashCollector.Instance.GoldPercentage);

        IslandCashCollector.Instance.UpdateGoldAmount += OnUpdateGoldAmount;
        IslandCashCollector.Instance.UpdateGoldPercentage += SetBarPercentage;
        IslandCashCollector.Instance.PurchasedPirateSuccess += UpdateData;

        UpdateData();
    }

    private void OnDisable()
    {
        // Skips unsubscribing when the collector singleton no longer exists.
        if (IslandCashCollector.Instance == null) return;

        IslandCashCollector.Instance.UpdateGoldAmount -= OnUpdateGoldAmount;
        IslandCashCollector.Instance.UpdateGoldPercentage -= SetBarPercentage;
        IslandCashCollector.Instance.PurchasedPirateSuccess -= UpdateData;
    }

    private void SetBarPercentage(float percentage)
    {
        _material.SetFloat(SHADER_CUTOFF_VARIABLE_NAME, Mathf.Clamp(percentage, MinBarFill, 1f));
    }

    private void OnTextValueChanged(float currentValue)
    {
        // Tweened values are fractional, so 1234.6 is stored and shown as 1235; the stored value
        // lets a later tween start from what is on screen.
        _currentGoldAmount = Mathf.RoundToInt(currentValue);
        CurrentAmountText.text = string.Format("${0:n0}", _currentGoldAmount);
    }

    private void OnBarTweenComplete()
    {
        if (_onLerpCompleteCallback != null)
        {
            _onLerpCompleteCallback();
        }
    }

    public void UpdateData()
    {
        UpdateGoldRate();
        UpdateGoldCapacity();
    }

    private void UpdateGoldRate()
    {
        GoldRateText.text = string.Format("{0}/day",
            string.Format("${0:n0}", IslandCashCollector.Instance.GetTotalDailyGoldRate().ToString("N0")));
    }

    private void UpdateGoldCapacity()
    {
        GoldCapacityText.text = string.Format("${0:n0}",
            IslandCashCollector.Instance.GetGoldCapacity().ToString("N0"));
    }

    private void OnUpdateGoldAmount(int amount)
    {
        _currentGoldAmount = amount;
        CurrentAmountText.text = string.Format("${0:n0}", _currentGoldAmount.ToString("N0"));
    }

    public void TweenBarFillToAmount(float newPercentage, float lerpTime, Action callback = null)
    {
        // Only the latest callback is kept, so starting a new tween before the old one completes
        // drops the earlier callback.
        _onLerpCompleteCallback = callback;

        _barValueTween.Play(_material.GetFloat(SHADER_CUTOFF_VARIABLE_NAME),
            Mathf.Clamp(newPercentage, MinBarFill, 1f), lerpTime, EaseType.easeOutQuart);
    }

    public void TweenTextToAmount(int newCashAmount, float lerpTime, Action callback = null)
    {
        _textValueTween.Play(_currentGoldAmount, newCashAmount, lerpTime, EaseType.easeOutQuart);
    }

    public void TweenToZero(float lerpTime)
    {
        // Because of the MinBarFill clamp, the bar stops at 0.05 by default rather than empty,
        // while the text reaches $0.
        TweenBarFillToAmount(0f, lerpTime, null);
        TweenTextToAmount(0, lerpTime, null);
    }
}
