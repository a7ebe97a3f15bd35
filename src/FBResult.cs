/*
 * Single result type that implements four Facebook SDK result interfaces, so one object can be
 * handed to any typed callback. Each copy constructor copies the shared fields plus the one field
 * specific to its source and leaves the others at their defaults. The string constructors build
 * results from raw web replies, and the two-argument form also sets an error.
 */
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

public class FBResult : IAppRequestResult, IGraphResult, ILoginResult, IShareResult
{

    public FBResult(IAppRequestResult other)
    {
        Error = other.Error;
        ResultDictionary = other.ResultDictionary;
        RawResult = other.RawResult;
        Cancelled = other.Cancelled;
        RequestID = other.RequestID;
        To = other.To;
    }

    public FBResult(ILoginResult other)
    {
        Error = other.Error;
        ResultDictionary = other.ResultDictionary;
        RawResult = other.RawResult;
        Cancelled = other.Cancelled;
        AccessToken = other.AccessToken;
    }

    public FBResult(IGraphResult other)
    {
        Error = other.Error;
        ResultDictionary = other.ResultDictionary;
        RawResult = other.RawResult;
        Cancelled = other.Cancelled;
        Texture = other.Texture;
    }

    public FBResult(IShareResult result)
    {
        Error = result.Error;
        ResultDictionary = result.ResultDictionary;
        RawResult = result.RawResult;
        Cancelled = result.Cancelled;
        PostId = result.PostId;

    }

    /// <summary>
    /// Chains to the raw constructor first, so new FBResult(null, "msg") has a null RawResult and
    /// Error "msg".
    /// </summary>
    public FBResult(string raw, string error) : this(raw)
    {
        Error = error;
    }

    public FBResult(string raw)
    {
        RawResult = raw;
    }

    public string Error { get; private set; }

    public IDictionary<string, object> ResultDictionary { get; private set; }

    public string RawResult { get; private set; }

    /// <summary>
    /// Read-only alias of RawResult.
    /// </summary>
    public string Text { get { return RawResult; } }

    public bool Cancelled { get; private set; }

    public IList<object> ResultList { get; private set; }

    public string RequestID { get; private set; }

    public IEnumerable<string> To { get; private set; }

    public Facebook.Unity.AccessToken AccessToken { get; private set; }

    public Texture2D Texture { get; private set; }

    public string PostId { get; private set; }
}
