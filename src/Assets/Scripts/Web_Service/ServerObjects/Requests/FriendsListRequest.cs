/*
 * Adds an array of friend ids to the BasePlayerRequest credentials. The array is stored by
 * reference as passed, and StealRequest builds on this class.
 */
namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    public class FriendsListRequest : BasePlayerRequest
    {
        #region Variables

        // Facebook friends we want to view on our island.
        public string[] FriendFBIDs;
        #endregion

        #region Public functions

        public FriendsListRequest(string secretKey, string sessionToken, string businessToken, string[] friendFbiDs)
            : base(secretKey, sessionToken, businessToken)
        {   
            FriendFBIDs = friendFbiDs;
        }
        #endregion
    }
}
