using System;
using System.Collections;
using UnityEngine;

namespace PirateKings.Managers.Caching
{
	/// <summary>
	/// Loads remote textures, keeping copies on the device where the platform allows it.
	/// </summary>
	public interface IFileCacheManager {

		/// <summary>
		/// Whether files are kept on the device.
		/// </summary>
		bool CanCacheLocaly { get; }

		/// <summary>
		/// How many days a kept file stays when no other period is given.
		/// </summary>
		int CachingPeriodInDays { get; }

		/// <summary>
		/// Deletes kept files not used for that many days; the callback gets how many were deleted.
		/// </summary>
		void ClearCachedFiles(int daysFileReminingInCache, Action<int> resultCallback);

		/// <summary>
		/// Coroutine that loads the texture and calls back with it and whether it loaded.
		/// </summary>
		IEnumerator GetTexture(string remoteTextureUrl, Action<Texture2D, bool> loadCallback, float timeoutSeconds = 5, Texture2D fallbackTexture = null);
	}
}
