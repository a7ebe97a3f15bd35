/*
 * Animates a target transform between zero scale and FullScale to show or hide a GUI element. It
 * does this through a ScaleTween that Awake finds or adds on the target. Awake must run first,
 * because it picks the target, sets the starting scale and sets the visibility flag. Show and Hide
 * check that flag and ignore calls that would not change it.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(ScaleTween))]
public class GUIScaler : MonoBehaviour
{
    public bool IsHiddenOnStart = true;
    
    /// <summary>
    /// This is the scale Show tweens to, and the starting scale when IsHiddenOnStart is false. For
    /// example, (1,1,1) grows from (0,0,0) to normal size.
    /// </summary>
    public Vector3 FullScale;
    public Transform TargetTransform;
    
    public float ShowScaleTime = 1.0f;
    public float HideScaleTime = 1.0f;
    public Easing.EaseType ShowEase = Easing.EaseType.Out | Easing.EaseType.Bounce;
    public Easing.EaseType HideEase = Easing.EaseType.Out | Easing.EaseType.Bounce;

    public System.Action OnHide = null;

    public bool IsVisible { get; private set; }
    public bool IsShrinking { get; private set; }
    
    private Transform _target;
    private ScaleTween _tween;
    
    private void Awake()
    {
        if (TargetTransform == null)
        {
            _target = transform;
        }
        else
        {
            _target = TargetTransform;
        }

        // The tween is looked up on the target, which may be another object than the one carrying
        // the required ScaleTween; one is added to the target when it has none.
        _tween = _target.GetComponent<ScaleTween>();
        if (_tween == null)
        {
            _tween = _target.gameObject.AddComponent<ScaleTween>();
        }

        if (IsHiddenOnStart)
        {
            _target.localScale = new Vector3(0, 0, 0);
            IsVisible = false;
        }
        else
        {
            _target.localScale = FullScale;
            IsVisible = true;
        }
    }

    /// <summary>
    /// Because this is an iterator, its body runs only when the returned enumerator is advanced,
    /// for example by StartCoroutine. IsVisible turns true before the tween ends, and callback
    /// replaces any completion handler left on the tween.
    /// </summary>
    public IEnumerator Show(JellyTween.TweenCompleteHandler callback=null)
    {
        if (IsVisible) yield break;

        IsVisible = true;
        _tween.OnTweenComplete = callback;
        _tween.Play(FullScale, ShowScaleTime, ShowEase, 0f, false);
    }
    
    public void Hide()
    {
        if (!IsVisible) return;

        // On an inactive object the tween is skipped: the scale drops to zero at once and
        // completion runs immediately, so IsShrinking is never set.
        if (!this.gameObject.activeSelf)
        {
            this.transform.localScale = Vector3.zero;
            OnHideComplete();
            return;
        }

        IsShrinking = true;

        // When the tween completes, this handler clears both flags and then raises OnHide.
        _tween.OnTweenComplete = OnHideComplete;
        _tween.Play(new Vector3(0, 0, 0), HideScaleTime, HideEase, 0f, false);
    }

    private void OnHideComplete()
    {
        IsVisible = false;
        IsShrinking = false;
            
        if (OnHide != null)
        {
            OnHide();
        }
    }
}
