/// <summary>
/// A reward: an amount of one kind (spins, cash, slot spins).
/// </summary>
public class CashKingDuple
{
    #region Variables

    public InAppType Type;
    public int Amount;
    #endregion
}
