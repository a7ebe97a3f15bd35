using System;

/// <summary>
/// The player-facing name of an island item category, as popups and news lines print it
/// ("Damaged your ship").
/// </summary>
public static class IslandItemNameConverter
{
    public static string GetItemName(IslandItemType itemType)
    {
        switch (itemType)
        {
            case IslandItemType.Artifacts:
                return "artifact";
            case IslandItemType.Nature:
                return "nature";
            case IslandItemType.Ships:
                return "ship";
            case IslandItemType.Building:
                return "building";
            case IslandItemType.Animals:
                return "animal";
            default:
                throw new ArgumentOutOfRangeException("itemType");
        }
    }
}
