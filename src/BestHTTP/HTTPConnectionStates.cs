/*
 * Lists internal connection states, from Initial, which is the zero default, through Closed.
 */
namespace BestHTTP
{
    internal enum HTTPConnectionStates
    {
        Initial,
        Processing,
        Redirected,
        Upgraded,
        WaitForProtocolShutdown,
        WaitForRecycle,
        Free,
        AbortRequested,
        TimedOut,
        Closed
    }
}
