/*
 * Adds attribution data to the BasePlayerRequest credentials: an id string, the raw attribution
 * text, a game version and a platform. The platform reuses LoginRequest.PlatformType. One field is
 * renamed for Newtonsoft.Json serialization.
 */
#region Using Directives

using Newtonsoft.Json;
#endregion

namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    public class SetAttributionDataRequest : BasePlayerRequest
    {
        #region Variables

        /// <summary>
        /// Newtonsoft.Json writes and reads this field under the key "AppsFlyerID" instead of its
        /// C# name.
        /// </summary>
        [JsonProperty("AppsFlyerID")]
        public string AppsFlyerId;

        public string RawAttributionData;
        public int GameVersion;
        public LoginRequest.PlatformType Platform;
        #endregion

        #region Public functions

        public SetAttributionDataRequest(string secretKey, string sessionToken, string businessToken, string appsFlyerId, string rawAttributionData, int gameVersion, LoginRequest.PlatformType platform)
            : base(secretKey, sessionToken, businessToken)
        {
            RawAttributionData = rawAttributionData;
            GameVersion = gameVersion;
            Platform = platform;
            AppsFlyerId = appsFlyerId;
        }
        #endregion
    }
}
