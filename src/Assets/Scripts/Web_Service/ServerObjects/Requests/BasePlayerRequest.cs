namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    // This is used by all requests to the server that require the player to be logged in.
    public class BasePlayerRequest
    {
        #region Variables
        public string secretKey { get; set; }
        public string sessionToken { get; set; }
        public string businessToken { get; set; }

        #endregion
        #region Public functions

        public BasePlayerRequest(string secretKey, string sessionToken, string businessToken)
        {
            this.secretKey = secretKey;
            this.sessionToken = sessionToken;
            this.businessToken = businessToken;
        }
        #endregion
    }
}
