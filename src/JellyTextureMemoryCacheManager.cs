using System.Collections;
using System.Collections.Generic;
using MideRel;
using MideRel.Textures.Composites;
using UnityEngine;

/// <summary>
/// Keeps downloaded textures in memory by URL, so a picture shown again is not downloaded again.
/// </summary>
public static class JellyTextureMemoryCacheManager
{
    #region Fields

    private static readonly Dictionary<string, Texture2D> _cache = new Dictionary<string, Texture2D>();

    #endregion

    #region Public Methods

    /// <summary>
    /// Coroutine that yields a TextureLoadData for the URL: the kept texture when useCache is set
    /// and one is kept, else the downloaded one (kept when useCache is set), or the fallback
    /// texture with DidLoad false on an error or after the timeout.
    /// </summary>
    public static IEnumerator GetTexture(string url, float timeoutSeconds, Texture2D fallbackTexture, bool useCache)
    {
        Texture2D cached;
        if (useCache && !string.IsNullOrEmpty(url) && _cache.TryGetValue(url, out cached) && cached != null)
        {
            yield return new TextureLoadData(true, cached);
            yield break;
        }

        Texture2D texture = fallbackTexture;
        bool didLoad = false;
        if (!string.IsNullOrEmpty(url))
        {
            yield return JellyServiceLocator.TextureUtils.LoadTextureFromUrl(url, (t, loaded) =>
            {
                texture = t;
                didLoad = loaded;
            }, timeoutSeconds, fallbackTexture);
        }

        if (didLoad && useCache)
        {
            _cache[url] = texture;
        }
        yield return new TextureLoadData(didLoad, texture);
    }

    /// <summary>
    /// Forgets the texture kept for the URL, so the next GetTexture downloads it again.
    /// </summary>
    public static void ClearTextureFromCache(string url)
    {
        if (!string.IsNullOrEmpty(url))
        {
            _cache.Remove(url);
        }
    }

    #endregion
}
