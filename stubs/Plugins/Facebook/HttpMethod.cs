// Stand-in for the Facebook SDK (Facebook.Unity): the Graph request methods.
namespace Facebook.Unity
{
    /// <summary>Method of a Graph request.</summary>
    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }
}
