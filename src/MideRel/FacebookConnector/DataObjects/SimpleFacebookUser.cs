/*
 * Flattened view of a Facebook user, holding its ID, full name and picture URL, built either from
 * a deserialized friend entry or from plain strings.
 */
using MideRel.FacebookConnector.Responses;

namespace MideRel.FacebookConnector.DataObjects
{
    public class SimpleFacebookUser
    {
        public SimpleFacebookUser(FBFullResponse.Friends.FriendData rawData)
        {
            ScopedId = rawData.ScopedId;
            FullName = rawData.Name;
            // Reads through PictureData.Data, so both levels must be non-null in the friend entry,
            // or this throws.
            PictureUrl = rawData.PictureData.Data.URL;
        }

        public SimpleFacebookUser(string scopedId, string fullName, string pictureUrl)
        {
            ScopedId = scopedId;
            FullName = fullName;
            PictureUrl = pictureUrl;
        }

        public string ScopedId { get; private set; }
        public string FullName { get; private set; }
        public string PictureUrl { get; private set; }

        public override string ToString()
        {
            return string.Format("SimpleFacebookUser - ID: {0} Full Name: {1} Picture: {2}", ScopedId, FullName, PictureUrl);
        }
    }
}
