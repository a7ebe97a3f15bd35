/*
 * Adds one purchase id to the three BasePlayerRequest credentials; the constructor passes the
 * credentials to the base and stores the id.
 */
namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    internal class FBPremiumStatusRequest: BasePlayerRequest
    {
        #region Variables

        public string PurchaseId;
        #endregion

        #region Public Functions

        public FBPremiumStatusRequest(string secretKey, string sessionToken, string businessToken, string purchaseId)
            : base(secretKey, sessionToken, businessToken)
        {
            PurchaseId = purchaseId;
        }
        #endregion
    }
}
