#region Using Statements
using System;
using System.Collections;
using UnityEngine;
#endregion

namespace PirateKings.MideRel.Textures {
	/// <summary>
	/// Loads textures from URLs (http or file).
	/// </summary>
	public interface ITextureUtils {
		/// <summary>
		/// Coroutine that loads the texture and calls back with it and true, or with the fallback
		/// texture and false on an error or after the timeout.
		/// </summary>
		IEnumerator LoadTextureFromUrl( string textureUrl, Action<Texture2D, bool> loadCallback, float maxTimeoutSeconds = 5, Texture2D fallbackTexture = null );
	}
}
