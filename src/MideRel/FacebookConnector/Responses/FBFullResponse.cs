/*
 * Newtonsoft.Json model of a Graph reply that combines the player's data with friends who play,
 * invitable friends and granted permissions. Each nested class mirrors one level of the JSON, so a
 * friend entry carries picture.data.url. Friend entries feed SimpleFacebookUser, and the ToString
 * overrides format the data for logs.
 */
using System.Text;
using MideRel.FacebookConnector.DataObjects;
using Newtonsoft.Json;
using UnityEngine;


namespace MideRel.FacebookConnector.Responses
{
    public class FBFullResponse : FBPlayingUserData
    {
        #region nested classes

        public class AgeRange
        {
            [JsonProperty(PropertyName = "max")]
            public string Max;

            [JsonProperty(PropertyName = "min")]
            public string Min;
        }

        /// <summary>
        /// Shared by both friends and invitable_friends; Data is the array under the data key.
        /// </summary>
        public class Friends
        {
            [JsonProperty(PropertyName = "data")]
            public FriendData[] Data { get; set; }

            public class FriendData
            {
                [JsonProperty(PropertyName = "name")]
                public string Name { get; set; }

                [JsonProperty(PropertyName = "id")]
                public string ScopedId { get; set; }

                [JsonProperty(PropertyName = "picture")]
                public Picture PictureData { get; set; }

                public override string ToString()
                {
                    return string.Format("Name: {0} ScopedID: {1} PictureData: {2}", Name, ScopedId, PictureData);
                }

            }
        }

        public class Permissions
        {
            [JsonProperty(PropertyName = "data")]
            public FBPermissionsResponse.Permissions.Permission[] Data;

            public override string ToString()
            {
                // A missing data array prints as an empty string instead of throwing.
                if (Data == null)
                {
                    return string.Empty;
                }
                var outputString = new StringBuilder();
                foreach (var permission in Data)
                {
                    outputString.AppendFormat("{0}/n/r", permission);
                }
                return outputString.ToString();
            }

            public class Permission
            {
                [JsonProperty(PropertyName = "permission")]
                public FacebookPermission.NameType PermissionType;

                [JsonProperty(PropertyName = "status")]
                public FacebookPermission.StatusType Status;

                public override string ToString()
                {
                    return string.Format("Permission type '{0}', status: {1}", PermissionType, Status);
                }
            }
        }

        /// <summary>
        /// Mirrors the two-level picture shape {"picture":{"data":{...}}}, so from a friend entry
        /// the URL sits at PictureData.Data.URL.
        /// </summary>
        public class Picture
        {
            [JsonProperty(PropertyName = "data")]
            public PictureData Data { get; set; }

            public override string ToString()
            {
                // Returns an empty string when the inner data is missing.
                if (Data == null)
                {
                    return string.Empty;
                }
                else
                {
                    return string.Format("IsSilhouette: {0} URL: {1}", Data.IsSilhouette, Data.URL);
                }
            }

            public class PictureData
            {
                [JsonProperty(PropertyName = "is_silhouette")]
                public bool IsSilhouette { get; set; }

                [JsonProperty(PropertyName = "url")]
                public string URL { get; set; }

            }

        }


        #endregion

        /// <summary>
        /// Null when the reply has no friends key.
        /// </summary>
        [JsonProperty(PropertyName = "friends")]
        public Friends PlayingFriendsData { get; set; }

        [JsonProperty(PropertyName = "invitable_friends")]
        public Friends InvitableFriendsData { get; set; }

        [JsonProperty(PropertyName = "permissions")]
        public Permissions UserPermissions;
    }
}
