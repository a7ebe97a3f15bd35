// Stand-in for the BestHTTP SDK: the response class its delegates name (the game sends no BestHTTP request).
namespace BestHTTP
{
    /// <summary>
    /// The response to a BestHTTP request. The game's files only name it in delegate types, so it holds nothing.
    /// </summary>
    public class HTTPResponse
    {
    }
}
