/*
 * Deactivates a target object, waits a set number of seconds, then reactivates it, with the timer
 * run as a coroutine on a chosen MonoBehaviour.
 */
using System.Collections;
using UnityEngine;

namespace PirateKings.Debug.AdminPanel.Common
{
    /// <summary>
    /// This class hides game object for a temporarily time
    /// </summary>
    public class TemporarilyHide : MonoBehaviour
    {
        [SerializeField]
        private GameObject _objectToHide;
        [SerializeField]
        private float _defaultHideTime;
        [SerializeField]
        private MonoBehaviour _coroutineRunner;

        public void StartHiding()
        {
            // With no runner assigned this component runs the timer, but a coroutine stops if its
            // host object is deactivated.
            if (_coroutineRunner == null)
            {
                _coroutineRunner = this;
            }

            _coroutineRunner.StartCoroutine(TemporarilyHideCoroutine(_defaultHideTime));
        }

        private IEnumerator TemporarilyHideCoroutine(float duration)
        {
            _objectToHide.SetActive(false);
            yield return new WaitForSeconds(duration);
            _objectToHide.SetActive(true);
        }
    }
}
