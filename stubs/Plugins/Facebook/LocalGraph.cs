// Stand-in for the Facebook SDK (Facebook.Unity): the Graph API, answered from the local account (no network).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Facebook.MiniJSON;
using UnityEngine;

namespace Facebook.Unity
{
    /// <summary>
    /// Answers Graph requests from <see cref="LocalAccount"/>, with JSON in Graph's shape: "me" (or the user's id)
    /// with its fields ("?fields=id,name,picture,permissions,friends...,invitable_friends...,currency..."), a
    /// friend's id, and the edges "permissions" (GET, and DELETE to take the app's permissions back), "friends",
    /// "invitable_friends", "picture" (with a blank texture), "feed" (POST) and Open Graph actions
    /// ("me/namespace:action", POST). Anything else answers Graph's error for an unsupported request.
    /// </summary>
    internal static class LocalGraph
    {
        private static readonly Regex VersionPrefix = new Regex(@"^v\d+\.\d+/");

        /// <summary>The answer to a request made with that token (null when not logged in).</summary>
        public static StandInResult Answer(string query, HttpMethod method, IDictionary<string, string> formData, AccessToken token)
        {
            if (token == null)
            {
                return Error("An active access token must be used to query information about the current user.", "OAuthException", 2500);
            }

            string request = (query ?? string.Empty).Trim().TrimStart('/');
            request = VersionPrefix.Replace(request, string.Empty);

            string path = request;
            var parameters = new Dictionary<string, string>();
            int questionMark = request.IndexOf('?');
            if (questionMark >= 0)
            {
                path = request.Substring(0, questionMark);
                foreach (string pair in request.Substring(questionMark + 1).Split('&'))
                {
                    if (pair.Length == 0)
                    {
                        continue;
                    }
                    int equals = pair.IndexOf('=');
                    string key = equals >= 0 ? pair.Substring(0, equals) : pair;
                    string value = equals >= 0 ? pair.Substring(equals + 1) : string.Empty;
                    parameters[Uri.UnescapeDataString(key)] = Uri.UnescapeDataString(value);
                }
            }
            if (formData != null)
            {
                foreach (KeyValuePair<string, string> pair in formData)
                {
                    parameters[pair.Key] = pair.Value;
                }
            }

            string[] segments = path.Trim('/').Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (segments.Length == 0 || segments.Length > 2)
            {
                return Unsupported(method, path);
            }

            string node = segments[0];
            bool isMe = node == "me" || node == token.UserId;
            LocalAccount.Friend friend = FindFriend(node);
            if (!isMe && friend == null)
            {
                return Unsupported(method, path);
            }

            string fields;
            parameters.TryGetValue("fields", out fields);

            if (segments.Length == 1)
            {
                if (method != HttpMethod.GET)
                {
                    return Unsupported(method, path);
                }
                return Ok(isMe ? UserFields(fields, token) : FriendFields(friend, fields));
            }

            string edge = segments[1];
            string nodeId = isMe ? token.UserId : friend.Id;
            switch (edge)
            {
                case "permissions":
                    if (!isMe)
                    {
                        break;
                    }
                    if (method == HttpMethod.DELETE)
                    {
                        // Answers success but leaves the token's permissions as they are, unlike
                        // Graph, where this takes the app's permissions back.
                        return Ok(new Dictionary<string, object> { { "success", true } });
                    }
                    if (method == HttpMethod.GET)
                    {
                        return Ok(Permissions(token));
                    }
                    break;

                case "friends":
                    if (isMe && method == HttpMethod.GET)
                    {
                        return Ok(FriendsEdge(token));
                    }
                    break;

                case "invitable_friends":
                    if (isMe && method == HttpMethod.GET)
                    {
                        return Ok(InvitableEdge(token));
                    }
                    break;

                case "picture":
                    if (method == HttpMethod.GET)
                    {
                        StandInResult picture = Ok(Picture());
                        // Graph answers this edge with the image itself by default; this stub
                        // gives JSON and a blank 50x50 texture.
                        picture.Texture = new Texture2D(50, 50);
                        return picture;
                    }
                    break;

                case "feed":
                    if (isMe && method == HttpMethod.POST)
                    {
                        string postId = token.UserId + "_" + LocalAccount.RandomDigits(15);
                        ServiceLog.Write("facebook", "feed", parameters);
                        StandInResult post = Ok(new Dictionary<string, object> { { "id", postId } });
                        post.PostId = postId;
                        return post;
                    }
                    break;

                default:
                    if (isMe && method == HttpMethod.POST && edge.IndexOf(':') > 0)
                    {
                        var logged = new Dictionary<string, object> { { "action", edge }, { "parameters", parameters } };
                        ServiceLog.Write("facebook", "opengraph", logged);
                        return Ok(new Dictionary<string, object> { { "id", LocalAccount.RandomDigits(16) } });
                    }
                    break;
            }

            return Unsupported(method, path);
        }

        /// <summary>The user's fields asked for (id and name when none are named).</summary>
        private static Dictionary<string, object> UserFields(string fields, AccessToken token)
        {
            var result = new Dictionary<string, object>();
            bool hasEmail = HasPermission(token, "email");
            foreach (string field in SplitFields(fields))
            {
                switch (field)
                {
                    case "id":
                        result["id"] = token.UserId;
                        break;
                    case "name":
                        result["name"] = LocalAccount.Name;
                        break;
                    case "first_name":
                        result["first_name"] = LocalAccount.FirstName;
                        break;
                    case "last_name":
                        result["last_name"] = LocalAccount.LastName;
                        break;
                    case "email":
                        if (hasEmail)
                        {
                            result["email"] = "local.player@example.com";
                        }
                        break;
                    case "age_range":
                        result["age_range"] = new Dictionary<string, object> { { "min", 21 } };
                        break;
                    case "picture":
                        result["picture"] = Picture();
                        break;
                    case "third_party_id":
                        result["third_party_id"] = "tp" + token.UserId;
                        break;
                    case "token_for_business":
                        result["token_for_business"] = "tfb" + token.UserId;
                        break;
                    case "permissions":
                        result["permissions"] = Permissions(token);
                        break;
                    case "friends":
                        result["friends"] = FriendsEdge(token);
                        break;
                    case "invitable_friends":
                        result["invitable_friends"] = InvitableEdge(token);
                        break;
                    case "currency":
                        result["currency"] = new Dictionary<string, object>
                        {
                            { "user_currency", "USD" },
                            { "currency_exchange", 10 },
                            { "currency_exchange_inverse", 0.1 },
                            { "usd_exchange", 1 },
                            { "usd_exchange_inverse", 1 },
                            { "currency_offset", 100 }
                        };
                        break;
                }
            }
            if (!result.ContainsKey("id"))
            {
                result["id"] = token.UserId;
            }
            return result;
        }

        /// <summary>A friend's fields asked for: id, name and picture.</summary>
        private static Dictionary<string, object> FriendFields(LocalAccount.Friend friend, string fields)
        {
            var result = new Dictionary<string, object>();
            foreach (string field in SplitFields(fields))
            {
                if (field == "name")
                {
                    result["name"] = friend.Name;
                }
                else if (field == "picture")
                {
                    result["picture"] = Picture();
                }
            }
            result["id"] = friend.Id;
            return result;
        }

        /// <summary>The base names of a fields list (modifiers such as ".limit(5000).fields(name)" dropped).</summary>
        private static List<string> SplitFields(string fields)
        {
            var names = new List<string>();
            if (string.IsNullOrEmpty(fields))
            {
                names.Add("id");
                names.Add("name");
                return names;
            }

            int depth = 0;
            var current = new StringBuilder();
            foreach (char c in fields + ",")
            {
                if (c == '(' || c == '{')
                {
                    depth++;
                }
                else if (c == ')' || c == '}')
                {
                    depth--;
                }

                if (c == ',' && depth == 0)
                {
                    string field = current.ToString().Trim();
                    int end = field.IndexOfAny(new[] { '.', '{', '(' });
                    if (end >= 0)
                    {
                        // Modifiers such as .limit() are dropped, so edges asked for in fields
                        // come back whole, while Graph applies them.
                        field = field.Substring(0, end);
                    }
                    if (field.Length > 0)
                    {
                        names.Add(field);
                    }
                    current.Length = 0;
                }
                else
                {
                    current.Append(c);
                }
            }
            return names;
        }

        private static Dictionary<string, object> Permissions(AccessToken token)
        {
            var data = new List<object>();
            foreach (string permission in token.Permissions)
            {
                // Every permission on the token is listed as granted; Graph also lists declined
                // ones with status "declined".
                data.Add(new Dictionary<string, object> { { "permission", permission }, { "status", "granted" } });
            }
            return new Dictionary<string, object> { { "data", data } };
        }

        private static Dictionary<string, object> FriendsEdge(AccessToken token)
        {
            var data = new List<object>();
            if (HasPermission(token, "user_friends"))
            {
                foreach (LocalAccount.Friend friend in LocalAccount.PlayingFriends)
                {
                    data.Add(FriendEntry(friend));
                }
            }
            return new Dictionary<string, object>
            {
                { "data", data },
                { "summary", new Dictionary<string, object> { { "total_count", data.Count } } }
            };
        }

        private static Dictionary<string, object> InvitableEdge(AccessToken token)
        {
            var data = new List<object>();
            if (HasPermission(token, "user_friends"))
            {
                foreach (LocalAccount.Friend friend in LocalAccount.InvitableFriends)
                {
                    data.Add(FriendEntry(friend));
                }
            }
            return new Dictionary<string, object> { { "data", data } };
        }

        private static Dictionary<string, object> FriendEntry(LocalAccount.Friend friend)
        {
            return new Dictionary<string, object>
            {
                { "name", friend.Name },
                { "picture", Picture() },
                { "id", friend.Id }
            };
        }

        /// <summary>A picture entry: a silhouette with no address, since the local users have no photos.</summary>
        private static Dictionary<string, object> Picture()
        {
            return new Dictionary<string, object>
            {
                {
                    "data", new Dictionary<string, object>
                    {
                        { "is_silhouette", true }
                    }
                }
            };
        }

        private static LocalAccount.Friend FindFriend(string id)
        {
            foreach (LocalAccount.Friend friend in LocalAccount.PlayingFriends)
            {
                if (friend.Id == id)
                {
                    return friend;
                }
            }
            return null;
        }

        private static bool HasPermission(AccessToken token, string permission)
        {
            foreach (string granted in token.Permissions)
            {
                if (granted == permission)
                {
                    return true;
                }
            }
            return false;
        }

        private static StandInResult Ok(object value)
        {
            return new StandInResult(Json.Serialize(value));
        }

        private static StandInResult Unsupported(HttpMethod method, string path)
        {
            return Error(string.Format(CultureInfo.InvariantCulture, "Unsupported {0} request: {1}", method.ToString().ToLowerInvariant(), path), "GraphMethodException", 100);
        }

        private static StandInResult Error(string message, string type, int code)
        {
            var error = new Dictionary<string, object>
            {
                { "error", new Dictionary<string, object> { { "message", message }, { "type", type }, { "code", code } } }
            };
            return new StandInResult(Json.Serialize(error), message);
        }
    }
}
