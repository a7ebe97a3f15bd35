/*
 * Extends the base response with gold gained, an attack result, the victim's updated island and a
 * public id.
 */
using Assets.Scripts.Web_Service.ServerObjects;

/// <summary>
/// Attack response.
/// </summary>
public class AttackResponse :BaseServerResponse
{
    #region Variables

    public int GoldGained;
    public AttackResult Result;
    
    public PlayerIsland UpdatedVictimIsland;
    public string PublicID;
    #endregion
}
