/*
 * Adds one premium item id to the three BasePlayerRequest credentials; the constructor passes the
 * credentials to the base and stores the id.
 */
namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    internal class FBPremiumInitRequest : BasePlayerRequest
    {
        #region Variables

        public string PremiumItemId;
        #endregion

        #region Public Functions

        public FBPremiumInitRequest(string secretKey, string sessionToken, string businessToken, string premiumItemId)
            : base(secretKey, sessionToken, businessToken)
        {
            PremiumItemId = premiumItemId;
        }
        #endregion
    }
}
