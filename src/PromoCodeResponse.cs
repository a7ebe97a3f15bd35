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

    /// <summary>
    /// A code the server refused is still a valid answer: the error code tells why (SettingsMenu
    /// shows a popup for each).
    /// </summary>
    public override bool IsValid
    {
        get
        {
            return base.IsValid || ErrorCode == ErrorCodeType.PromoDoesntExist || ErrorCode == ErrorCodeType.PromoTappedOut
                || ErrorCode == ErrorCodeType.PromoExpired || ErrorCode == ErrorCodeType.PlayerAlreadyUsedPromo;
        }
    }
}
