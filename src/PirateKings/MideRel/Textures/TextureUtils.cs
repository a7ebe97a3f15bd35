#region Using Statements
using System;
using System.Collections;
using UnityEngine;
#endregion

namespace PirateKings.MideRel.Textures {
	/// <summary>
	/// Loads textures through WWW.
	/// </summary>
	public class TextureUtils : ITextureUtils {

		/// <summary>
		/// Once run to the end, calls loadCallback once, with the loaded texture and true, or with
		/// fallbackTexture (maybe null) and false on timeout or error.
		/// </summary>
		public IEnumerator LoadTextureFromUrl( string textureUrl, Action<Texture2D, bool> loadCallback, float maxTimeoutSeconds = 5, Texture2D fallbackTexture = null ) {
			Texture2D texture = fallbackTexture;
			bool didLoad = false;

			using ( WWW www = new WWW( textureUrl ) ) {
				// Real time, so a changed Time.timeScale doesn't stretch the timeout.
				float startTime = Time.realtimeSinceStartup;
				while ( !www.isDone && Time.realtimeSinceStartup - startTime < maxTimeoutSeconds ) {
					yield return null;
				}

				if ( www.isDone && string.IsNullOrEmpty( www.error ) && www.texture != null ) {
					texture = www.texture;
					didLoad = true;
				}
			}

			if ( loadCallback != null ) {
				loadCallback( texture, didLoad );
			}
		}
	}
}
