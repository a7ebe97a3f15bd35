/// <summary>
/// Another player's island, for viewing or attacking, and his rank points.
/// </summary>
public class ViewIslandResponse : BaseServerResponse
{
    #region Variables

    public PlayerIsland WantedIsland;
    public int PlayerRankPoints;
    #endregion
}
