/// <summary>
/// Fixed client settings.
/// </summary>
public static class StaticParameters
{
    #region Constants

    /// <summary>
    /// The server type of the live game (analytics use the live keys on it).
    /// </summary>
    public const CKMClient.ServerType CK_PRODUCTION_SERVER = CKMClient.ServerType.Production;

    #endregion
}
