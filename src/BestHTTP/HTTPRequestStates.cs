using System.Net.Sockets;

namespace BestHTTP
{
    /// <summary>
    /// Values are positional, starting at Initial = 0; add new states only after TimedOut to keep
    /// existing numbers. Only Initial is documented as safe for changing request properties, and
    /// Finished is the only state documented to carry a readable response.
    /// </summary>
    public enum HTTPRequestStates
    {
        // The request is in its initial state. When it's in this state, you can adjust its properties.
        Initial,
        
        // The plugin queued up the request for processing. You shouldn't change its properties when it's in this state.
        Queued,
        
        // The request is being sent out to the server.
        Processing,
        
        // Successfully finished. The result can be read from the response property of the HTTPRequest class.
        Finished,
        
        // An error occured while processing the request. More info available in the response's Message property. In this case, there is no response on the HTTPRequest.
        Error,
        
        // If you call the Abort(). After the current connection closed, it's state set to this.
        Aborted,

        /// <summary>
        /// Error occured while connecting to the server. The SocketException can be read from the Exception property. See the Exceptions property if there is more than one SocketException as it contains all.
        /// </summary>
        ConnectionTimedOut,
        
        /// <summary>
        /// If a request timed out for more times than the request.MaxRetries, it this state it gets set. More info can be found on HTTPRequest's Exceptions property. See the Exceptions property if there is more than one SocketException as it contains all.
        /// </summary>
        TimedOut
    }
}
