/*
 * Admin toggle that chooses which texture utilities the service locator hands out: the debug
 * version when on, the regular one when off. Awake sets the toggle to match what is registered now
 * by checking the type of the current instance.
 */
using MideRel;
using PirateKings.Debug.AdminPanel.Common;
using PirateKings.MideRel.Textures;
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.Debug.AdminPanel.MainScene
{
    public class PreloaderAdminPanel : AbstractAdminPanel
    {
        [SerializeField] Toggle _delayedTextureUtilsToggle;

        /// <summary>
        /// The toggle is optional; without one, ChangeTextureUtilsToDelayed still works.
        /// </summary>
        private void Awake()
        {
            if (_delayedTextureUtilsToggle != null)
            {
                _delayedTextureUtilsToggle.isOn = IsDelayedTextureToggleChecked();
            }
        }

        private bool IsDelayedTextureToggleChecked()
        {
			var currentTextureUtils = JellyServiceLocator.IocContainer.Get<ITextureUtils>();
			return (currentTextureUtils is DebugTextureUtils);
		}

        public void ChangeTextureUtilsToDelayed(bool isOn)
        {
            if (isOn)
            {
                JellyServiceLocator.IocContainer.Register<ITextureUtils, DebugTextureUtils>();
            }
            else
            {
                JellyServiceLocator.IocContainer.Register<ITextureUtils, TextureUtils>();
            }
        }
    }
}
