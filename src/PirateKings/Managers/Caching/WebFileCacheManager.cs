/*
 * Implements the file cache interface without any storage. Every texture request goes to the
 * remote URL, storing does nothing, cleanup reports zero deleted files, and each cache query
 * answers false, empty or zero. CanCacheLocaly lets callers tell it apart from the disk-backed
 * manager.
 */
using System;
using System.Collections;
using MideRel;
using MideRel.Extensions;
using PirateKings.MideRel.Textures;
using UnityEngine;

namespace PirateKings.Managers.Caching
{
	public class WebFileCacheManager : BaseFileCacheManager, IFileCacheManager {

		public WebFileCacheManager() {}

		public void StoreTextureInLocalCache( Texture2D texture2D, string localTexturePath ) {
			return;
		}

		/// <summary>
		/// Uses the same validation as the disk-backed manager: empty or non-absolute URLs report
		/// (null, false) and stop before any request.
		/// </summary>
		public IEnumerator GetTexture(string remoteTextureUrl, Action< Texture2D, bool > loadCallback, float timeoutSeconds = 5, Texture2D fallbackTexture = null) {
			if(string.IsNullOrEmpty( remoteTextureUrl ) ) {
				var e = new ArgumentNullException("remoteTextureUrl");
				LogException( e.Message, e);
				loadCallback.SafeInvoke( null, false);
				yield break;
			}
            
			if( !Uri.IsWellFormedUriString( remoteTextureUrl , UriKind.Absolute ) ) {
                
				var exceptionMessage = string.Format("Remote texture URI isn't formated properly: {0}", remoteTextureUrl);
				var e = new ArgumentException(exceptionMessage);
				LogException( exceptionMessage, e);
				loadCallback.SafeInvoke( null, false);
				yield break;
			}
            
			LogTrace( string.Format( "WebFileCacheManager:: loading texture: {0},", remoteTextureUrl ) );
			yield return StartCoroutineInternal( LoadFileFromRemoteSource( loadCallback, remoteTextureUrl, timeoutSeconds, fallbackTexture ) );
		}
        
		/// <summary>
		/// The result is handed back as the loader gave it, with no disk write and no cache lookup.
		/// </summary>
		private IEnumerator LoadFileFromRemoteSource(Action<Texture2D, bool> resultCallback, string textureRemoteUrl, float timeoutSeconds = 5, Texture2D fallbackTexture = null) {

			Texture2D resultTexture = null;
			bool wasTextureLoaded = false;

			LogTrace( string.Format( "WebFileCacheManager:: Load remotely hosted texture: {0}", textureRemoteUrl ) );

			ITextureUtils textureUtils = JellyServiceLocator.TextureUtils;
			yield return StartCoroutineInternal( textureUtils.LoadTextureFromUrl( textureRemoteUrl, ( t, l ) => {
				resultTexture = t;
				wasTextureLoaded = l;
				LogTrace( string.Format( "WebFileCacheManager:: Texture {0} loaded from remote source", textureRemoteUrl ) );
			}, timeoutSeconds, fallbackTexture ) );

			resultCallback( resultTexture, wasTextureLoaded);
		}

		/// <summary>
		/// Reports 0 deleted files at once and ignores the day count; a null callback is skipped.
		/// </summary>
		public void ClearCachedFiles(int daysFileReminingInCache, Action<int> resultCallback) {
			if(null != resultCallback) {
				resultCallback( 0 );
			}
		}

		public bool IsFileCached( string fileName ) {
			return false;
		}

		public string GetLocalPathForFile(string fileName) {
			return string.Empty;
		}

		/// <summary>
		/// Both properties report no caching: false here and a zero-day period below.
		/// </summary>
		public bool CanCacheLocaly {
			get { return false; }
		}

		public int CachingPeriodInDays {
			get { return 0; }
		}
	}
}
