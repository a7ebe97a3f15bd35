/*
 * Adds a new name and a new avatar, both strings, to the BasePlayerRequest credentials; the
 * constructor passes the credentials to the base and stores both.
 */
namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    internal class ChangeNameRequest : BasePlayerRequest
    {
        #region Variables

        public string NewName;
        public string NewAvatar;
        #endregion

        #region Public Functions

        public ChangeNameRequest(string secretKey, string sessionToken, string businessToken, string newName, string newAvatar)
            : base(secretKey, sessionToken, businessToken)
        {
            NewName = newName;
            NewAvatar = newAvatar;
        }
        #endregion
    }
}
