/*
 * Adds an item id and a receipt signature to the BasePlayerRequest credentials; the constructor
 * passes the credentials to the base and stores the other two.
 */
namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    internal class GooglePlayPurchaseRequest : BasePlayerRequest
    {
        #region Variables

        public string ItemId;
        public string ReceiptSignature;
        #endregion

        #region Public Functions

        public GooglePlayPurchaseRequest(string secretKey, string sessionToken, string businessToken, string itemId, string receiptSignature)
            : base(secretKey, sessionToken, businessToken)
        {
            ItemId = itemId;
            ReceiptSignature = receiptSignature;
        }
        #endregion
    }
}
