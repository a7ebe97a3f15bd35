/*
 * Turns a MapIsland into a map tile. Populate picks the island's sprite from the collection passed
 * to SetAtlas, sets the name label and shows or hides the lock marker according to the island
 * type. SetAtlas must be called before Populate, because the sprite lookup uses the stored
 * collection.
 */
using UnityEngine;

[RequireComponent(typeof(tk2dSprite))]
public class IslandMapItem : ListItemBase
{
    /// <summary>
    /// Filled with the island level, so level 3 gives the sprite name "Map Island 3".
    /// </summary>
    protected const string UNFORMATTED_ISLAND_SPRITE = "Map Island {0}";
    protected const string UNKNOWN_ISLAND_SPRITE = "Map Island Unknown";
    public exSpriteFont Name;
    public GameObject Lock;
    private tk2dSpriteCollectionData _spriteCollectionData;

    public MapIsland MapIsland { get; private set; }

    public tk2dSprite Sprite { get; private set; }
    
    protected override void Init()
    {
        Sprite = GetComponent<tk2dSprite>();
        // _bounds is inherited from ListItemBase and is taken here from the sprite's bounds.
        _bounds = Sprite.GetBounds();
    }

    public void SetAtlas(tk2dSpriteCollectionData spriteCollectionData)
    {
        _spriteCollectionData = spriteCollectionData;
    }

    public override void Populate(int index, object toPopulate)
    {
        // The cast throws if toPopulate is not a MapIsland, and a null argument fails on the
        // IslandType read that follows.
        MapIsland = (MapIsland)toPopulate;
        switch (MapIsland.IslandType)
        {
            case MapIsland.MapIslandType.Finished:
                Sprite.SetSprite(_spriteCollectionData, string.Format(UNFORMATTED_ISLAND_SPRITE, MapIsland.Level));
                Name.text = MapIsland.Name;
                Name.Commit();
                Lock.SetActive(false);
                break;

            case MapIsland.MapIslandType.Locked:
                // Locked islands use the shared unknown sprite and turn the lock marker on.
                Sprite.SetSprite(_spriteCollectionData, UNKNOWN_ISLAND_SPRITE);
                Name.text = MapIsland.Name;
                Lock.SetActive(true);
                break;

            case MapIsland.MapIslandType.ComingSoon:
                Sprite.SetSprite(_spriteCollectionData, UNKNOWN_ISLAND_SPRITE);
                Name.text = MapIsland.Name;
                Name.Commit();
                Lock.SetActive(false);
                break;
        }

    }
}
