// Stand-in for the Facebook SDK (Facebook.Unity): the access token of the logged-in session.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    /// <summary>
    /// The access token of a session: its text, the user's id, the permissions granted and when it expires.
    /// </summary>
    public class AccessToken
    {
        public AccessToken(string tokenString, string userId, DateTime expirationTime, IEnumerable<string> permissions, DateTime? lastRefresh)
        {
            TokenString = tokenString;
            UserId = userId;
            ExpirationTime = expirationTime;
            Permissions = new List<string>(permissions);
            LastRefresh = lastRefresh;
        }

        #region Properties

        /// <summary>The token of the logged-in session, or null when nobody is logged in.</summary>
        public static AccessToken CurrentAccessToken { get; internal set; }

        /// <summary>The token's text, sent with Graph requests.</summary>
        public string TokenString { get; private set; }

        /// <summary>When the token stops working.</summary>
        public DateTime ExpirationTime { get; private set; }

        /// <summary>The permissions granted.</summary>
        public IEnumerable<string> Permissions { get; private set; }

        /// <summary>The app-scoped id of the user.</summary>
        public string UserId { get; private set; }

        /// <summary>When the token was last refreshed.</summary>
        public DateTime? LastRefresh { get; private set; }

        #endregion
    }
}
