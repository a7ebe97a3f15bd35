/// <summary>
/// Holds the session's login response and the start popups still waiting to be shown
/// (GUIManager.ShowQueuedPopups shows and clears them one by one).
/// </summary>
public static class LoginResponseContainer
{
    #region Properties

    /// <summary>
    /// The response of the last login; null before the first login.
    /// </summary>
    public static LoginResponse LoginResponse { get; set; }

    public static bool AreNewsQueued { get; set; }
    public static bool IsDailyBonusQueued { get; set; }
    public static bool IsFacebookConnectedQueued { get; set; }
    public static bool IsPromotionalQueued { get; set; }
    /// <summary>
    /// Whether the invite popup opens again after the current one closes.
    /// </summary>
    public static bool ShowInvitePopup { get; set; }

    #endregion
}
