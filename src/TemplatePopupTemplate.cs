/*
 * Root component of a spawned popup. It indexes its TemplatePopupElement children by ElementName,
 * answers the back button, plays optional fade animations, and on Close runs the registered close
 * handlers before destroying itself. IsOpenWithFadeIn is read in Start, so it must be set right
 * after instantiation to take effect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TemplatePopupTemplate : MonoBehaviour {
    private const float FADE_OUT_TIME = 0.25f;
    
    private RectTransform _rectTransform;
    private Dictionary<string, TemplatePopupElement> _elementById;
    private Animator _animator;

    public bool IsCloseByBackButton { get; set; }
    public bool IsOpenWithFadeIn { get; set; }
    public bool IsCloseWithFadeOut { get; set; }

    private event Action _onClose;

    public RectTransform RectTransform {
        get {
            return _rectTransform ?? (_rectTransform = GetComponent<RectTransform>());
        }
    }

    protected void Awake() {
        _animator = GetComponent<Animator>();

        // The matching unsubscribe is in OnDestroy, so a destroyed popup no longer receives
        // back-button events.
        if (JellySingletonHolder<AndroidInputManager, AndroidInputManager>.Instance != null)
            JellySingletonHolder<AndroidInputManager, AndroidInputManager>.Instance.OnClosePopup += OnBackButtonClosePopup;
    }

    protected void Start() {
        if (IsOpenWithFadeIn) {
            // Alpha is set to zero before the animation starts. This path needs a CanvasGroup and
            // an Animator with a FadeIn state.
            GetComponent<CanvasGroup>().alpha = 0;
            _animator.Play("FadeIn");
        }
    }

    private bool OnBackButtonClosePopup() {
        if (IsCloseByBackButton) {
            Close();
            return true;
        }
        return false;
    }

    void ForceCacheElements() {
        // Two children with the same ElementName throw, for example two unnamed elements whose
        // GameObject names are the same, because the name is the fallback. GetComponentsInChildren
        // skips inactive children, and the index is built once, so elements enabled or added later
        // are not found.
        _elementById = new Dictionary<string, TemplatePopupElement>();

        foreach (var c in GetComponentsInChildren<TemplatePopupElement>()) {
            if (_elementById.ContainsKey(c.ElementName)) {
                throw new Exception("Popup already contains element named " + c.ElementName);
            }
            _elementById[c.ElementName] = c;
        }
    }

    void CacheElementsIfUncached() {
        if (_elementById == null) {
            ForceCacheElements();
        }
    }

    public TemplatePopupElement GetElement(string name) {
        CacheElementsIfUncached();

        // An unknown name throws KeyNotFoundException here; TryGetElement returns null instead.
        return _elementById[name];
    }

    public TemplatePopupElement TryGetElement(string name) {
        CacheElementsIfUncached();

        TemplatePopupElement result;
        if (_elementById.TryGetValue(name, out result)) {
            return result;
        }

        return null;
    }

    public void RegisterOnClose(Action onClose) {
        _onClose += onClose;
    }

    public IEnumerable<TemplatePopupElement> GetElements() {
        CacheElementsIfUncached();

        return _elementById.Values;
    }

    public void Close() {
        StartCoroutine(InternalClose());
    }

    IEnumerator InternalClose() {
        if(IsCloseWithFadeOut) {
            _animator.Play("FadeOut");
            // The fixed 0.25 s wait must cover the FadeOut animation so the popup is not destroyed
            // mid-fade.
            yield return new WaitForSeconds(FADE_OUT_TIME);
        }

        if(JellySingletonHolder<AudioManager, AudioManager>.Instance != null)
            JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.UIClick);

        if (_onClose != null) {
            _onClose();
            // Handlers are cleared after they run, so a second Close before destruction does not
            // run them again.
            _onClose = null;
        }

        Destroy(gameObject);
    }

    protected void OnDestroy() {
        if (JellySingletonHolder<AndroidInputManager, AndroidInputManager>.Instance != null)
            JellySingletonHolder<AndroidInputManager, AndroidInputManager>.Instance.OnClosePopup -= OnBackButtonClosePopup;
    }
}
