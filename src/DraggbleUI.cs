/*
 * Slides a panel between a closed and an open local position, horizontally or vertically, driven
 * by drags, taps and a ValueToTween. OnTouch records the press, then Update maps pointer movement
 * to a 0–1 progress each frame until release. On release, a quick tap on the panel's own collider
 * toggles it, and anything else snaps it open when progress is at least 0.4, else closed. Tween
 * values come back through OnValueChanged into UpdateSlide, which moves the transform, reports the
 * progress change and, at 0 or 1, sets IsOpen, raises OnSlideFinish and stops the tween.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(ValueToTween))]
[RequireComponent(typeof(BoxCollider))]
public class DraggbleUI : MonoBehaviour, ITouchable
{
    public bool IsVerticalDrag = false;

    public tk2dSprite LargestSprite;
    /// <summary>
    /// Used only for vertical panels, in Awake.
    /// </summary>
    public float MinOffset = 0;
    public float SlideTime = 0.5f;
    /// <summary>
    /// A release at most this many seconds after the press counts as a tap.
    /// </summary>
    public float MaxTapTime = 0.5f;
    public Easing.EaseType EaseType = Easing.EaseType.EaseOutCirc;

    public float MaxExpansionTarget
    {
        get { return _maxExpansionTarget; }
    }
    public bool IsOpen { get; private set; }

    /// <summary>
    /// Always within 0..1; 0 is the closed position and 1 the open one.
    /// </summary>
    public float CurrentSlideProgress { get; private set; }

    //share to parent
    public System.Action<bool> OnSlideFinish;

    //share to parent
    public System.Action<float> OnUpdateSlide;

    private BoxCollider _bookmarkCollider;

    private float _clickStartXScreenPos;

    private float _clickTime;
    private Vector3 _closedPos;
    private bool _isClicking;
    private float _clickStartPos;
    /// <summary>
    /// Pointer travel that Update treats as the full slide range.
    /// </summary>
    private float _maxExpansionTarget;
    private Vector3 _openPos;
    private ValueToTween _valueToTween;

    /// <summary>
    /// Response to touched input
    /// </summary>
    public void OnTouch()
    {
        if (!enabled)
        {
            return;
        }

        _clickTime = Time.time;
        _isClicking = true;
        // Only the axis matching IsVerticalDrag is tracked.
        _clickStartPos = IsVerticalDrag ? Input.mousePosition.y : Input.mousePosition.x;
    }

    /// <summary>
    /// Response to touch release
    /// </summary>
    public void OnRelease()
    {

    }

    protected virtual void Awake()
    {

        _bookmarkCollider = GetComponent<BoxCollider>();
        _valueToTween = GetComponent<ValueToTween>();
        _valueToTween.OnValueChanged += OnValueChanged;
        if (IsVerticalDrag)
        {

            // Converts native-resolution units to screen pixels; for example, screen height 1536
            // with native height 768 gives 2.
            float heightMul = (float)Screen.height /
                (float)tk2dCamera.Instance.nativeResolutionHeight;

            var minOffset = 0f;
            // The open y becomes -MinOffset only when the screen height left after MinOffset is
            // less than the largest sprite's height; otherwise the panel opens at y 0.
            if (MinOffset > 0)
            {
                if (tk2dCamera.Instance.ScreenExtents.height - MinOffset < LargestSprite.GetBounds().size.y)
                {
                    minOffset = -MinOffset;
                }
            }

            _closedPos = transform.localPosition;
            _openPos = new Vector3(_closedPos.x, minOffset, _closedPos.z);
            // Sprite height plus either that negative offset or minus twice the collider height,
            // in pixels; for example, sprite 400, collider 50, no offset, heightMul 2 gives (400 -
            // 100) * 2 = 600.
            _maxExpansionTarget = (LargestSprite.GetBounds().size.y + (minOffset != 0 ? minOffset : _bookmarkCollider.size.y * -2)) *
                heightMul;
        }
        else
        {
            // When closed, only a strip as wide as the collider stays in view; for example, sprite
            // 300 and collider 40 give closed x -260, open x 0 and a range of 260.
            _closedPos = new Vector3(-(LargestSprite.GetBounds().size.x - _bookmarkCollider.size.x), transform.localPosition.y, transform.localPosition.z);
            _openPos = new Vector3(0, _closedPos.y, _closedPos.z);
            _maxExpansionTarget = LargestSprite.GetBounds().size.x - _bookmarkCollider.size.x;
        }
    }

    private void Update()
    {
        if (!_isClicking)
        {
            return;
        }

        // Any release ends the drag, whatever the outcome.
        if (Input.GetMouseButtonUp(0))
        {
            if (Time.time - _clickTime <= MaxTapTime)
            {
                GameObject target = MouseHelper.GetRaycastHitGameObject(Input.mousePosition, tk2dCamera.Instance.GetComponent<Camera>());
                JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.UIClick);
                if (target != null && target.GetComponent<Collider>() == _bookmarkCollider)
                {
                    Slide();
                }
                else
                {
                    // A tap that misses this panel's collider snaps the panel to the nearer end.
                    CompleteSlide();
                }
            }
            else
            {
                CompleteSlide();
            }

            _isClicking = false;
            return;
        }

        float mousePos = IsVerticalDrag ? Input.mousePosition.y : Input.mousePosition.x;
        if (IsOpen)
        {
            // Progress is measured back from fully open; with start 500 and range 600, no movement
            // gives 1 and moving down 600 gives 0. The false argument keeps IsOpen and
            // OnSlideFinish unchanged during the drag.
            UpdateSlide((mousePos + (_maxExpansionTarget - _clickStartPos)) /
                        _maxExpansionTarget, false);
        }
        else
        {
            // Progress grows from the press point toward the range; for example, start 100, range
            // 600, pointer at 350 gives 250 / 500 = 0.5.
            UpdateSlide((mousePos - _clickStartPos) /
                        (_maxExpansionTarget - _clickStartPos), false);
        }
    }

    private void CompleteSlide()
    {
        // Releasing at 40% or more finishes opening; below that the panel slides back closed.
        if (CurrentSlideProgress >= 0.4f)
        {
            Slide(true);
        }
        else
        {
            Slide(false);
        }
    }

    private void OnValueChanged(float currentValue)
    {
        UpdateSlide(currentValue, true);
    }

    public void UpdateSlide(float newSlideValue, bool updateState = true)
    {
        newSlideValue = Mathf.Clamp01(newSlideValue);

        // Taken before CurrentSlideProgress is overwritten, so listeners get the step; moving from
        // 0.3 to 0.5 reports 0.2.
        float change = newSlideValue - CurrentSlideProgress;

        transform.localPosition = Vector3.Lerp(_closedPos,
                                               _openPos,
                                               newSlideValue);
        CurrentSlideProgress = newSlideValue;

        if (OnUpdateSlide != null)
        {
            OnUpdateSlide(change);
        }

        // Drag updates pass false, so only tween-driven values can settle the state and stop the
        // tween.
        if (updateState)
        {
            if (newSlideValue <= 0)
            {
                IsOpen = false;

                if (OnSlideFinish != null)
                {
                    OnSlideFinish(false);
                }

                _valueToTween.Stop();
            }
            else if (newSlideValue >= 1)
            {
                IsOpen = true;

                if (OnSlideFinish != null)
                {
                    OnSlideFinish(true);
                }

                _valueToTween.Stop();
            }
        }
    }

    public void Slide(bool isOpen)
    {
        if (!isOpen)
        {
            _valueToTween.Play(CurrentSlideProgress, 0f, SlideTime, EaseType);
        }
        else
        {
            _valueToTween.Play(CurrentSlideProgress, 1f, SlideTime, EaseType);
        }

        // IsOpen is set to the target as soon as the tween starts, before the panel arrives;
        // UpdateSlide sets it again at the end.
        IsOpen = isOpen;
    }

    public void Slide()
    {
        // Toggles against the last requested target, not the current position.
        Slide(!IsOpen);
    }

    public void SlideOpen()
    {
        Slide(true);
    }

    public IEnumerator WaitSlideClose()
    {
        Slide(false);
        // Waits SlideTime seconds, the tween's duration, rather than watching the tween itself.
        yield return new WaitForSeconds(SlideTime);
    }

    public IEnumerator WaitSlideOpen()
    {
        Slide(true);
        yield return new WaitForSeconds(SlideTime);
    }
}
