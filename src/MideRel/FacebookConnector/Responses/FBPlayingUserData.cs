/*
 * Json.NET target for a user profile reply. Each member is bound to a JSON key by its JsonProperty
 * name, so renaming a C# member leaves the expected JSON unchanged, and ScopedId is read from the
 * "id" key. Keys absent from the JSON leave their members at null. ToString joins most fields for
 * logging, but Location, AgeRangeData and BusinessToken are left out.
 */
#region Using Statements
using Newtonsoft.Json;
#endregion

namespace MideRel.FacebookConnector.Responses {
	/// <summary>
	/// Class mapping JSON to API-bound object.
	/// Class contains information about user info in playing context.
	/// </summary>
	public class FBPlayingUserData {
		[JsonProperty( PropertyName = "id" )]
		public string ScopedId {
			get;
			set;
		}

		[JsonProperty( PropertyName = "name" )]
		public string Name {
			get;
			set;
		}

		[JsonProperty( "birthday" )]
		public string Birthday;

		[JsonProperty( "email" )]
		public string Email;

		[JsonProperty( "first_name" )]
		public string FirstName;

		[JsonProperty( "gender" )]
		public string Gender;

		[JsonProperty( "last_name" )]
		public string LastName;

		[JsonProperty( PropertyName = "location" )]
		public string Location;

		/// <summary>
		/// Age range and picture reuse the nested types declared in FBFullResponse.
		/// </summary>
		[JsonProperty( PropertyName = "age_range" )]
		public FBFullResponse.AgeRange AgeRangeData;

		[JsonProperty( "third_party_id" )]
		public string ThirdPartyId;

		[JsonProperty( PropertyName = "picture" )]
		public FBFullResponse.Picture PictureData {
			get;
			set;
		}

		[JsonProperty( PropertyName = "token_for_business" )]
		public string BusinessToken;

		/// <summary>
		/// PictureData appears through its own ToString, and null members print as empty text.
		/// </summary>
		public override string ToString() {
			return string.Format( "ID: {0} Name: {1} Birthday: {2} Email: {3} FirstName: {4} LastName: {5} Gender: {6} ThirdPartyId: {7} Picture: {8}", ScopedId, Name, Birthday, Email, FirstName, LastName, Gender, ThirdPartyId, PictureData );
		}
	}
}
