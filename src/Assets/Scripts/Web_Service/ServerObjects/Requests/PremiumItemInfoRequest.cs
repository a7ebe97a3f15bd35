/*
 * Adds one item id to the three BasePlayerRequest credentials; the constructor passes the
 * credentials to the base and stores the id.
 */
namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    internal class PremiumItemInfoRequest : BasePlayerRequest
    {
        #region Variables

        public string ItemId;
        #endregion

        #region Public Functions

        public PremiumItemInfoRequest(string secretKey, string sessionToken, string businessToken, string itemId)
            : base(secretKey, sessionToken, businessToken)
        {
            ItemId = itemId;
        }
        #endregion
    }
}
