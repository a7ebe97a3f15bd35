/*
 * Adds a friend-scoped id and an item type to the BasePlayerRequest credentials; the constructor
 * passes the credentials to the base and stores the other two.
 */
namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    internal class AttackFriendRequest : BasePlayerRequest
    {
        #region Variables

        public string FriendScopedId;
        public string ItemType;
        #endregion

        #region Public Functions

        public AttackFriendRequest(string secretKey, string sessionToken, string businessToken, string friendScopedId, string itemType)
            : base(secretKey, sessionToken, businessToken)
        {
            FriendScopedId = friendScopedId;
            ItemType = itemType;
        }
        #endregion
    }
}
