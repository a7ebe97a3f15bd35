namespace MideRel
{
    /// <summary>
    /// A setting the server hands the client. Named only by an alias (AnalyticsManager); the
    /// values themselves travel as DynamicParameter name/value pairs in the login response.
    /// </summary>
    public class ServerParameter
    {
    }
}
