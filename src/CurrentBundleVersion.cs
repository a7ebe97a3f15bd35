/// <summary>
/// Keeps track of the current bundle version.
/// </summary>
public static class CurrentBundleVersion {
    /// <summary>
    /// Same number as UnformattedVersion with the dots removed; keep both in step.
    /// </summary>
    public static readonly string Version = "250";
    public static readonly string UnformattedVersion = "2.5.0";
}
