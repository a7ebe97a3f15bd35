/*
 * Adds a revenge index, held as a string, to the three BasePlayerRequest credentials, which the
 * constructor passes through to the base.
 */
namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    internal class ViewRevengeIslandRequest : BasePlayerRequest
    {
        #region Variables

        public string RevengeIndex;
        #endregion

        #region Public functions

        public ViewRevengeIslandRequest(string secretKey, string sessionToken, string businessToken, string revengeIndex): base(secretKey, sessionToken, businessToken)
        {
            RevengeIndex = revengeIndex;
        }
        #endregion
    }
}
