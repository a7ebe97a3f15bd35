/// <summary>
/// Extra Facebook settings of the Android build. Fast app switch lets the Facebook login go through
/// the installed Facebook app; the game turns it off, so login stays in its own dialog.
/// </summary>
public static class FBExtention
{
    #region Public Properties

    /// <summary>
    /// Whether the Facebook login may switch to the Facebook app (on until SetFastSwitch(false)).
    /// </summary>
    public static bool IsFastSwitchEnabled { get; private set; } = true;
    #endregion

    #region Public Functions

    public static void SetFastSwitch(bool isEnabled)
    {
        IsFastSwitchEnabled = isEnabled;
        Debugger.Log("Facebook fast app switch " + (isEnabled ? "enabled" : "disabled"), Debugger.LogLevelType.Log);
    }
    #endregion
}
