/// <summary>
/// Get how many slot spins the player can make from a single spin(one token can be used to make multiple free spins)
/// </summary>
public class GetSlotSpinsAmountResponse : BaseServerResponse
{
    #region Variables

    /// <summary>
    /// Tokens can fund several free spins.
    /// </summary>
    public bool HasFreeSpin;
    public int SlotSpinTokens;
    #endregion
}
