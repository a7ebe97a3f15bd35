/// <summary>
/// The economy of a completed island: per pirate (upgrade) level, the cash it produces each hour,
/// the price of buying that level, and the gold bucket's capacity.
/// Index 0 is the island with no pirates.
/// </summary>
public class CompletedIslandEconomy
{
    #region Variables

    /// <summary>
    /// Cash produced each hour, by upgrade level.
    /// </summary>
    public int[] ProductionRates;
    /// <summary>
    /// Price of reaching each upgrade level (index 0 is free).
    /// </summary>
    public int[] UpgradePrices;
    /// <summary>
    /// How much cash the island adds to the gold bucket's capacity, by upgrade level.
    /// </summary>
    public int[] BucketCaps;
    #endregion
}
