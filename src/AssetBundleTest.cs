/*
 * Loads two assets from one local asset bundle in turn, a sprite collection and then a texture,
 * and logs how long both loads took together. It then builds a sprite from the collection.
 * DownloadAB hands each loaded asset to a callback, and that is how Start gets the collection and
 * puts the texture on the renderer's material.
 */
using System.Diagnostics;

public class AssetBundleTest : UnityEngine.MonoBehaviour 
{
	public UnityEngine.MeshRenderer rend;

	private System.Collections.IEnumerator Start()
	{
		tk2dSpriteCollectionData spriteCollectionData = null;

		// This is just a test
		Stopwatch sw = new Stopwatch();
		sw.Start();
		// Start yields on each nested coroutine, so the second load begins only after the first
		// one finishes, and the logged time covers both.
		yield return StartCoroutine(DownloadAB<tk2dSpriteCollectionData>("file://D:\\Work\\Unity\\Projects\\CashKingUnity\\Assets\\AssetBundles\\Island 1-2.unity3d", "Level 1", d => spriteCollectionData = d));
		yield return StartCoroutine(DownloadAB<UnityEngine.Texture2D>("file://D:\\Work\\Unity\\Projects\\CashKingUnity\\Assets\\AssetBundles\\Island 1-2.unity3d", "island_ground_1", d => rend.material.mainTexture = d));
		sw.Stop();
		UnityEngine.Debug.Log(sw.ElapsedMilliseconds);

		UnityEngine.GameObject go = new UnityEngine.GameObject();
		tk2dSprite sprite = go.AddComponent<tk2dSprite>();
		sprite.SetSprite(spriteCollectionData, 1);
	}

	public System.Collections.IEnumerator DownloadAB<T>(string BundleURL, string assetName, System.Action<T> callback) where T : UnityEngine.Object
	{
		using (UnityEngine.WWW www = UnityEngine.WWW.LoadFromCacheOrDownload(BundleURL, 1))
		{
			yield return www;
			if (www.error != null)
			{
				throw new System.Exception("WWW download had an error:" + www.error);
			}
			UnityEngine.AssetBundle bundle = www.assetBundle;

			UnityEngine.AssetBundleRequest result = bundle.LoadAssetAsync(assetName, typeof(T));
			yield return result;
			
			if (callback != null)
			{
				callback((T)result.asset);
			}

			bundle.Unload(false);
		}
	}
}
