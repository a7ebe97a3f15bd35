/*
 * Names internal protocol kinds: plain HTTP, the zero default, and WebSocket.
 */
namespace BestHTTP
{
    internal enum SupportedProtocols
    {
        HTTP,
        WebSocket
    }
}
