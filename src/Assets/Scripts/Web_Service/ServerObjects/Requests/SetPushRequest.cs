/*
 * Adds one field to the credentials; IsEnabled is a string, not a bool, so it travels as whatever
 * text the caller supplies.
 */
namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    internal class SetPushRequest : BasePlayerRequest
    {
        #region Variables

        public string IsEnabled;
        #endregion

        #region Public Functions

        public SetPushRequest(string secretKey, string sessionToken, string businessToken, string isEnabled): base(secretKey, sessionToken, businessToken)
        {
            IsEnabled = isEnabled;
        }
        #endregion
    }
}
