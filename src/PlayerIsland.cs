/*
 * Represents one island as five IslandItem slots and a level. The slots can be reached by field,
 * by IslandItemType through the indexer, or in a fixed order through GetEnumerator. IsDamaged and
 * CompareTo are built on those slots: IsDamaged checks each item, and CompareTo walks the indexer
 * for types 0 to 4.
 */
#region Using Directives

using System;
using System.Collections.Generic;

using Newtonsoft.Json;

using MideRel.Extensions;
#endregion

/// <summary>
/// Player island.
/// </summary> 
[Serializable]
public class PlayerIsland : IComparable<PlayerIsland>
{
    #region Variables
    public IslandItem Animal;
    public IslandItem Artifact;
    public IslandItem Building;
    public IslandItem Nature;
    public IslandItem Ship;
    public int Level;
    
    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="PlayerIsland"/> has at least one 
    /// DamagedItem.
    /// </summary>
    /// <value>
    /// <c>true</c> if is damaged; otherwise, <c>false</c>.
    /// </value>
    /// <remarks>
    /// Computed field should not be serialized
    /// </remarks>
    [JsonIgnore]
    public bool IsDamaged
    {
        // Reads all five items directly, so a null slot throws NullReferenceException rather than
        // counting as undamaged; JsonIgnore keeps this derived value out of the JSON.
        get { return Animal.IsDamaged || Artifact.IsDamaged || Building.IsDamaged || Nature.IsDamaged || Ship.IsDamaged; }
    }
    #endregion

    #region Public Functions 
    public PlayerIsland() { }
    public PlayerIsland( IslandItem animal, IslandItem artifact, IslandItem building, IslandItem nature, IslandItem ship, int level)
    {
        Animal = animal;
        Artifact = artifact;
        Building = building;
        Nature = nature;
        Ship = ship;
        Level = level;
    }
    /// <summary>
    /// Works as an equality check, not an ordering. It returns 0 only when each of the five items
    /// matches in Level and IsDamaged, and -1 otherwise, including when other is null. It never
    /// returns a positive value, and the island Level is not compared.
    /// </summary>
    public int CompareTo(PlayerIsland other)
    {
        if( other == null )
            return -1;
        // The loop casts 0 to 4 to IslandItemType and relies on those values mapping to the five
        // indexer cases. Any value without a case throws ArgumentOutOfRangeException from the
        // indexer.
        for( int i =0; i < 5; i++ )
        {
            IslandItemType key = (IslandItemType)i;
            IslandItem thisValue = this[ key ];
            IslandItem otherValue = other[ key ];
            if( thisValue.CompareTo( otherValue ) != 0 )
                return -1;
        }
        return 0;
    }

    public override string ToString()
    {
        return string.Format("Island level: {0} Animal:[{1}] Artifact:[{2}] Building:[{3}] Nature:[{4}] Ship:[{5}]", Level, Animal, Artifact, Building, Nature, Ship);
    }

    /// <summary>
    /// Maps each of the five item types to its field for reading and writing. Any other enum value
    /// throws ArgumentOutOfRangeException with the parameter name "type".
    /// </summary>
    public IslandItem this[IslandItemType type]
    {
        get 
        {
            switch (type)
            {
                case IslandItemType.Artifacts:
                    return Artifact;
                case IslandItemType.Nature:
                    return Nature;
                case IslandItemType.Ships:
                    return Ship;
                case IslandItemType.Building:
                    return Building;
                case IslandItemType.Animals:
                    return Animal;
                default:
                    throw new ArgumentOutOfRangeException("type");
            }
        }
        set
        {
            switch (type)
            {
                case IslandItemType.Artifacts:
                    Artifact = value;
                    break;
                case IslandItemType.Nature:
                    Nature = value;
                    break;
                case IslandItemType.Ships:
                    Ship = value;
                    break;
                case IslandItemType.Building:
                    Building = value;
                    break;
                case IslandItemType.Animals:
                    Animal = value;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("type");
            }
        }
    }
    #endregion
    /// <summary>
    /// A public GetEnumerator lets foreach walk an island directly. It always yields five items, in
    /// this fixed order, null slots included.
    /// </summary>
    public IEnumerator<IslandItem> GetEnumerator()
    {
        yield return Animal;
        yield return Artifact;
        yield return Building;
        yield return Nature;
        yield return Ship;
    }
}
