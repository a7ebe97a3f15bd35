/*
 * Static pass-throughs that load a named asset of a given type from an AssetBundle, either at once
 * or as an async request.
 */
using UnityEngine;

public class CrossUnityUtil
{
    public static object LoadAsset(AssetBundle ab, string name, System.Type t)
    {
        return ab.LoadAsset(name, t);
    }

    public static AssetBundleRequest LoadAssetAsync(AssetBundle ab, string name, System.Type t)
    {
        return ab.LoadAssetAsync(name, t);
    }
}
