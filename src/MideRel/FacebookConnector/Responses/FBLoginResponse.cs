/*
 * Newtonsoft.Json model of a web login reply: a status string and an authResponse block holding
 * the access token, user ID, expiry and signed request. The web connector reads the access token
 * from it and stores nothing when authResponse is absent.
 */
using Newtonsoft.Json;

namespace MideRel.FacebookConnector.Responses
{
    public class FBLoginResponse
    {
        #region nested classes

        public class FBAuthResponse
        {
            [JsonProperty(PropertyName = "accessToken")]
            public string AccessToken;

            [JsonProperty(PropertyName = "userID")]
            public string UserID;

            [JsonProperty(PropertyName = "expiresIn")]
            public int ExpiresIn;

            [JsonProperty(PropertyName = "signedRequest")]
            public string SignedRequest; 

        }

        #endregion

        [JsonProperty(PropertyName = "status")]
        public string Status;

        [JsonProperty(PropertyName = "authResponse")]
        public FBAuthResponse AuthResponse { get; set; }
    }
}
