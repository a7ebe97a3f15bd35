#region Using Directives

using System;
#endregion

/// <summary>
/// Another player (or the player himself) as lists, news and islands show him: name, avatar,
/// flag, Facebook id and rank points.
/// </summary>
[Serializable]
public class SimplePlayer : IFilterable, IComparable<SimplePlayer>
{
    #region Enums

    /// <summary>
    /// Why the player is in a list.
    /// </summary>
    public enum SimplePlayerType
    {
        Friend,
        Invite,
        Me,
        News,
        Random,
        Revenge
    }

    #endregion

    #region Variables

    public string Name;
    public byte Avatar;
    public byte Flag;
    /// <summary>
    /// The player's Facebook id; 0 when he has not connected Facebook.
    /// </summary>
    public long FBID;
    public int RankPoints;
    public SimplePlayerType PlayerType;
    /// <summary>
    /// A short code for what he did to the player in a revenge list: "s" stole, "b" attack
    /// blocked, "d" damaged, "D" destroyed.
    /// </summary>
    public string ExtraData;

    #endregion

    #region Public Functions

    /// <summary>
    /// True when the name contains the filter (the filter is lowercase).
    /// </summary>
    public bool IncludedInFilter(string filter)
    {
        return !string.IsNullOrEmpty(Name) && Name.ToLower().Contains(filter);
    }

    /// <summary>
    /// The leaderboards' order: more rank points first.
    /// </summary>
    public int CompareTo(SimplePlayer other)
    {
        return other.RankPoints.CompareTo(RankPoints);
    }

    public override string ToString()
    {
        return string.Format("SimplePlayer({0}, FBID: {1}, {2})", Name, FBID, PlayerType);
    }

    #endregion
}
