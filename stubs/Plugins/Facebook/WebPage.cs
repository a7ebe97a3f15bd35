// Stand-in for the web page that hosts the game's web build: its JavaScript functions, which the game calls through Application.ExternalCall and which hand on to the Facebook JS SDK (here, this stand-in's FB), and its answer to the game's request for the page's HTTP GET parameters.
using System;
using System.Collections.Generic;
using System.Linq;
using Facebook.MiniJSON;
using UnityEngine;

namespace Facebook.Unity
{
    /// <summary>
    /// The page's Facebook functions. Each answers as the SDK's callback would, at once: it sends
    /// "id&lt;separator&gt;reply" to the receiver object that FacebookInit named. GetReferral answers the game's
    /// request for the page's HTTP GET parameters.
    /// </summary>
    public static class WebPage
    {
        private static string _receiver;
        private static string _separator;

        /// <summary>Runs the page's function of that name with the game's arguments.</summary>
        public static void Call(string functionName, object[] args)
        {
            switch (functionName)
            {
                case "FacebookInit":
                    _receiver = (string)args[2];
                    _separator = (string)args[3];
                    FB.Init(() => Answer(args[4], "{}"));
                    break;
                case "FacebookLogin":
                    FB.LogInWithReadPermissions(((string)args[0]).Split(','), result => Answer(args[2], Json.Serialize(new Dictionary<string, object>
                    {
                        { "status", "connected" },
                        { "authResponse", new Dictionary<string, object> { { "accessToken", result.AccessToken.TokenString }, { "userID", result.AccessToken.UserId } } }
                    })));
                    break;
                case "FacebookAPI":
                    var parameters = args[2] == null ? null : ((Dictionary<string, object>)Json.Deserialize((string)args[2])).ToDictionary(pair => pair.Key, pair => Convert.ToString(pair.Value));
                    FB.API((string)args[0], (HttpMethod)Enum.Parse(typeof(HttpMethod), (string)args[1], true), result => Answer(args[3], result.RawResult), parameters);
                    break;
                case "FacebookPost":
                    FB.FeedShare((string)args[0], ToUri(args[1]), (string)args[2], (string)args[3], (string)args[5], ToUri(args[4]), (string)args[6], result => Answer(args[9], result.RawResult));
                    break;
                case "FacebookInvite":
                    var request = (Dictionary<string, object>)Json.Deserialize((string)args[0]);
                    FB.AppRequest((string)request["message"], ToList(request["to"]), Json.Deserialize((string)request["filters"]) as List<object>, ToList(request["exclude_ids"]),
                        request["max_recipients"] == null ? (int?)null : Convert.ToInt32(request["max_recipients"]), (string)request["data"], (string)request["title"], result => Answer(args[1], result.RawResult));
                    break;
                case "FacebookPurchase":
                    var purchase = (Dictionary<string, object>)Json.Deserialize((string)args[0]);
                    FB.Canvas.Pay((string)purchase["product"], (string)purchase["action"], requestId: (string)purchase["request_id"], callback: result => Answer(args[1], result.RawResult));
                    break;
                case "GetReferral":
                    // The page's HTTP GET parameters, to the object and method the game named; the page that hosts
                    // the game here has no address, so no query: an empty one.
                    GameObject.Find((string)args[0]).SendMessage((string)args[1], string.Empty);
                    break;
                case "LogFacebookEvent":
                    FB.LogAppEvent((string)args[0], (float?)args[1], args[2] == null ? null : (Dictionary<string, object>)Json.Deserialize((string)args[2]));
                    break;
                case "LogFacebookPurchase":
                    FB.LogPurchase((float)args[0], (string)args[1], args[2] == null ? null : (Dictionary<string, object>)Json.Deserialize((string)args[2]));
                    break;
            }
        }

        /// <summary>The reply to a callback id, sent to the game's receiver object as the page's SendMessage does.</summary>
        private static void Answer(object callbackId, string reply)
        {
            GameObject.Find(_receiver).SendMessage("OnReceivedCallback", callbackId + _separator + reply);
        }

        private static Uri ToUri(object address)
        {
            return string.IsNullOrEmpty((string)address) ? null : new Uri((string)address);
        }

        private static List<string> ToList(object commaSeparated)
        {
            return string.IsNullOrEmpty((string)commaSeparated) ? null : ((string)commaSeparated).Split(',').ToList();
        }
    }
}
