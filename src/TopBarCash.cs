/*
 * Shows the player's cash as formatted sprite-font text and can roll it to a new value. UpdateCash
 * either sets the number at once or splits the change into MaxSteps equal, rounded jumps, with the
 * leftover applied first. Two repeating invokes then count the steps and pulse the text size until
 * StopCountingCashAnimation cancels both and restores size and colour. Start must run first,
 * because it caches the text box and its starting colours.
 */
using UnityEngine;

public class TopBarCash : MonoBehaviour
{
    public int MaxSteps = 25;
    public int CashUpdateInterval = 1;

    public float CashTextExpansion;

    public Color StealTopColor;
    public Color StealBotColor;
    public Color StealOutlineColor;

    private float _interval;
    private exSpriteFont _textBox;

    private int _currentCash;
    private int _jumpValue;
    private int _remainder;
    private int _stepsLeft;
    private bool _topMenuScaledUp;

    private Color _initialTopColor;
    private Color _initialBotColor;
    private Color _initialOutlineColor;
    private bool _changedColor;

    private void Start()
    {
        // With the defaults this is 1 / 25 = 0.04 s per step, so a full roll lasts about one
        // second.
        _interval = (float)CashUpdateInterval / (float)MaxSteps;
        _textBox = GetComponent<exSpriteFont>();

        // These colours are kept so SetCashColor(false) can put the text back after the steal
        // colours were shown.
        _initialBotColor = _textBox.botColor;
        _initialTopColor = _textBox.topColor;
        _initialOutlineColor = _textBox.outlineColor;
    }

    public void Shake()
    {
        GetComponent<Shaker>().Shake(8f, 0.5f);
    }

    public void UpdateCash(int newCashValue, bool animate = false, bool wasStolen = false)
    {
        // If the caller does not want to use the animation, then just set the new cash to it
        if (!animate)
        {
            // Cancel all existing invokes to deactivate the cash roll.
            CancelInvoke();
            _currentCash = newCashValue;
            UpdateTextBox(newCashValue);
            SetCashColor(false);
            return;
        }

        // Example: rolling from 1,000 to 3,600 gives d = 2,600 and cashPerStep = 104. Log10 floors
        // to 2, so truncate = 100 and each jump is 100. That leaves a remainder of 2,600 - 2,500 =
        // 100, which is added at once before counting starts.
        var d = newCashValue - _currentCash;

        var cashPerStep = Mathf.Round((float) d/(float) MaxSteps);

        var log = Mathf.FloorToInt(Mathf.Log10(cashPerStep));
        var truncate = Mathf.Max(1, Mathf.FloorToInt(Mathf.Pow(10, log)));

        _jumpValue = Mathf.RoundToInt(cashPerStep/truncate)*truncate;
        _remainder = d - _jumpValue*MaxSteps;

        _currentCash += _remainder;

        UpdateTextBox(_currentCash);

        // CountNextStep counts this down and ends the roll when it reaches zero.
        _stepsLeft = MaxSteps;

        SetCashColor(wasStolen);

        InvokeRepeating("ScaleTopMenuCash", 0.05f, 0.05f);
        InvokeRepeating("CountNextStep", _interval, _interval);
    }

    private void SetCashColor(bool stolen)
    {
        // Recording this lets the end of a roll reset the colours only when the steal colours were
        // applied.
        _changedColor = stolen;
        if (stolen)
        {
            _textBox.topColor = StealTopColor;
            _textBox.botColor = StealBotColor;
            _textBox.outlineColor = StealOutlineColor;
        }
        else
        {
            _textBox.botColor = _initialBotColor;
            _textBox.topColor = _initialTopColor;
            _textBox.outlineColor = _initialOutlineColor;
        }
    }

    private void CountNextStep()
    {
        _currentCash += _jumpValue;
        UpdateTextBox(_currentCash);
        _stepsLeft--;

        if (_stepsLeft == 0)
            StopCountingCashAnimation();
    }

    private void UpdateTextBox(int cashAmount)
    {
        // N0 adds group separators for the current culture and drops decimals, for example 1234567
        // shows as 1,234,567 in an English culture.
        var text = string.Format("{0}", cashAmount.ToString("N0"));

        _textBox.text = text;
        _textBox.Commit();
    }

    private void ScaleTopMenuCash()
    {
        // Runs every 0.05 s during a roll and flips between normal size and CashTextExpansion
        // times normal, so the number pulses.
        _textBox.scale = _topMenuScaledUp ? Vector2.one : Vector2.one*CashTextExpansion;

        _topMenuScaledUp = !_topMenuScaledUp;
    }

    private void StopCountingCashAnimation()
    {
        // Reset the size
        _textBox.scale = Vector2.one;

        // Reset the color
        if(_changedColor)
            SetCashColor(false);

        // Kill the invokes
        CancelInvoke("CountNextStep");
        CancelInvoke("ScaleTopMenuCash");
    }
}
