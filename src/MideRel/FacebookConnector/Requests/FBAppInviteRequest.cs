/*
 * Input for an app invite. The web connector serializes these fields into its apprequests payload,
 * and null target or exclude ID arrays become empty strings.
 */
using System.Collections.Generic;
using MideRel.FacebookConnector.DataObjects;
namespace MideRel.FacebookConnector.Requests
{
    public class FBAppInviteRequest
    {
        public JBFBTypes.FacebookAppInviteCallback Callback;
        public string Message;
        public string[] TargetIds;
        public List<object> Filters = null;
        public string[] ExcludeIds = null;
        public int? MaxRecipients = null;
        public string Data = null;
        public string Title;
    }
}
