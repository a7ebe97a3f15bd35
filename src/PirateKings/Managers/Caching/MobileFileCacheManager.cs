/*
 * Caches remote textures as PNG files in a device folder chosen by platform. GetTexture validates
 * the URL and maps it to a local path by its last path segment. It waits while a cleanup thread is
 * alive, then loads either the local file or the remote URL, writing remote results to disk.
 * Reading from disk refreshes the file's last access time, which ClearCachedFiles compares on a
 * background thread to delete files unused for a given number of days. The cleanup thread and its
 * pending callback are the state the two paths share.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;
using MideRel;
using MideRel.Extensions;
using PirateKings.MideRel.Textures;
using PirateKings.Managers.Helpers;
using UnityEngine;

namespace PirateKings.Managers.Caching
{
	public class MobileFileCacheManager : BaseFileCacheManager, IFileCacheManager {

		/// <summary>
		/// Value reported by CachingPeriodInDays; ClearCachedFiles takes its own day count.
		/// </summary>
		public const int CACHE_DAYS = 7;
		
		/// <summary>
		/// Thread of the latest cleanup; while it is alive, new cleanups are refused and GetTexture
		/// waits.
		/// </summary>
		private Thread _lastClearThread;
		private Action<int> _clearCachedFilesResultCallback;
		private bool IsBusyWithCleaning {
			get {
				return CheckIsBusyWithCleaning();
			}
		}

		private readonly string _cacheDirectoryPath;

		public MobileFileCacheManager() {
			_cacheDirectoryPath = GetCacheDirectoryPath();
		}

		/// <summary>
		/// Negative day counts become 0, and 0 deletes nothing. A refused or zero request reports 0
		/// at once; otherwise the callback is kept and called with the count when the thread ends.
		/// For example, with 7, files last accessed more than seven days before the call are
		/// deleted.
		/// </summary>
		public void ClearCachedFiles(int daysFileReminingInCache, Action<int> resultCallback) {
			daysFileReminingInCache = Math.Max( 0, daysFileReminingInCache );
            
			var timeToKeepFiles = TimeSpan.FromDays(daysFileReminingInCache);
			if (IsBusyWithCleaning) {
				LogTrace("MobileFileCacheManager is already busy with cleaning cached files");
				resultCallback.SafeInvoke( 0 );
				return;
			}
            
			if( TimeSpan.Zero == timeToKeepFiles ) {
				resultCallback.SafeInvoke( 0 );
				return;
			}
            
			// Local time, matching the local LastAccessTime that the thread compares against.
			DateTime dateToDelete = DateTime.Now - timeToKeepFiles;
            
			_clearCachedFilesResultCallback = resultCallback;
			_lastClearThread = Loom.StartSingleThread( ClearCachedFilesThreadBody, dateToDelete, System.Threading.ThreadPriority.Normal, true );
		}

		/// <summary>
		/// Runs on the cleanup thread. It considers every top-level file in the cache folder, not
		/// only textures; except on iOS, that folder is the persistent data folder.
		/// </summary>
		private void ClearCachedFilesThreadBody(object dateToDeleteParam) {
			var deletedFilesCount = 0;
            
			var dateToDelete = (DateTime)dateToDeleteParam;
			string cacheDirectoryPath = _cacheDirectoryPath;
			string[] filesInCache = LoadFilesFromCacheFolder( cacheDirectoryPath );

			foreach(var filePath in filesInCache) {
				FileInfo fileInfo = null;
                
				try {
					fileInfo = new FileInfo(filePath);
				}
				catch(Exception e) {
					LogException( string.Format( "Can't get access to cached file: {0}", filePath ), e);
					continue;
				}
                
				// The count is raised before the delete call.
				if( fileInfo.LastAccessTime < dateToDelete ) {
					deletedFilesCount++;
					System.IO.File.Delete( filePath );
				}
			}
            
			// Cleared after use, so the same callback is not run again by a later pass.
			if(null != _clearCachedFilesResultCallback) {
				_clearCachedFilesResultCallback.SafeInvoke( deletedFilesCount );
				_clearCachedFilesResultCallback = null;
			}
		}

		private bool CheckIsBusyWithCleaning()
		{
			return null != _lastClearThread && _lastClearThread.IsAlive;
		}
        
		/// <summary>
		/// Empty or non-absolute URLs, such as "images/pic.png", report (null, false) and stop. The
		/// cached flag is read before waiting for cleanup.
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
            
			string localTexturePath = GetLocalPathForRemote( remoteTextureUrl );
			var isCachedLocaly = IsFileCachedLocaly(  localTexturePath );
            
			// Polls once per frame, so loading does not begin while the cleanup thread may be
			// deleting files.
			while( IsBusyWithCleaning ) {
				yield return null;
			}
            
			LogTrace( string.Format( "MobileFileCacheManager:: loading texture: {0}, cached: {1}", remoteTextureUrl, isCachedLocaly ) );
			yield return StartCoroutineInternal( GetTextureInternal( remoteTextureUrl, localTexturePath, isCachedLocaly, loadCallback, timeoutSeconds, fallbackTexture ) );
		}

		private IEnumerator GetTextureInternal( string remoteTextureUrl, string localTexturePath, bool isCachedLocaly, Action<Texture2D,bool> loadCallback, float timeoutSeconds = 5, Texture2D fallbackTexture = null) {
            
			if( isCachedLocaly ) {
				yield return StartCoroutineInternal( LoadFileFromLocalCache( loadCallback, localTexturePath, timeoutSeconds, fallbackTexture ) );
			} else {
				yield return StartCoroutineInternal( LoadAndCacheFileFromRemoteSource( loadCallback, remoteTextureUrl, localTexturePath, timeoutSeconds, fallbackTexture ) );
			}
		}

		/// <summary>
		/// The access-time update inside the callback keeps recently read files from being removed
		/// by the next cleanup.
		/// </summary>
		private IEnumerator LoadFileFromLocalCache(Action<Texture2D, bool> resultCallback, string localTexturePath, float timeoutSeconds = 5, Texture2D fallbackTexture = null) {
			Texture2D resultTexture = null;
			bool wasTextureLoaded = false;

			LogTrace( string.Format( "MobileFileCacheManager:: Load localy cached texture: {0}", localTexturePath ) );

			ITextureUtils textureUtils = JellyServiceLocator.TextureUtils;
			// The loader gets a file URL built from the absolute local path.
			yield return StartCoroutineInternal( textureUtils.LoadTextureFromUrl( "file://" + localTexturePath, ( t, l ) => {
				resultTexture = t;
				wasTextureLoaded = l;
				UpdateLastAccessTimeForFile(localTexturePath, DateTime.Now);
				LogTrace( string.Format( "MobileFileCacheManager:: Texture {0} loaded from cache", localTexturePath ) );
			}, timeoutSeconds, fallbackTexture ) );

			resultCallback.SafeInvoke( resultTexture, wasTextureLoaded );
		}

		private IEnumerator LoadAndCacheFileFromRemoteSource(Action<Texture2D, bool> resultCallback, string textureRemoteUrl, string localFilePath, float timeoutSeconds = 5, Texture2D fallbackTexture = null) {

			Texture2D resultTexture = null;
			bool wasTextureLoaded = false;

			LogTrace( string.Format( "MobileFileCacheManager:: Load remotely hosted texture: {0}", textureRemoteUrl ) );

			ITextureUtils textureUtils = JellyServiceLocator.TextureUtils;
			// The callback stores whatever texture it receives; StoreTextureInLocalCache skips a
			// null texture.
			yield return StartCoroutineInternal( textureUtils.LoadTextureFromUrl( textureRemoteUrl, ( t, l ) => {
				resultTexture = t;
				wasTextureLoaded = l;
				StoreTextureInLocalCache( resultTexture, localFilePath );
				LogTrace( string.Format( "MobileFileCacheManager:: Texture {0} loaded from remote source", textureRemoteUrl ) );
			}, timeoutSeconds, fallbackTexture ) );

			resultCallback( resultTexture, wasTextureLoaded);
		}

		/// <summary>
		/// Missing files are ignored, and IO errors are logged rather than thrown, since this runs
		/// inside a load callback.
		/// </summary>
		private void UpdateLastAccessTimeForFile(string filePath, DateTime accessTime) {
			try {
				if( !System.IO.File.Exists( filePath ) )
					return;

				var info = new FileInfo( filePath );
				info.LastAccessTime = accessTime;
				info.Refresh();
			} catch( Exception e ) {
				LogException( string.Format( "Can't update LastAccessTime for file {0}", filePath ), e );
			}
		}

		public string TranslateRemotePathToLocalCachePath( string remoteTextureUrl ) {
			return GetLocalPathForRemote( remoteTextureUrl );
		}

		private bool IsFileCachedLocaly(string fullTextureLocalPath) {
			return System.IO.File.Exists( fullTextureLocalPath );
		}

		/// <summary>
		/// Looks up a bare file name in the cache folder; returns false on web builds and for empty
		/// names.
		/// </summary>
		public bool IsFileCached( string fileName ) {
			if( string.IsNullOrEmpty( fileName ) )
				return false;

			if( RuntimePlatformHelper.IsWeb )
				return false;

			var localPath = GetLocalPathForFile( fileName );
			return IsFileCachedLocaly( localPath );
		}

		public string GetLocalPathForFile( string fileName ) {
			string cacheDirectory = GetCacheDirectoryPath();
			var filePath = System.IO.Path.Combine(cacheDirectory, fileName );
			return filePath;
		}

		/// <summary>
		/// Example: a URL with path /img/a/pic.png and query v=2 maps to pic.png in the cache
		/// folder, so two URLs ending in the same file name share one cache file.
		/// </summary>
		private string GetLocalPathForRemote( string textureUrl ) {
			string localTextureName = GetFileNameForUri( textureUrl );
			string cacheDirectory = GetCacheDirectoryPath();
			string localTexturePath = System.IO.Path.Combine( cacheDirectory, localTextureName );
			return localTexturePath;
		}

		/// <summary>
		/// A URL that cannot be parsed yields an empty name, so the combined path is the cache
		/// folder itself, which File.Exists reports as absent.
		/// </summary>
		private string GetFileNameForUri(string uri) {
			try {
				var u = new Uri(uri);
				var localTextureName = System.IO.Path.GetFileName(u.LocalPath);
				return localTextureName;
			} catch(Exception e) {
				LogException(string.Format("Can't get file name from texture URI: {0}", uri), e);
			}
			return string.Empty;
		}
		
		/// <summary>
		/// iOS uses the temporary cache folder; Android and every other platform use the persistent
		/// data folder.
		/// </summary>
		private string GetCacheDirectoryPath() {
			switch( Application.platform )
			{
				case RuntimePlatform.Android:
					return System.IO.Path.GetFullPath( Application.persistentDataPath );

				case RuntimePlatform.IPhonePlayer:
					return System.IO.Path.GetFullPath( Application.temporaryCachePath );

				default:
					return System.IO.Path.GetFullPath( Application.persistentDataPath );
			}
		}

		/// <summary>
		/// Creates the folder when missing and lists top-level files only; on error it returns an
		/// empty list, so cleanup deletes nothing.
		/// </summary>
		private string[] LoadFilesFromCacheFolder(string folder) {
			try {
				if( !System.IO.Directory.Exists( folder ) )
					System.IO.Directory.CreateDirectory( folder );

				return System.IO.Directory.GetFiles( folder );
			} catch( Exception e ) {
				LogException( string.Format( "Can't load files from cache folder {0}", folder ), e );
			}
            
			return new string[0];
		}
        
		/// <summary>
		/// Encodes to PNG whatever the source format was and replaces any existing file. It is
		/// skipped on web builds and for a null texture or an empty path.
		/// </summary>
		public void StoreTextureInLocalCache( Texture2D texture2D, string localTexturePath ) {
			if( RuntimePlatformHelper.IsWeb )
				return;

			if( texture2D == null || string.IsNullOrEmpty( localTexturePath ) )
				return;

			try {
				if( System.IO.File.Exists( localTexturePath ) ) {
					System.IO.File.Delete( localTexturePath );
				}
				System.IO.File.WriteAllBytes( localTexturePath, texture2D.EncodeToPNG() );
			} catch(Exception e) {
				LogException( string.Format( "Error occured during accessing file {0}", localTexturePath ), e );
			}
		}

		public bool CanCacheLocaly {
			get { return true; }
		}

		public int CachingPeriodInDays {
			get {
				return CACHE_DAYS;
			}
		}
	}
}
