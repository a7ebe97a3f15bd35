/*
 * Json.NET mapping for a permissions reply shaped as a permissions object holding a data array.
 * Each entry carries a permission name and a status, which are read into
 * FacebookPermission.NameType and FacebookPermission.StatusType.
 */
#region Using Statements
using MideRel.FacebookConnector.DataObjects;
using Newtonsoft.Json;
#endregion

namespace MideRel.FacebookConnector.Responses {
	/// <summary>
	/// Class mapping JSON to API-bound object.
	/// Response contains information about player permissions request.
	/// </summary>
	public class FBPermissionsResponse {
		[JsonProperty( PropertyName = "permissions" )]
		public Permissions UserPermissions;

		public class Permissions {
			[JsonProperty( PropertyName = "data" )]
			public Permission[] Data;

			public class Permission {
				[JsonProperty( PropertyName = "permission" )]
				public FacebookPermission.NameType PermissionType;

				[JsonProperty( PropertyName = "status" )]
				public FacebookPermission.StatusType Status;

				/// <summary>
				/// Gives one readable line per entry for logs, showing the type and status values.
				/// </summary>
				public override string ToString() {
					return string.Format( "Permission type '{0}', status: {1}", PermissionType, Status );
				}
			}
		}
	}
}
