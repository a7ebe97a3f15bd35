/*
 * Adds a new flag and a new avatar, both strings, to the BasePlayerRequest credentials; the
 * constructor passes the credentials to the base and stores both.
 */
namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    internal class ChangeSettingsRequest : BasePlayerRequest
    {
        #region Variables

        public string NewFlag;
        public string NewAvatar;
        #endregion

        #region Public functions

        public ChangeSettingsRequest(string secretKey, string sessionToken, string businessToken, string newFlag, string newAvatar)
            : base(secretKey, sessionToken, businessToken)
        {
            NewFlag = newFlag;
            NewAvatar = newAvatar;
        }
        #endregion
    }
}
