/// <summary>
/// Adds a claimed amount and the new bucket amount to the base response.
/// </summary>
public class ClaimCompleteIslandsBucketResponse : BaseServerResponse
{
    #region Variables
    public int ClaimAmount;

    public int NewBucketAmount;
    #endregion
}
