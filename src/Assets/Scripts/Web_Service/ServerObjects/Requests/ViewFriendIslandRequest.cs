/*
 * Adds one friend-scoped id to the three BasePlayerRequest credentials; the constructor passes the
 * credentials to the base and stores the id.
 */
namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    internal class ViewFriendIslandRequest : BasePlayerRequest
    {
        #region Variables

        public string FriendScopedId;
        #endregion

        #region Public functions

        public ViewFriendIslandRequest(string secretKey, string sessionToken, string businessToken, string friendScopedId): base(secretKey, sessionToken, businessToken)
        {
            FriendScopedId = friendScopedId;
        }
        #endregion
    }
}
