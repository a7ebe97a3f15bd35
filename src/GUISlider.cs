/*
 * Slides a GUI object between its scene position and that position plus OutDistance using
 * MoveTween. A visibility flag makes repeated SlideIn or SlideOut calls do nothing. Awake records
 * the starting position, so the object must sit where it should appear when it wakes. SlideIn
 * activates this object first, and OnSlideOut deactivates it.
 */
using UnityEngine;

[RequireComponent(typeof(MoveTween))]
public class GUISlider : MonoBehaviour
{
    public GameObject TargetObject = null;
    private MoveTween _moveTween = null;
    
    private GameObject _target = null;
    
    private Vector3 _startPos;
    public Vector3 OutDistance;
    private Vector3 _outPos;
    
    public bool IsHiddenOnStart = true;
    public float SlideTime = 1.0f;
    public Easing.EaseType Ease = Easing.EaseType.Out | Easing.EaseType.Bounce;
    
    public bool IsVisible { get; private set; }

    private void Awake()
    {
        // If the GameManager singleton is not initialised, Awake stops here: no target, positions
        // or tween are stored, and IsVisible stays false.
        if (!JellySingletonHolder<GameManager,GameManager>.Instance.IsInit)
        {
            return;
        }
        
        _target = TargetObject == null ? gameObject : TargetObject;
        _startPos = _target.transform.localPosition;
        // For example, a start of (0, 0, 0) with OutDistance (0, -500, 0) gives a hidden position
        // of (0, -500, 0).
        _outPos = _startPos + OutDistance;
        
        _moveTween = GetComponent<MoveTween>();

        if (IsHiddenOnStart)
        {
            IsVisible = false;
            // Places the target at the off-screen position in local coordinates.
            _target.transform.localPosition = _outPos;
        }
        else
        {
            IsVisible = true;
        }
    }

    public void SlideIn(JellyTween.TweenCompleteHandler callback=null)
    {
        if (IsVisible)
        {
            return;
        }
        
        if (!this.gameObject.activeSelf)
        {
            this.gameObject.SetActive(true);
        }
        
        IsVisible = true;
        _moveTween.OnTweenComplete = callback;
        Vector3JellyTween.Play<MoveTween>(_target, _startPos, SlideTime, Ease, 0f, true);
    }
    
    public void SlideOut(bool animate = true)
    {
        if (!IsVisible)
        {
            return;
        }

        IsVisible = false;
        
        _moveTween.OnTweenComplete = OnSlideOut;
        // With animate false, a duration of 0 is passed instead of SlideTime.
        Vector3JellyTween.Play<MoveTween>(_target, _outPos, animate ? SlideTime : 0f, Ease, 0f, true);
    }

    /// <summary>
    /// Virtual, so a subclass can replace what happens once a slide out completes.
    /// </summary>
    protected virtual void OnSlideOut()
    {
        gameObject.SetActive(false);
    }
}
