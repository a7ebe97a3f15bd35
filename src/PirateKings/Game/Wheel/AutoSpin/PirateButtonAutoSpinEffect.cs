/*
 * Animates the button's HSV and bloom shader through a list of settings. For each step it holds
 * the current color, then blends to that step's setting while emitting particle pulses.
 * IsEffectInProgress is the shared stop signal that every wait checks each frame. StopEffect
 * therefore clears it, lets one frame pass, and force-blends back to the base setting over a short
 * duration. All waits use scaled Time.time.
 */
using System.Collections;
using UnityEngine;

namespace PirateKings.Game.Wheel.AutoSpin
{
    public class PirateButtonAutoSpinEffect : MonoBehaviour
    {
        [SerializeField]
        private PirateButtonShaderSetting _baseShaderSetting;

        [SerializeField]
        private PirateButtonShaderSetting[] _animationShaderSteps;

        [SerializeField]
        private PirateButtonHSV _pirateButtonHsv;

        [SerializeField]
        private ParticleSystem _pulseParticleSystem;

        [SerializeField]
        private int _pulseCountPerColor = 2;

        [SerializeField]
        private float _pulseDelay = 0.65f;

        /// <summary>
        /// Holding percentage of color change duration
        /// </summary>
        [SerializeField]
        private float _stayInColorDurationPercentage = 0.5f;

        /// <summary>
        /// Color switch percentage of color change duration
        /// </summary>
        [SerializeField]
        private float _colorSwitchDurationPercentage = 0.5f;

        [SerializeField]
        private float _defaultStopColorSwitchDuration = 0.15f;

        /// <summary>
        /// True only while a started sequence is running its steps; cleared by StopEffect or when
        /// all steps finish.
        /// </summary>
        public bool IsEffectInProgress { get; private set; }

        public Coroutine StartEffect()
        {
            // Without a duration, each step gets one second.
            var totalDuration = _animationShaderSteps.Length;
            return StartEffect(totalDuration);
        }

        public Coroutine StopEffect()
        {
            return StopEffect(_defaultStopColorSwitchDuration);
        }

        public Coroutine StartEffect(float effectDuration)
        {
            // Each step gets an equal share, split into hold and switch by the two percentages.
            // For example, 3 seconds over 4 steps is 0.75 each, and with both percentages at 0.5
            // that is 0.375 holding and 0.375 blending.
            var eachShaderSettingDuration = effectDuration / _animationShaderSteps.Length;
            return StartCoroutine(StartEffectCoroutine(_stayInColorDurationPercentage * eachShaderSettingDuration,
                _colorSwitchDurationPercentage * eachShaderSettingDuration));
        }

        public Coroutine StopEffect(float switchBackDuration)
        {
            return StartCoroutine(StopEffectCoroutine(switchBackDuration));
        }

        private Coroutine PlayPulseEffect()
        {
            return StartCoroutine(PlayPulseEffectCoroutine());
        }

        private IEnumerator PlayPulseEffectCoroutine()
        {
            // With the defaults, two pulses 0.65 seconds apart are emitted per color step.
            for (var i = 0; i < _pulseCountPerColor; i++)
            {
                _pulseParticleSystem.Emit(1);
                yield return ConditionedWait(_pulseDelay, elapsed => IsEffectInProgress);
            }
        }

        private IEnumerator StartEffectCoroutine(float stayInColorDuration, float colorSwitchDuration)
        {
            // Clearing the flag for one frame lets waits from an earlier run see it false and end
            // before this run sets it again.
            IsEffectInProgress = false;
            yield return null;
            IsEffectInProgress = true;

            for (int i = 0; i < _animationShaderSteps.Length; i++)
            {
                var targetShaderSetting = _animationShaderSteps[i];
                // If the effect was stopped during the hold, the blend below ends on its first
                // check and no pulse plays.
                yield return ConditionedWait(stayInColorDuration, elapsed => IsEffectInProgress);
                var colorCoro = SwitchToShaderSetting(targetShaderSetting, colorSwitchDuration);
                
                if (IsEffectInProgress)
                {
                    PlayPulseEffect();
                }
                
                // Only the color blend is awaited; the pulses run alongside it.
                yield return colorCoro;
            }
            
            IsEffectInProgress = false;
        }

        private IEnumerator StopEffectCoroutine(float colorSwitchDuration)
        {
            IsEffectInProgress = false;
            yield return null;

            // force makes the blend ignore the cleared flag, so the button always returns to the
            // base setting.
            yield return SwitchToShaderSetting(_baseShaderSetting, colorSwitchDuration, true);
        }

        private Coroutine SwitchToShaderSetting(PirateButtonShaderSetting targetSetting, float duration,
            bool force = false)
        {
            return StartCoroutine(SwitchToShaderSettingCoroutine(targetSetting, duration, force));
        }

        private IEnumerator SwitchToShaderSettingCoroutine(PirateButtonShaderSetting targetSetting, float duration,
            bool force)
        {
            var startSetting = _pirateButtonHsv.GetShaderSetting();
            // t is elapsed time over duration and can pass 1 on the last frame.
            yield return ConditionedWait(duration, elapsed =>
                SwitchToHsvCondition(startSetting, targetSetting, elapsed / duration, force));
        }

        private bool SwitchToHsvCondition(PirateButtonShaderSetting source, PirateButtonShaderSetting target, float t, bool force)
        {
            // Returning false ends the surrounding wait, which stops the blend at its current
            // color.
            if (IsEffectInProgress == false && !force)
            {
                return false;
            }

            var shaderSettings = PirateButtonShaderSetting.Lerp(source, target, t);
            _pirateButtonHsv.SetShaderSetting(shaderSettings);

            return true;
        }

        /// <summary>
        /// Waits for the given period measured in scaled game time (Time.time), so a changed
        /// Time.timeScale, e.g. in the fast forwarded state, changes the wait as well.
        /// </summary>
        /// <param name="duration">Wait period</param>
        /// <param name="evaluate">A evaluator to decide should continue waiting or not</param>
        private Coroutine ConditionedWait(float duration, System.Func<float, bool> evaluate = null)
        {
            return StartCoroutine(ConditionedWaitCoro(duration, evaluate));
        }

        private IEnumerator ConditionedWaitCoro(float duration, System.Func<float, bool> evaluate)
        {
            var elapsed = 0f;
            var startTime = Time.time;
            
            // The check runs before the first yield, so a wait whose condition is already false
            // ends in the same frame; with a zero duration and a true condition, it still lasts
            // one frame.
            do
            {
                elapsed = Time.time - startTime;
                
                if (evaluate != null && !evaluate(elapsed))
                {
                    yield break;
                }
                
                yield return null;
            } while (elapsed < duration);
        }
    }
}
