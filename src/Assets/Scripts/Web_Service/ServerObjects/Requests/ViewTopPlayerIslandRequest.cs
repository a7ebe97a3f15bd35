/*
 * Adds an integer top-player index to the three BasePlayerRequest credentials, which the
 * constructor passes through to the base.
 */
namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    internal class ViewTopPlayerIslandRequest : BasePlayerRequest
    {
        #region Variables

        public int TopPlayerIndex;
        #endregion

        #region Public functions

        public ViewTopPlayerIslandRequest(string secretKey, string sessionToken, string businessToken, int topPlayerIndex): base(secretKey, sessionToken, businessToken)
        {
            TopPlayerIndex = topPlayerIndex;
        }
        #endregion
    }
}
