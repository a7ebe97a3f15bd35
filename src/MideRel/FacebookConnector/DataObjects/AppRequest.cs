/*
 * Holds a single public string array field, FriendFBIDs.
 */
using Facebook.Unity;

namespace MideRel.FacebookConnector.DataObjects
{
    public class AppRequest
    {
        public string[] FriendFBIDs;      
    }

}
