// Stand-in for the Facebook SDK (Facebook.Unity): the one local user who logs in, the friends it holds, and the saved session.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace Facebook.Unity
{
    /// <summary>
    /// The local Facebook account: one user (an id made once per install and kept in
    /// <c>&lt;persistentDataPath&gt;/facebook/user.json</c>), three friends who play the game and three who can be
    /// invited, and the saved login session (<c>facebook/session.json</c>), as the SDK keeps it between runs.
    /// </summary>
    internal static class LocalAccount
    {
        /// <summary>Days a login's token lasts.</summary>
        private const int TokenDays = 60;

        /// <summary>A friend: app-scoped id and name.</summary>
        internal class Friend
        {
            public Friend(string id, string name)
            {
                Id = id;
                Name = name;
            }

            public string Id { get; private set; }

            public string Name { get; private set; }
        }

        private class SavedUser
        {
            public string Id;
        }

        private class SavedSession
        {
            public string Token;
            public string UserId;
            public List<string> Permissions;
            public DateTime Expires;
            public DateTime LastRefresh;
        }

        public const string FirstName = "Local";
        public const string LastName = "Player";

        /// <summary>Friends who play the game (Graph's "friends" edge).</summary>
        public static readonly Friend[] PlayingFriends =
        {
            new Friend("10000000000000001", "Avery Friend"),
            new Friend("10000000000000002", "Blake Friend"),
            new Friend("10000000000000003", "Casey Friend")
        };

        /// <summary>Friends who can be invited (Graph's "invitable_friends" edge; their ids are invite tokens).</summary>
        public static readonly Friend[] InvitableFriends =
        {
            new Friend("AVinvitable0000000000000001", "Drew Invitee"),
            new Friend("AVinvitable0000000000000002", "Emery Invitee"),
            new Friend("AVinvitable0000000000000003", "Finley Invitee")
        };

        private static readonly System.Random _random = new System.Random();
        private static string _userId;

        #region Properties

        /// <summary>The user's full name.</summary>
        public static string Name
        {
            get { return FirstName + " " + LastName; }
        }

        /// <summary>The user's app-scoped id, the same on every run of this install.</summary>
        public static string UserId
        {
            get
            {
                if (_userId == null)
                {
                    string path = PathOf("user.json");
                    SavedUser saved = Read<SavedUser>(path);
                    if (saved == null || string.IsNullOrEmpty(saved.Id))
                    {
                        saved = new SavedUser { Id = "10" + RandomDigits(13) };
                        Write(path, saved);
                    }
                    _userId = saved.Id;
                }
                return _userId;
            }
        }

        #endregion

        #region Methods

        /// <summary>A token for the user with these permissions, from now on.</summary>
        public static AccessToken NewToken(IEnumerable<string> permissions)
        {
            DateTime now = DateTime.UtcNow;
            return new AccessToken("EAAL" + RandomDigits(40), UserId, now.AddDays(TokenDays), permissions, now);
        }

        /// <summary>The saved session's token, or null when there is none or it has expired.</summary>
        public static AccessToken LoadSession()
        {
            SavedSession saved = Read<SavedSession>(PathOf("session.json"));
            if (saved == null || saved.UserId != UserId || saved.Expires <= DateTime.UtcNow)
            {
                return null;
            }
            return new AccessToken(saved.Token, saved.UserId, saved.Expires, saved.Permissions ?? new List<string>(), saved.LastRefresh);
        }

        /// <summary>Saves the session of that token.</summary>
        public static void SaveSession(AccessToken token)
        {
            Write(PathOf("session.json"), new SavedSession
            {
                Token = token.TokenString,
                UserId = token.UserId,
                Permissions = new List<string>(token.Permissions),
                Expires = token.ExpirationTime,
                LastRefresh = token.LastRefresh ?? DateTime.UtcNow
            });
        }

        /// <summary>Forgets the saved session.</summary>
        public static void DeleteSession()
        {
            string path = PathOf("session.json");
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        /// <summary>A string of random digits.</summary>
        public static string RandomDigits(int count)
        {
            var chars = new char[count];
            lock (_random)
            {
                for (int i = 0; i < count; i++)
                {
                    chars[i] = (char)('0' + _random.Next(10));
                }
            }
            return new string(chars);
        }

        private static string PathOf(string file)
        {
            return Path.Combine(Path.Combine(Application.persistentDataPath, "facebook"), file);
        }

        private static T Read<T>(string path) where T : class
        {
            if (!File.Exists(path))
            {
                return null;
            }
            try
            {
                return JsonConvert.DeserializeObject<T>(File.ReadAllText(path));
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static void Write(string path, object value)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonConvert.SerializeObject(value, Formatting.Indented));
        }

        #endregion
    }
}
