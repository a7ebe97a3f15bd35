using System;
using System.Collections;
using System.IO;
using MideRel;
using MideRel.Textures;
using UnityEngine;

/// <summary>
/// Downloads a set of pictures (e.g. friends' profile pictures) and packs them into one
/// JBTextureAtlas, keyed by the given keys.
/// </summary>
public static class JellyTextureAtlasManager
{
    #region Constants

    private const string CACHE_FOLDER_NAME = "TextureAtlasCache";

    #endregion

    #region Public Methods

    /// <summary>
    /// Coroutine that yields the packed JBTextureAtlas. Picture i comes from urls[i], tried up to
    /// retries times; a picture that does not load is replaced by defaultTexture. With
    /// useLocalCache the pictures are kept on the device as cachedFileNames[i] and read from
    /// there on later calls.
    /// </summary>
    public static IEnumerator LoadAndPackTextures(string[] urls, string[] cachedFileNames, string[] keys, Shader shader,
        float timeoutSeconds, int retries, Texture2D defaultTexture, bool useLocalCache = false)
    {
        if (urls == null)
        {
            throw new ArgumentNullException("urls");
        }

        Texture2D[] textures = new Texture2D[urls.Length];
        for (int i = 0; i < urls.Length; i++)
        {
            string cachePath = useLocalCache && cachedFileNames != null && i < cachedFileNames.Length
                ? Path.Combine(CacheFolder, cachedFileNames[i])
                : null;

            Texture2D texture = null;
            bool didLoad = false;

            if (cachePath != null && File.Exists(cachePath))
            {
                yield return Load("file://" + cachePath, timeoutSeconds, (t, loaded) =>
                {
                    texture = t;
                    didLoad = loaded;
                });
            }

            for (int attempt = 0; !didLoad && attempt < Math.Max(1, retries); attempt++)
            {
                yield return Load(urls[i], timeoutSeconds, (t, loaded) =>
                {
                    texture = t;
                    didLoad = loaded;
                });
                if (didLoad && cachePath != null)
                {
                    Store(texture, cachePath);
                }
            }

            textures[i] = didLoad && texture != null ? texture : defaultTexture ?? new Texture2D(2, 2, TextureFormat.ARGB32, false);
        }

        yield return new JBTextureAtlas(keys, textures, shader);
    }

    #endregion

    #region Private Methods

    private static string CacheFolder
    {
        get { return Path.Combine(Application.persistentDataPath, CACHE_FOLDER_NAME); }
    }

    private static IEnumerator Load(string url, float timeoutSeconds, Action<Texture2D, bool> callback)
    {
        if (string.IsNullOrEmpty(url))
        {
            callback(null, false);
            yield break;
        }
        yield return JellyServiceLocator.TextureUtils.LoadTextureFromUrl(url, callback, timeoutSeconds);
    }

    private static void Store(Texture2D texture, string path)
    {
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, texture.EncodeToPNG());
        }
        catch (Exception e)
        {
            Debug.LogWarning("JellyTextureAtlasManager: could not keep " + path + ": " + e.Message);
        }
    }

    #endregion
}
