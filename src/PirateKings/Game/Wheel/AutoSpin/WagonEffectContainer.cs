/*
 * Fades the material alpha of a set of renderers toward a target each frame and hides the object
 * when alpha reaches the minimum. FadeIn shows the object and raises alpha at _fadeInSpeed per
 * second, while FadeOut lowers it at _fadeOutSpeed. With the defaults, a full fade in takes 1.25
 * seconds and a fade out about 0.33 seconds.
 */
using UnityEngine;

namespace PirateKings.Game.Wheel.AutoSpin
{
    public class WagonEffectContainer : MonoBehaviour
    {
        [SerializeField] 
        private Renderer[] _renderers;
        [SerializeField]
        private float _maxAlphaValue = 1f;
        [SerializeField]
        private float _minAlphaValue = 0f;
        [SerializeField]
        private float _fadeInSpeed = 0.8f;
        [SerializeField]
        private float _fadeOutSpeed = 3f;
        
        private float _fadeSpeed;
        private float _targetAlphaValue;
        private float _currentAlphaValue;
        private GameObject _gameObject;
        
        /// <summary>
        /// Visibility is the GameObject's active state, so a hidden container also stops running
        /// Update.
        /// </summary>
        public bool IsVisible
        {
            get
            {
                return MyGameObject.activeSelf;
            }
            set
            {
                MyGameObject.SetActive(value);
            }
        }
        
        private GameObject MyGameObject
        {
            get
            {
                if(_gameObject == null)
                    _gameObject = gameObject;
                return _gameObject;
            }
        }
        
        public void FadeIn()
        {
            // Only a hidden container starts from the minimum alpha; a visible one fades from its
            // current alpha.
            if (IsVisible == false)
                ZeroAlpha();
            
            _targetAlphaValue = _maxAlphaValue;
            _fadeSpeed = _fadeInSpeed;
            IsVisible = true;
        }

        public void FadeOut()
        {
            _targetAlphaValue = 0;
            _fadeSpeed = _fadeOutSpeed;
        }

        private void Update()
        {
            if (_targetAlphaValue == _currentAlphaValue)
                return;

            // Accessing renderer.material gives each renderer its own material instance, which
            // then carries the alpha.
            _currentAlphaValue = Mathf.MoveTowards(_currentAlphaValue, _targetAlphaValue, _fadeSpeed * Time.deltaTime);

            foreach (var renderer in _renderers)
            {
                var color = renderer.material.color;
                color.a = _currentAlphaValue;
                renderer.material.color = color;
            }

            // Once alpha drops to the minimum, the object is deactivated, which stops further
            // updates.
            if (_currentAlphaValue <= _minAlphaValue)
            {
                IsVisible = false;
            }
        }

        private void ZeroAlpha()
        {
            foreach (var renderer in _renderers)
            {
                var color = renderer.material.color;
                color.a = _minAlphaValue;
                renderer.material.color = color;
            }
        }
    }
}
