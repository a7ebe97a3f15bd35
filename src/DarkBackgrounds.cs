/*
 * Manages three fading backgrounds (map, popup, black) as a singleton, keyed by type in a
 * dictionary built in Start. Show activates the root and fades a background in, counting each
 * request per type; Close lowers that count and fades out only when it reaches zero, so repeated
 * shows of one type need matching closes. Close waits for any running fade-in through the shared
 * _fadingIn flag. Touches on any background are raised through BackgroundTouched, and on web
 * builds every background sprite is rescaled to WebScale.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MideRel.Coroutines.Yields.ConcereteYields;
using PirateKings.Managers.Helpers;
using UnityEngine;

public class DarkBackgrounds : JellySingleton<DarkBackgrounds, DarkBackgrounds>
{
    // #region Events, Properties + Fields

    public event Action BackgroundTouched;

    /// <summary>
    /// Replaces each background sprite's scale, but only on web builds.
    /// </summary>
    public Vector3 WebScale = new Vector3(9f, 5.15f, 1f);

    [SerializeField]
    private GUIFader _mapBackground;

    [SerializeField]
    private GUIFader _popupBackground;

    [SerializeField]
    private GUIFader _blackBackground;

    /// <summary>
    /// Set by ShowCoro and cleared by InnerClose, so a Close between Show and the fade start
    /// cancels that fade-in.
    /// </summary>
    private bool _isOpening;

    /// <summary>
    /// Shared by all background types: true from the start of a fade-in until its completion
    /// callback clears it.
    /// </summary>
    private bool _fadingIn;

    public bool IsVisible
    {
        get
        {
            // Reads the dictionary built in Start, so this needs Start to have run.
            foreach (GUIFader background in _backgrounds.Values) {
                if (background.gameObject.activeSelf)
                    return true;
            }

            return false;
        }
    }

    public enum BackgroundType
    {
        MapBackground,
        PopupBackground,
        BlackBackground,
    }

    private IDictionary<BackgroundType, GUIFader> _backgrounds;

    /// <summary>
    /// Per-type open count. For example, Show, Show, Close leaves 1, so that background stays
    /// visible until one more Close.
    /// </summary>
    private IDictionary<BackgroundType, int> _backgroundsCallCount = new Dictionary<BackgroundType, int>();

    private void OnBackgroundTouched()
    {
        if (BackgroundTouched != null)
            BackgroundTouched();
    }

    // #endregion

    // #region Methods

    protected void Start()
    {
        // The root stays hidden until the first Show.
        gameObject.SetActive(false);
        _backgrounds = new Dictionary<BackgroundType, GUIFader> {
            { BackgroundType.MapBackground, _mapBackground },
            { BackgroundType.PopupBackground, _popupBackground },
            { BackgroundType.BlackBackground, _blackBackground }
        };

        InitBackgroundCallCounters();
        ChangeBackgroundsScaleIfWeb();
        SubscribeOnBackgroundEvents();
    }

    private void InitBackgroundCallCounters()
    {
        foreach (var backgroundType in _backgrounds.Keys) {
            _backgroundsCallCount[backgroundType] = 0;
        }
    }

    private void ChangeBackgroundsScaleIfWeb()
    {
        if (RuntimePlatformHelper.IsWeb) {
            foreach (var background in _backgrounds.Values) {
                tk2dSprite fadingSprite = background.GetComponent<tk2dSprite>();
                fadingSprite.scale = WebScale;
            }
        }
    }

    private void SubscribeOnBackgroundEvents()
    {
        foreach (GUIFader background in _backgrounds.Values) {
            // Removing before adding keeps a single subscription per background even if this runs
            // more than once.
            background.Touched -= OnBackgroundTouched;
            background.Touched += OnBackgroundTouched;
        }
    }

    public void Show(BackgroundType backgroundType)
    {
        // Activated before StartCoroutine, because Unity cannot start a coroutine on an inactive
        // object.
        if (!gameObject.activeSelf) {
            gameObject.SetActive(true);
        }

        StartCoroutine(ShowCoro(backgroundType));
    }

    private IEnumerator ShowCoro(BackgroundType backgroundType)
    {
        _isOpening = true;
        if (!gameObject.activeSelf) {
            gameObject.SetActive(true);
            yield return new WaitForEndOfFrame();
        }

        // The body runs at most once and breaks after the fade; it is skipped entirely if a Close
        // has already cleared _isOpening.
        while (_isOpening) {
            var currentBackground = _backgrounds[backgroundType];
            _backgroundsCallCount[backgroundType]++;

            _fadingIn = true;
            // Waits for the fade-in to finish; the callback clears _fadingIn so a pending close
            // can proceed.
            yield return StartCoroutine(currentBackground.FadeIn(() => _fadingIn = false));

            break;
        }
    }

    public void Close(BackgroundType backgroundType)
    {
        // Closing while inactive in the hierarchy does nothing, and the call count is not lowered.
        if (!gameObject.activeInHierarchy) {
            return;
        }

        StartCoroutine(InnerClose(backgroundType));
    }

    private IEnumerator InnerClose(BackgroundType backgroundType)
    {
        _isOpening = false;

        if (!gameObject.activeSelf) {
            yield break;
        }

        // Make sure fadeIn has finished, otherwise fadeOut will immediately stop it
        while (_fadingIn) {
            yield return new WaitForFrame();
        }

        var currentBackground = _backgrounds[backgroundType];
        // Clamped at zero, so extra closes cannot drive the count negative and swallow a later
        // Show.
        _backgroundsCallCount[backgroundType] = Math.Max(0, _backgroundsCallCount[backgroundType] - 1);

        if (_backgroundsCallCount[backgroundType] > 0) {
            yield break;
        }

        // Nothing to fade if this background is already inactive.
        if (!currentBackground.gameObject.activeSelf) {
            yield break;
        }


        currentBackground.FadeOut(null, true);
    }

    public GameObject GetBackgroundObjByType(BackgroundType backgroundType)
    {
        return _backgrounds[backgroundType].gameObject;
    }

    public override void Init()
    {

    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Start never ran, so there are no subscriptions to remove.
        if (_backgrounds == null)
            return;

        foreach (GUIFader background in _backgrounds.Values) {
            // A fader destroyed before this object compares equal to null under Unity's object
            // equality and is skipped.
            if(background == null)
                continue;

            background.Touched -= OnBackgroundTouched;
        }
    }

    // #endregion
}
