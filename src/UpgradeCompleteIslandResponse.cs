/// <summary>
/// A completed island upgraded (a pirate bought): the gold bucket's amount afterwards.
/// </summary>
public class UpgradeCompleteIslandResponse : BaseServerResponse
{
    #region Variables

    public int CurrentBucketCashAmount;
    #endregion
}
