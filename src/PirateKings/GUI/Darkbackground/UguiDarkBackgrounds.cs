/*
 * Plays fade-in and fade-out Animator states on a vignette, keyed by type in a dictionary built in
 * Start; only the auto-spin vignette is registered. Show activates it and plays the fade-in state.
 * Hide plays the fade-out state and deactivates the vignette once the clip's length has passed.
 * Clicks passed to OnBackgroundClicked are raised as OnBackgroundClickedEvent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MideRel.Extensions;
using UnityEngine;

namespace PirateKings.GUI.Darkbackground
{
    public class UguiDarkBackgrounds : JellySingletonHolder<UguiDarkBackgrounds, UguiDarkBackgrounds>
    {
        public event Action OnBackgroundClickedEvent;

        private const string FADE_IN_ANIM_NAME = "AutoSpinVignetteFadeInAnim";
        private const string FADE_OUT_ANIM_NAME = "AutoSpinVignetteFadeOutAnim";

        [SerializeField]
        private GameObject _autoSpinVignette;

        public enum BackgroundType {
            AutoSpinBackground,
        }

        private IDictionary<BackgroundType, Animator> _backgrounds;

        protected void Start() {
            _backgrounds = new Dictionary<BackgroundType, Animator> {
            { BackgroundType.AutoSpinBackground, _autoSpinVignette.GetComponent<Animator>() }
            };
        }

        public void Show(BackgroundType backgroundType) {
            StartCoroutine(PlayBackgroundAnim(backgroundType, FADE_IN_ANIM_NAME, () => { }));
        }

        public void Hide(BackgroundType backgroundType) {
            StartCoroutine(PlayBackgroundAnim(backgroundType, FADE_OUT_ANIM_NAME, () => {
                // Runs only after the fade-out clip's time has passed.
                _backgrounds[backgroundType].gameObject.SetActive(false);
            }));
        }

        private IEnumerator PlayBackgroundAnim(BackgroundType backgroundType, string animStateName, Action onAnimComplete) {
            Animator backgroundAnimator = _backgrounds[backgroundType];
            // Activated first, since an inactive Animator does not play.
            backgroundAnimator.gameObject.SetActive(true);
            backgroundAnimator.Play(animStateName);

            // Waits one frame so the Animator reports the new state's length.
            yield return null;

            AnimatorStateInfo animationState = backgroundAnimator.GetCurrentAnimatorStateInfo(0);
            // Subtracts the frame already waited; a 1 s clip with a 0.016 s frame waits 0.984 s.
            float animationTime = animationState.length - Time.deltaTime;
            yield return new WaitForSeconds(animationTime);

            onAnimComplete.SafeInvoke();
        }

        public override void Init() {

        }

        public void OnBackgroundClicked() {
            OnBackgroundClickedEvent.SafeInvoke();
        }
    }
}
