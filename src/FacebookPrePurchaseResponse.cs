/// <summary>
/// Adds a purchase id string to the base server response.
/// </summary>
public class FacebookPrePurchaseResponse : BaseServerResponse
{
    #region Variables

    public string PurchaseID;
    #endregion
}
