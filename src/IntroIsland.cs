/*
 * Loads the asset package for IslandLevel through ResourceManager, applies its island skin as the
 * Ground material's main texture, then unloads unused assets.
 */
using System.Collections.Generic;

using UnityEngine;

using PirateKings;

public class IntroIsland : MonoBehaviour {
	
	public Renderer			Ground;
	public int				IslandLevel;
	
	void Start () {
		
		// Levels of zero or below fall back to level 1.
		if(IslandLevel <= 0)
			IslandLevel = 1;
		
		StartCoroutine(SetGroundTexture());
	}
	
	System.Collections.IEnumerator SetGroundTexture() {
		
		ResourceManager.IslandAssetPackage package = new ResourceManager.IslandAssetPackage();
		
		// Waits for the loader run on the GameManager; its callback replaces the empty package, so
		// the texture comes from the loaded one.
		yield return JellySingletonHolder<GameManager, GameManager>.Instance.StartCoroutineHelper(JellySingletonHolder<ResourceManager, ResourceManager>.Instance.GetIslandData(IslandLevel,
			ResourceManager.ResourceLoadType.Island,
			(assetPackage => package = assetPackage)));
				
		Ground.material.mainTexture = package.IslandSkin;
		
		Resources.UnloadUnusedAssets();
	}
}
