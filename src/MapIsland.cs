/// <summary>
/// Immutable record of an island's name, display state and level, which IslandMapItem.Populate
/// reads to choose the sprite and lock marker.
/// </summary>
public class MapIsland
{
    public enum MapIslandType
    {
        Finished,
        Locked,
        ComingSoon
    }

    public MapIsland(string name, MapIslandType islandType,  int level)
    {
        Name = name;
        IslandType = islandType;
        Level = level;
    }

    public string Name { get; private set; }

    public MapIslandType IslandType { get; private set; }

    public int Level { get; private set; }

}
