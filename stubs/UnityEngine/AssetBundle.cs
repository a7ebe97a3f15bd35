// Stand-in for the Unity engine: AssetBundle. No bundles ship with the stand-in, so none holds an asset.
using System;

namespace UnityEngine
{
    /// <summary>A downloaded bundle of assets. The stand-in never makes one with content: every load answers null.</summary>
    public class AssetBundle : Object
    {
        public Object LoadAsset(string name)
        {
            return null;
        }

        public Object LoadAsset(string name, Type type)
        {
            return null;
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return null;
        }

        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            return new AssetBundleRequest(null);
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
        }
    }
}
