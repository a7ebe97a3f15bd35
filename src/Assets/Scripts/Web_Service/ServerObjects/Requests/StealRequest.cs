/*
 * Extends FriendsListRequest with a byte StealIndex, so one instance carries the credentials, the
 * friend id array and the index.
 */
#region Using Directives


#endregion

namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    public class StealRequest : FriendsListRequest
    {
        #region Variables

        public byte StealIndex;
        #endregion

        #region Public functions

        public StealRequest(string secretKey, string sessionToken, string businessToken, byte stealIndex, string[] friendFbiDs)
            : base(secretKey, sessionToken, businessToken, friendFbiDs)
        {   
            StealIndex = stealIndex;
            FriendFBIDs = friendFbiDs;
        }
        #endregion
    }
}
