/*
 * Newtonsoft.Json model for invite replies whose to key holds a single comma-separated string; it
 * converts them into FBAppInviteResponse.
 */
using Newtonsoft.Json;

namespace MideRel.FacebookConnector.Responses
{
    public class FBAppInviteResponseWithRecipientsBug
    {
        [JsonProperty(PropertyName = "request")]
        public string RequestId;

        [JsonProperty(PropertyName = "to")]
        public string RequestRecipients;

        [JsonProperty(PropertyName = "error")]
        public string Error;

        /// <summary>
        /// Splits on commas without trimming, so "1,2" gives ["1","2"]; a null recipient string
        /// throws.
        /// </summary>
        public FBAppInviteResponse GetCorrectInviteResponse()
        {
            return new FBAppInviteResponse()
            {
                RequestId = RequestId,
                RequestRecipients = RequestRecipients.Split(','),
                Error = Error
            };
        }

    }
}
