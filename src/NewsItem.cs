/*
 * Represents one news event. It records its own creation time, so that LocalEventTime can be
 * derived from the relative SecondsAgo value. ToString picks a text form by Type, and CompareTo
 * orders items by SecondsAgo.
 */
#region Using Directives

using System;
#endregion

/// <summary>
/// News item.
/// </summary>
public class NewsItem : INewsItem, IComparable<INewsItem>
{
    #region Variables
    private readonly DateTime _createTime;
    #endregion

    #region Public functions
    
    public NewsItem()
    {
        // The clock is read once, at construction, so LocalEventTime is measured from when this
        // object was created, not from when it is read.
        _createTime = DateTime.Now;
    }
    #endregion

    #region Public Properties

    public AttackNewsData AttackData { get; set; }

    public SimplePlayer ByWhom { get; set; }

    public StealNewsData StealData { get; set; }

    public NewsType Type { get; set; }

    public PromoNewsData PromoData { get; set; }

    public string StringData { get; set; }

    public int SecondsAgo { get; set; }

    public DateTime LocalEventTime
    {
        // Example: an item created at 12:00:00 with SecondsAgo 90 gives 11:58:30.
        get { return _createTime.AddSeconds(-SecondsAgo); }
    }
    #endregion

    #region Public Functions

    public override string ToString()
    {
        try
        {
            var itemData = "";
            switch (Type)
            {
                case NewsType.Attack:
                    // Each case reads only the sub-objects that fit its Type; a null one throws
                    // here and is caught below.
                    itemData = "by " + ByWhom.Name + " " + AttackData;
                    break;
                case NewsType.Steal:
                    itemData = StealData.StolenAmount + " by " + ByWhom.Name;
                    break;
                case NewsType.PromoUse:
                    itemData = PromoData.Type + ": " + PromoData.Amount;
                    break;
                case NewsType.InviteFBFriend:
                    itemData = "Name: " + ByWhom.Name + ", FBID: " + ByWhom.FBID;
                    break;
                default:
                    itemData = StringData;
                    break;
            }
            return string.Format("NewsItem({0}: {1})", Type, itemData);
        }
        catch
        {
            // Any exception while building the text, such as a missing ByWhom or data object,
            // yields this fixed string instead of propagating.
            return "NewsItem(<Failed to convert to string>)";
        }
    }

    #endregion

    public int CompareTo( INewsItem other )
    {
        // Smaller SecondsAgo sorts first, so an ascending sort lists the most recent news first:
        // 10 seconds ago comes before 300.
        return SecondsAgo.CompareTo( other.SecondsAgo );
    }
}
