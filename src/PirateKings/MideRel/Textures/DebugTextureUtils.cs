#region Using Statements
using UnityEngine;
using System;
using System.Collections;
#endregion

namespace PirateKings.MideRel.Textures {
    /// <summary>
    /// Simulates debug lags for debugging purpuses on UI side.
    /// </summary>
    public class DebugTextureUtils : ITextureUtils {
        private ITextureUtils _regularTextureUtils; 

        /// <summary>
        /// Wraps a real TextureUtils so only the delay differs from normal loading.
        /// </summary>
        public DebugTextureUtils() {
            _regularTextureUtils = new TextureUtils();
        }
        
        /// <summary> Returns debug textures: artificially creted lag (by default 5 seconds). </summary>
        public IEnumerator LoadTextureFromUrl( string textureUrl, Action<Texture2D, bool> loadCallback, float maxTimeoutSeconds = 5, Texture2D fallbackTexture = null ) {
            // Ten waits of 0.5 seconds give a fixed 5 second delay, separate from
            // maxTimeoutSeconds.
            for ( int index = 0; index < 10; index ++ ) {
                yield return new WaitForSeconds( .5f );    
            }

            // Yielding the nested enumerator runs the real load before this routine ends.
            yield return _regularTextureUtils.LoadTextureFromUrl( textureUrl, loadCallback, maxTimeoutSeconds, fallbackTexture );
            yield break;
        }
    }
}
