using System;
using System.Text;

using MideRel.Extensions;

namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    /// <summary>
    /// Login request.
    /// </summary>
    public class LoginRequest
    {
        #region Variables

        public string DeviceToken;
        public string Email;
        public string FBID;
        public string FBName;
        public string[] FriendFBIDs;
        public string GCID;
        public int GameVersion;
        public PlatformType Platform;
        public string UDID;
        public string BusinessToken;
        public string AccessToken;
        #endregion

        #region Public functions

        public LoginRequest()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LoginRequest"/> class.
        /// </summary>
        /// <param name="udid">Udid.</param>
        /// <param name="gcid">Gcid.</param>
        /// <param name="fbid">Fbid.</param>
        /// <param name="deviceToken">Device token.</param>
        /// <param name="fbName">Fb name.</param>
        /// <param name="gameVersion">Game version.</param>
        /// <param name="platform">Platform.</param>
        /// <param name="friendFbiDs">Friend fbi ds.</param>
        /// <param name="email">Email.</param>
        /// <param name="businessToken">Business token.</param>
        /// <param name="accessToken">Access token.</param>
        public LoginRequest(string udid, string gcid, string fbid, string deviceToken, string fbName, int gameVersion, PlatformType platform, string[] friendFbiDs, string email, string businessToken, string accessToken)
        {
            UDID = udid;
            GCID = gcid;
            FBID = fbid;
            DeviceToken = deviceToken;
            FBName = fbName;
            GameVersion = gameVersion;
            Platform = platform;
            FriendFBIDs = friendFbiDs;
            Email = email;
            BusinessToken = businessToken;
            AccessToken = accessToken;
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents the current <see cref="Assets.Scripts.Web_Service.ServerObjects.Requests.LoginRequest"/>.
        /// </summary>
        /// <returns>A <see cref="System.String"/> that represents the current <see cref="Assets.Scripts.Web_Service.ServerObjects.Requests.LoginRequest"/>.</returns>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.AppendLine("[LoginRequest]");
            sb.AppendLine("UDID: " + UDID);
            sb.AppendLine("GCID: " + GCID);
            sb.AppendLine("FBID: " + FBID);
            sb.AppendLine("DeviceToken: " + DeviceToken);
            sb.AppendLine("FBName: " + FBName);
            sb.AppendLine("GameVersion: " + GameVersion);
            sb.AppendLine("Platform: " + Platform);
            sb.AppendLine("Email: " + Email);
            sb.AppendLine("BusinessToken: " + BusinessToken);
            sb.AppendLine("AccessToken: " + AccessToken);

            // IsNullOrEmpty is an extension method, so calling it on a null array does not throw.
            if (!FriendFBIDs.IsNullOrEmpty())
            {
                sb.AppendLine("[FriendFBIDs]");
                foreach (var friendFbid in FriendFBIDs)
                {
                    sb.AppendLine(friendFbid);
                }
            }
            return sb.ToString();
        }
        #endregion
        
        /// <summary>
        /// Unknown is 100 rather than the next number in sequence, so that adding platforms does
        /// not move it. The value sent to the server is the number, not the name.
        /// </summary>
        public enum PlatformType : byte 
        {
            Unknown = 100,
            IPhonePlayer = 0,
            Android = 1,
            Facebook = 2

        }
    }
}
