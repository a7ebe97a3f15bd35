/// <summary>
/// One slot of the wheel: what it gives (cash, attack, steal, spins, shield) and how much.
/// </summary>
public class WheelSegmentEconomy
{
    #region Variables

    public WheelEconomyType EconomyType;
    /// <summary>
    /// The amount won (cash or spins); 1 for attack, steal and shield.
    /// </summary>
    public int Amount;
    #endregion

    #region Public Functions

    public WheelSegmentEconomy()
    {
    }

    public WheelSegmentEconomy(WheelEconomyType economyType, int amount)
    {
        EconomyType = economyType;
        Amount = amount;
    }

    public override string ToString()
    {
        return EconomyType + " " + Amount;
    }

    #endregion
}
