#region Using Directives

using Assets.Scripts.Web_Service.ServerObjects;
#endregion

/// <summary>
/// Reads the A/B-tested client settings out of a login response.
/// </summary>
public static class ABVariableManager
{
    #region Public Functions

    /// <summary>
    /// The promotional icon the login response asks for (null when it sends none).
    /// </summary>
    public static PromotionalIconData GetPromotionalIconDataFromLoginResponse(LoginResponse loginResponse)
    {
        return loginResponse == null ? null : loginResponse.PromotionalIconData;
    }

    #endregion
}
