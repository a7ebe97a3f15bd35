#region Using Statements
using MideRel.FacebookConnector.DataObjects;
using Newtonsoft.Json;
#endregion

namespace MideRel.FacebookConnector.Responses {
	/// <summary>
	/// Class mapping JSON to API-bound object.
	/// Class contains information from response to sending OpenGraph action.
	/// </summary>
	public class FBOpenGraphResponse {
		/// <summary>
		/// ID of created item, in the event that this is what the user chose to do.
		/// </summary>
		[JsonProperty( PropertyName = "id" )]
		public string Id;

		/// <summary>
		/// error, if exists
		/// </summary>
		[JsonProperty( PropertyName = "error" )]
		public FBErrorResponse Error;
	}
}
