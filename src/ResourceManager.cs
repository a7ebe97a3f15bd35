using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads the server-driven art: each island level's skin and item sprites, and the seasonal decals.
/// That art comes in asset bundles that are not shipped here, so every request is answered at once
/// with blank placeholders (a 1x1 texture, an empty sprite collection, no decal), reported loaded,
/// and the game goes on. Lives from the preloader on through the main scene.
/// </summary>
public class ResourceManager : JellySingleton<ResourceManager, ResourceManager>
{
    #region Nested Types

    /// <summary>
    /// What part of an island's art is asked for.
    /// </summary>
    public enum ResourceLoadType
    {
        /// <summary>The island's ground skin.</summary>
        Island,
        /// <summary>The sprites of the island's items (shop and island).</summary>
        IslandItems,
        /// <summary>Both.</summary>
        All
    }

    /// <summary>
    /// The art of one island level.
    /// </summary>
    public class IslandAssetPackage
    {
        public int IslandLevel;
        public Texture2D IslandSkin;
        public tk2dSpriteCollectionData IslandItemsSprites;
    }

    /// <summary>
    /// The decal prefabs of a decal bundle; a missing one is null and is skipped.
    /// </summary>
    public class DecalAssetPackage
    {
        public GameObject IslandDecal;
        public GameObject CameraDecal;
        public GameObject ButtonDecal;
        public GameObject WheelDecal;
        public GameObject DailyDecal;
    }
    #endregion

    #region Variables

    private readonly Dictionary<int, IslandAssetPackage> _islands = new Dictionary<int, IslandAssetPackage>();
    private readonly Dictionary<int, float> _loadProgress = new Dictionary<int, float>();
    #endregion

    #region Public Properties

    /// <summary>
    /// The island level loaded last (or being loaded).
    /// </summary>
    public int CurrentLoadingIsland { get; private set; }
    #endregion

    #region Public Functions

    public override void Init()
    {
        KeepOneCopyAcrossLevels();
    }

    /// <summary>
    /// Loads the art of the islands of every world (the map) and the player's island, then calls
    /// back. No bundle is here, so each island is reported loaded with placeholders.
    /// </summary>
    /// <param name="worldVersions">The version of each world's bundle.</param>
    /// <param name="playerIslandLevel">The player's island, loaded first.</param>
    /// <param name="mapIslandLevel">How many islands the map shows.</param>
    /// <param name="onPlayerIslandLoaded">Called once the player's island is loaded.</param>
    public void LoadAllIslands(int[] worldVersions, int playerIslandLevel, int mapIslandLevel, Action onPlayerIslandLoaded)
    {
        StartCoroutine(LoadAllIslandsRoutine(playerIslandLevel, mapIslandLevel, onPlayerIslandLoaded));
    }

    /// <summary>
    /// Hands the island's art to the callback (at once: the placeholders are ready).
    /// </summary>
    public IEnumerator GetIslandData(int islandLevel, ResourceLoadType loadType, Action<IslandAssetPackage> callback)
    {
        IslandAssetPackage package = LoadIsland(islandLevel);
        if (callback != null)
        {
            callback(package);
        }
        yield break;
    }

    /// <summary>
    /// 0..1 progress of an island's loading; 1 once it was loaded, 0 before.
    /// </summary>
    public float GetIslandLoadProgress(int islandLevel)
    {
        float progress;
        return _loadProgress.TryGetValue(islandLevel, out progress) ? progress : 0f;
    }

    /// <summary>
    /// Hands the decals of the named bundle to the callback: no bundle art is here, so each decal is a blank
    /// placeholder named after the bundle, kept under a switched-off holder (the copies placed are switched on).
    /// </summary>
    public IEnumerator GetDecals(string bundleName, int bundleVersion, Action<DecalAssetPackage> callback)
    {
        var holder = new GameObject(string.Format("Decals {0} v{1}", bundleName, bundleVersion));
        holder.transform.parent = transform;
        holder.SetActive(false);
        var package = new DecalAssetPackage
        {
            IslandDecal = Decal(holder, "IslandDecal"),
            CameraDecal = Decal(holder, "CameraDecal"),
            ButtonDecal = Decal(holder, "ButtonDecal"),
            WheelDecal = Decal(holder, "WheelDecal"),
            DailyDecal = Decal(holder, "DailyDecal")
        };
        if (callback != null)
        {
            callback(package);
        }
        yield break;
    }
    #endregion

    #region Private Functions

    private IEnumerator LoadAllIslandsRoutine(int playerIslandLevel, int mapIslandLevel, Action onPlayerIslandLoaded)
    {
        LoadIsland(Mathf.Max(1, playerIslandLevel));
        yield return null;

        if (onPlayerIslandLoaded != null)
        {
            onPlayerIslandLoaded();
        }
    }

    private static GameObject Decal(GameObject holder, string name)
    {
        var decal = new GameObject(holder.name + " " + name);
        decal.transform.parent = holder.transform;
        return decal;
    }

    /// <summary>
    /// The island's package, made of placeholders on first request.
    /// </summary>
    private IslandAssetPackage LoadIsland(int islandLevel)
    {
        CurrentLoadingIsland = islandLevel;

        IslandAssetPackage package;
        if (!_islands.TryGetValue(islandLevel, out package))
        {
            var spritesObject = new GameObject(string.Format("Island {0} Items Sprites", islandLevel));
            spritesObject.transform.parent = transform;

            package = new IslandAssetPackage
            {
                IslandLevel = islandLevel,
                IslandSkin = new Texture2D(1, 1),
                IslandItemsSprites = spritesObject.AddComponent<tk2dSpriteCollectionData>()
            };
            _islands[islandLevel] = package;
        }

        _loadProgress[islandLevel] = 1f;
        return package;
    }
    #endregion
}
