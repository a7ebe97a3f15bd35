/*
 * Adds a news index, held as a string, to the three BasePlayerRequest credentials, which the
 * constructor passes through to the base.
 */
namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    internal class ViewNewsIslandRequest : BasePlayerRequest
    {
        #region Variables

        public string NewsIndex;
        #endregion

        #region Public functions

        public ViewNewsIslandRequest(string secretKey, string sessionToken, string businessToken, string newsIndex)
            : base(secretKey, sessionToken, businessToken)
        {
            NewsIndex = newsIndex;
        }
        #endregion
    }
}
