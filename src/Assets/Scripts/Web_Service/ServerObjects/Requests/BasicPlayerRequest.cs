/*
 * Carries only the three credential strings of BasePlayerRequest, adding no fields or behavior of
 * its own.
 */
namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    internal class BasicPlayerRequest : BasePlayerRequest
    {
        #region Public functions

        public BasicPlayerRequest(string secretKey, string sessionToken, string businessToken)
            : base(secretKey, sessionToken, businessToken)
        {
        }
        #endregion
    }
}
