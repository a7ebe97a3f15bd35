namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    /// <summary>
    /// Buy Request. Passed as an argument to the WebServiceCall<T> function 
    /// </summary>
    internal class IslandItemRequest : BasePlayerRequest
    {
        #region Variables

        public string ItemType;
        #endregion

        #region Public Functions

        /// <summary>
        /// ItemType is passed as a string.
        /// </summary>
        public IslandItemRequest(string secretKey, string sessionToken, string businessToken, string itemType)
            : base(secretKey, sessionToken, businessToken)
        {
            ItemType = itemType;
        }
        #endregion
    }
}
