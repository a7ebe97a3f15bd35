/// <summary>
/// A promo code used: what it gave. The error code tells an unknown, expired, used-up or
/// already-used code.
/// </summary>
public class PromoCodeResponse : BaseServerResponse
{
    #region Variables

    public PromoType PromoType;
    public int Amount;
    #endregion
}
