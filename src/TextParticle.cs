/*
 * One pooled floating text item driven by a TextParticleSystem. Awake adds a ValueToTween, hooks
 * its value and completion events, and hides the object. Play copies the owner's text, resets the
 * position, picks the easing function, shows the object and tweens from 0 to 1 over the owner's
 * LifeTime. Each tween value sets position, scale and colour from the owner's curves, which are
 * read live on every tick, and completion hides the object again.
 */
using UnityEngine;

public class TextParticle : MonoBehaviour
{
    private TextParticleSystem _owner;
    private ValueToTween _timeTween;
    private exSpriteFont _font;
    private Transform _transform;
    private Color _strokeColor;
    private Easing.EasingFunction _movementEasingFunction;

    void Awake()
    {
        _timeTween = gameObject.AddComponent<ValueToTween>();
        _timeTween.OnValueChanged += OnTweenTimeChanged;
        _timeTween.OnTweenComplete += OnTweenComplete;
        _font = gameObject.GetComponent<exSpriteFont>();
        _transform = transform;
        gameObject.SetActive(false);
    }

    private void OnTweenComplete()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Only movement uses the eased value clamped to 0..1; scale and colour use the raw tween
    /// value. With linear curves, TargetDelta (0, 50) and an eased value of 0.5, y is 25. The
    /// outline keeps its RGB and only takes the fill's alpha.
    /// </summary>
    private void OnTweenTimeChanged(float currentValue)
    {
        float normalValue = Mathf.Clamp01(_movementEasingFunction(0, 1, currentValue));
    
        _transform.localPosition = new Vector3(_owner.XMovementOverTime.Evaluate(normalValue) * _owner.TargetDelta.x, _owner.YMovementOverTime.Evaluate(normalValue) * _owner.TargetDelta.y, _transform.localPosition.z);
        _font.scale = _owner.TargetScale * _owner.ScaleCurve.Evaluate(currentValue);
       
        Color currentColor = Color.Lerp(_owner.FromColor, _owner.ToColor, _owner.ColorChange.Evaluate(currentValue));
        _font.topColor = _font.botColor = currentColor;

        _strokeColor.a = currentColor.a;
        _font.outlineColor = _strokeColor;
    }

    public void Play(TextParticleSystem owner)
    {
        _font.text = owner.ParticleText;
        _font.Commit();

        _owner = owner;
        transform.localPosition = Vector3.zero;
        // The outline colour read here supplies the RGB that every tick keeps.
        _strokeColor = _font.outlineColor;

        Easing.EasingFunctions.GetEasingFunction(owner.MovementEase, out _movementEasingFunction);

        gameObject.SetActive(true);
        _timeTween.Play(0, 1, owner.LifeTime, Easing.EaseType.Circular);
        // Applies the value-0 state at once, so the first frame shows the start pose.
        OnTweenTimeChanged(0);

    }
}
