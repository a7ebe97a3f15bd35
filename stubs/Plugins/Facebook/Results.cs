// Stand-in for the Facebook SDK (Facebook.Unity): the result interfaces of its calls, and the one result class the stand-in answers with.
using System.Collections.Generic;
using Facebook.MiniJSON;
using UnityEngine;

namespace Facebook.Unity
{
    /// <summary>What every Facebook call answers.</summary>
    public interface IResult
    {
        /// <summary>The error text, or null when the call worked.</summary>
        string Error { get; }

        /// <summary>The answer's JSON object as a dictionary, or null.</summary>
        IDictionary<string, object> ResultDictionary { get; }

        /// <summary>The answer's JSON text.</summary>
        string RawResult { get; }

        /// <summary>Whether the user cancelled the dialog.</summary>
        bool Cancelled { get; }
    }

    /// <summary>The answer of a Graph request.</summary>
    public interface IGraphResult : IResult
    {
        /// <summary>The answer's JSON array as a list, when it is an array.</summary>
        IList<object> ResultList { get; }

        /// <summary>The picture, for a picture request.</summary>
        Texture2D Texture { get; }
    }

    /// <summary>The answer of the pay dialog (Canvas).</summary>
    public interface IPayResult : IResult
    {
    }

    /// <summary>The answer of a login.</summary>
    public interface ILoginResult : IResult
    {
        /// <summary>The access token of the session, or null when not logged in.</summary>
        AccessToken AccessToken { get; }
    }

    /// <summary>The answer of an app request (an invite).</summary>
    public interface IAppRequestResult : IResult
    {
        /// <summary>Id of the request sent.</summary>
        string RequestID { get; }

        /// <summary>Ids of the users it was sent to.</summary>
        IEnumerable<string> To { get; }
    }

    /// <summary>The answer of a feed share.</summary>
    public interface IShareResult : IResult
    {
        /// <summary>Id of the post made.</summary>
        string PostId { get; }
    }

    /// <summary>
    /// The stand-in's answer to any call: the raw JSON, its dictionary or list, and the call's own values.
    /// </summary>
    internal class StandInResult : IGraphResult, ILoginResult, IAppRequestResult, IShareResult, IPayResult
    {
        public StandInResult(string rawResult, string error = null, bool cancelled = false)
        {
            RawResult = rawResult;
            Error = error;
            Cancelled = cancelled;
            object parsed = Json.Deserialize(rawResult);
            ResultDictionary = parsed as Dictionary<string, object>;
            ResultList = parsed as List<object>;
        }

        public string Error { get; private set; }

        public IDictionary<string, object> ResultDictionary { get; private set; }

        public string RawResult { get; private set; }

        public bool Cancelled { get; private set; }

        public IList<object> ResultList { get; private set; }

        public Texture2D Texture { get; set; }

        public AccessToken AccessToken { get; set; }

        public string RequestID { get; set; }

        public IEnumerable<string> To { get; set; }

        public string PostId { get; set; }
    }
}
