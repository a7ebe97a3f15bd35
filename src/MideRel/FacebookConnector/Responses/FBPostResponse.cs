#region Using Statements
using Newtonsoft.Json;
#endregion

namespace MideRel.FacebookConnector.Responses {
	/// <summary>
	/// Class mapping JSON to API-bound object.
	/// Class contains information about response to post a feed on wall.
	/// </summary>
	public class FBPostResponse {
		/// <summary>
		/// False when the field is absent, so a missing "cancelled" reads as not cancelled.
		/// </summary>
		[JsonProperty( PropertyName = "cancelled" )]
		public bool Cancelled;

		/// <summary>
		/// Either Id or PostId may be filled depending on which reply shape arrives; check both.
		/// </summary>
		[JsonProperty( PropertyName = "id" )]
		public string Id;

		[JsonProperty( PropertyName = "post_id" )]
		public string PostId;
	}
}
