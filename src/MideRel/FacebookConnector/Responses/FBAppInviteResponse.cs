/*
 * Newtonsoft.Json model of an app invite reply, mapping the request, to and error keys; recipients
 * arrive as a string array.
 */
using Newtonsoft.Json;

namespace MideRel.FacebookConnector.Responses
{
    public class FBAppInviteResponse
    {
        [JsonProperty(PropertyName = "request")]
        public string RequestId;

        [JsonProperty(PropertyName = "to")]
        public string[] RequestRecipients;

        [JsonProperty(PropertyName = "error")]
        public string Error;
    }
}
