/*
 * Holds one Facebook user and whether that user is marked for invitation, and matches itself
 * against a name filter.
 */
using MideRel.FacebookConnector.DataObjects;

public class InviteDataObject : IFilterable
{
    public SimpleFacebookUser facebookUser;
    public bool isMarked;

    public InviteDataObject()
    {
    }

    public InviteDataObject(SimpleFacebookUser facebookUser, bool isMarked)
    {
        this.facebookUser = facebookUser;
        this.isMarked = isMarked;
    }

    public bool IncludedInFilter(string filter)
    {
        // Only the name is lowercased, so a lowercase filter gives a case-insensitive substring
        // match.
        return this.facebookUser.FullName.ToLower().Contains(filter);
    }
}
