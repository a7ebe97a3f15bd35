/*
 * Adds an item id and a transaction id to the three credential strings of BasePlayerRequest; the
 * constructor passes the credentials to the base and stores the other two.
 */
namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    internal class AppStorePurchaseRequest : BasePlayerRequest
    {
        #region Variables

        public string ItemId;
        public string TransactionId;
        #endregion

        #region Public functions

        public AppStorePurchaseRequest(string secretKey, string sessionToken, string businessToken, string itemId, string transactionId)
            : base(secretKey, sessionToken, businessToken)
        {
            ItemId = itemId;
            TransactionId = transactionId;
        }
        #endregion
    }
}
