/*
 * Debug controls that switch the day-night manager into test mode and feed it a test hour from a
 * slider, echoing the value on a label.
 */
using PirateKings.Debug.AdminPanel.Common;
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.Debug.AdminPanel.MainScene
{
    /// <summary>
    /// A class for handling the debugging process of day night element
    /// </summary>
    public class DayNightDebugPanel : BasicOpenPanel
    {
        [SerializeField]
        private Text _sliderTextValueText;
        
        private DayNightManager _dayNightManager;

        protected void OnEnable()
        {
            // The manager is looked up again each time the panel is enabled, so the setters act on
            // whichever manager exists at that moment.
            _dayNightManager = FindObjectOfType<DayNightManager>();
        }

        public void SetTestState(bool isTest)
        {
            _dayNightManager.IsTest = isTest;
        }

        public void SetTestHour(Slider slider)
        {
            _sliderTextValueText.text = "" + slider.value;
            _dayNightManager._testHour = slider.value;
        }
    }
}
