#region Using Directives

using Assets.Scripts.Web_Service.ServerObjects;
#endregion

/// <summary>
/// Base server response.
/// </summary>
public class BaseServerResponse
{
    #region Variables

    public Player PlayerState;
    public ErrorCodeType ErrorCode;
    public NewsItem[] News;
    public PlayerIsland Island;
    
    /// <summary>
    /// Indicates that we are not spinning because the next spin has yet been claimed.
    /// 0 indicates that the player can spin.
    /// </summary>
    public int NextSpinClaimSeconds;
    public bool DidIncrementCacheIndex;
    public CashKingDuple[] IncentivizedResults;
    
    /// <summary>
    /// Gets a value indicating whether this response is the response object contains legal data.
    /// </summary>
    /// <value><c>true</c> if is valid; otherwise, <c>false</c>.</value>
    public virtual bool IsValid
    {
        // Only ErrorCodeType.OK counts as valid.
        get { return ErrorCode == ErrorCodeType.OK; }
    }
    /// <summary>
    /// This is set only on the synthetic response built by ConnectionFailure, and is false for real
    /// server responses.
    /// </summary>
    public virtual bool IsConnectionFailure { get; set; }
    #endregion
}
