// Stand-in for the BestHTTP SDK: the request class its delegates name (the game sends no BestHTTP request).
namespace BestHTTP
{
    /// <summary>
    /// An HTTP request of BestHTTP. The game's files only name it in delegate types and never make one, so it holds
    /// nothing.
    /// </summary>
    public class HTTPRequest
    {
    }
}
