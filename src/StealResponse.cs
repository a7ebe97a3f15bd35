/// <summary>
/// A steal: the amount taken, and who owned each of the steal islands and how much cash each
/// held (both by island index).
/// </summary>
public class StealResponse : BaseServerResponse
{
    #region Variables

    public int StolenAmount;
    public SimplePlayer[] IslandIdentities;
    public int[] CashAmounts;
    /// <summary>
    /// The island that belonged to the Cash King.
    /// </summary>
    public int CashKingIndex;
    /// <summary>
    /// The victim's public id.
    /// </summary>
    public string PublicID;
    #endregion
}
