/*
 * Delegate signatures for connector callbacks; each reports success as a bool and a reason string,
 * plus a post ID, request ID or recipients where relevant.
 */
namespace MideRel.FacebookConnector.DataObjects
{
    public class JBFBTypes
    {
        public delegate void FacebookAppInviteCallback(bool didSucceed, string requestId, string[] recipientIds, string reason);

        public delegate void FacebookLoginCallback(bool didSucceed, string reason);

        public delegate void FacebookOpenGraphCallback(bool didSucceed, string postId, string reason);

        public delegate void FacebookPostCallback(bool didSucceed, string postId, string reason);
    }
}
