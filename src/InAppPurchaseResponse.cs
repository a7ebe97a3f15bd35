/*
 * Adds a purchase result, a transaction id, a purchase type, an amount and a premium item id to
 * the base response.
 */
using Assets.Scripts.Web_Service.ServerObjects;

public class InAppPurchaseResponse : BaseServerResponse
{
    #region Variables

    public string Result;
    public string TransactionID;
    public InAppType PurchaseType;
    
    public int Amount;
    public string PremiumItemId;
    #endregion
}
