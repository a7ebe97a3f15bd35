#region Using Directives

#endregion

/// <summary>
/// A wheel spin: the slot it stopped on (see WheelEconomy.GetEconomyForSlot), and for an attack
/// or steal slot the islands and players to play it on.
/// </summary>
public class SpinWheelResponse : BaseServerResponse
{
    #region Variables

    public int SlotId;
    public bool DidReceiveFBBonus;

    /// <summary>
    /// Attack slot: the player to attack and his island.
    /// </summary>
    public SimplePlayer RandomAttackTarget;
    public PlayerIsland RandomAttackIsland;
    /// <summary>
    /// Attack slot: the players who attacked or robbed this one lately.
    /// </summary>
    public SimplePlayer[] RevengeList;

    /// <summary>
    /// Steal slot: the three islands to choose from.
    /// </summary>
    public PlayerIsland[] StealIslands;
    #endregion
}
