#region Using Directives

using Assets.Scripts.Web_Service.ServerObjects;
#endregion

/// <summary>
/// Adds a Statistics object to the base server response.
/// </summary>
public class GetStatisticsResponse : BaseServerResponse
{
    #region Variables

    public Statistics Statistics;
    #endregion
}
