/*
 * Names the HTTP verbs, with Get as zero and so the default.
 */
namespace BestHTTP
{
    public enum HTTPMethods
    {
        Get,
        Head,
        Post,
        Put,
        Delete,
        Patch
    }
}
