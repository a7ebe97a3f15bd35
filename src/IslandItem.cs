#region Using Directives

using System;

using UnityEngine;

#endregion
/// <summary>
/// Island item. Represents the player's state of a single island item ( meaning not damaged is built )
/// And 'tween level' - representing the item's level as a multiplication factor.
/// item of level 2 will have twice the amount of benefit of an item of level 1.
/// </summary>
[Serializable]
public class IslandItem : IComparable<IslandItem>
{
    #region Variables
    
    /// <summary>
    /// The item state sent to and from the server.
    /// </summary>
    public bool IsDamaged;
    public int Level;
    #endregion

    #region Public functions

    public IslandItem(bool isDamaged, int level)
    {
        IsDamaged = isDamaged;
        Level = level;
    }

    public IslandItem()
    {
    }

    /// <summary>
    /// This is an equality test, not an ordering. It returns 0 when both level and damage match and
    /// -1 otherwise, even when the arguments are swapped, so it cannot be used for sorting. A null
    /// other throws.
    /// </summary>
    public int CompareTo(IslandItem other)
    {
        if (other.Level == Level && other.IsDamaged == IsDamaged)
        {
            return 0;
        }
        return -1;
    }

    public override string ToString()
    {
        return
              string.Format("IsDamaged: {0} Level: {1}", IsDamaged, Level);
    }
    #endregion
}
