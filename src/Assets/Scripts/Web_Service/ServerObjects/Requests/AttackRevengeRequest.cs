/*
 * Adds a revenge index and an item type, both as strings, to the BasePlayerRequest credentials,
 * which the constructor passes through to the base.
 */
namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    internal class AttackRevengeRequest : BasePlayerRequest
    {
        #region Variables

        public string RevengeIndex;
        public string ItemType;
        #endregion

        #region Public functions

        public AttackRevengeRequest(string secretKey, string sessionToken, string businessToken, string revengeIndex, string itemType): base(secretKey, sessionToken, businessToken)
        {
            RevengeIndex = revengeIndex;
            ItemType = itemType;
        }
        #endregion
    }
}
