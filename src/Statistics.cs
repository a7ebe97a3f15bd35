/// <summary>
/// The player's statistics as the profile's statistics panel lists them.
/// </summary>
public class Statistics
{
    #region Variables

    public int TotalSpins;
    public int Attacks;
    public int SuccessfulAttacks;
    public int AttacksBlocked;
    public int Steals;
    public int CashStolen;
    public int TimesAttacked;
    public int TimesStolenFrom;
    public int IslandsCompleted;
    public int ItemsBuilt;
    #endregion
}
