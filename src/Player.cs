/*
 * Holds the player's counters and the current cash king as serializable fields; ToString shows
 * only spins, cash and shields.
 */
using System;

/// <summary>
/// Represents the player's state.
/// </summary>
[Serializable]
public class Player
{
    #region Variables

    public int Cash;
    public int Spins;
    public int TotalSpins;
    public int Shields;
    public int RankPoints;
    public SimplePlayer CashKing;
    public int CashKingCash;
    public int CacheIndex;

    #endregion

    #region Public function

    public override string ToString()
    {
        // The format indices are out of order, so the text reads Spins first, then Cash, then
        // Shields.
        return string.Format("Spins: {1} Cash: {0} Shields: {2} ", Cash, Spins, Shields);
    }
    #endregion
}
