#region Using Directives

#endregion

/// <summary>
/// Steal news data: what another player stole from this one.
/// </summary>
public class StealNewsData
{
    #region Variables
    public int StolenAmount;

    #endregion

    #region Public functions

    public override string ToString()
    {
        return "Stolen amount: " + StolenAmount;
    }

    #endregion
}
