/*
 * Newtonsoft.Json model of a Graph error object, mapping message, type, code, subcode, the
 * transient flag, and the user-facing title and message.
 */
using Newtonsoft.Json;

namespace MideRel.FacebookConnector.Responses
{
	public class FBErrorResponse
	{
        [JsonProperty(PropertyName = "message")]
        public string Message;

	    [JsonProperty(PropertyName = "type")]
	    public string Type;

	    /// <summary>
	    /// A missing numeric key leaves the default value of 0.
	    /// </summary>
	    [JsonProperty(PropertyName = "code")]
	    public int ErrorCode;

	    [JsonProperty(PropertyName = "error_subcode")]
	    public int SubCode;

	    [JsonProperty(PropertyName = "is_transient")]
	    public bool IsTransient;

        [JsonProperty(PropertyName = "error_user_title")]
	    public string Reason;

        [JsonProperty(PropertyName = "error_user_msg")]
	    public string ReasonLong;
	}
}
