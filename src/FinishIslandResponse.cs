using Assets.Scripts.Web_Service;
using Assets.Scripts.Web_Service.ServerObjects;

public class FinishIslandResponse : BaseServerResponse
{
    #region Variables

    public IslandShopPrices NewIslandShopPrice;
    public CompletedIslandEconomy PreviousCompletedIslandEconomy;
    /// <summary>
    /// The wheel economy.
    /// Always dump the existing one and replace with the new one.
    /// in case decimal statistics state create drifts with the server.
    /// </summary>
    public WheelEconomyData WheelEconomy;
    #endregion

    #region Public Properties

    public override bool IsValid
    {
        // An OK response without WheelEconomy counts as invalid, since that data is always
        // replaced as a whole.
        get { return base.IsValid && WheelEconomy != null;}
    }
    #endregion
}
