/*
 * Fades a glow material's alpha in or out with a ValueToTween, while Update scales the object by
 * the GlowPulse curve over accumulated time. Init runs lazily on the first visibility call. It
 * caches the renderer's material, its colour and the transform, and hooks the tween's value
 * callback. The component is enabled during a fade. After a fade-out completes it disables itself,
 * which also stops the pulse.
 */
using UnityEngine;

[RequireComponent (typeof (ValueToTween))]
public class HandleGlow : MonoBehaviour
{
	public AnimationCurve GlowPulse;

	private ValueToTween _handleGlowValueTween;
	private Material material;
	private bool _isInit;
	private float _pulseTime;
	private Color color;
    private Transform _transform;

	private void Init()
	{
		// Guards against running more than once, so the value handler is added a single time.
		if (_isInit) {
			return;
		}

		material = GetComponent<Renderer>().material;
        color = material.color;
        _transform = transform;
        _handleGlowValueTween = GetComponent<ValueToTween>();
        _handleGlowValueTween.OnValueChanged += OnHandleGlowValueChanged;

		_isInit = true;
	}

	private void Update()
	{
        _pulseTime += Time.deltaTime;
        // _pulseTime is never reset, so after the curve's last key the result follows the curve's
        // wrap mode.
        _transform.localScale = Vector3.one * GlowPulse.Evaluate (_pulseTime);
	}
    
    private void OnHandleGlowValueChanged(float currentValue)
    {
        color.a = currentValue;
        material.color = color;
    }

    public void SetHandleGlowVisibility(bool visible)
    {
        Init();
		float currentAlpha = material.color.a;
		// Nothing happens when the glow is already at the target, for example visible with alpha
		// already 1.
		if ((visible && currentAlpha >= 1f) || (!visible && currentAlpha <= 0f))
		{
			return;
		}
		enabled = true;
		if (!visible)
		{
			// Only a fade-out subscribes the handler that disables the component, and that handler
			// removes itself when it runs.
			_handleGlowValueTween.OnTweenComplete += OnTweenComplete;
		}
        // Starts from the current alpha over 0.3 s, so an interrupted fade continues from where it
        // stopped.
        _handleGlowValueTween.Play(currentAlpha, visible ? 1 : 0, 0.3f);
    }

    private void OnTweenComplete()
    {
        enabled = false;
        _handleGlowValueTween.OnTweenComplete -= OnTweenComplete;
    }
}
