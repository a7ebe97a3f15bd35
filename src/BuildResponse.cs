#region Using Directives

#endregion

/// <summary>
/// Build response.
/// </summary>
public class BuildResponse : BaseServerResponse
{
    #region Variables
    /// <summary>
    /// The cash spent on the build.
    /// </summary>
    public int CashSpent;

    #endregion
}
