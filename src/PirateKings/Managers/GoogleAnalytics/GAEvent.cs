namespace PirateKings.Managers.GoogleAnalytics
{
    /// <summary>
    /// An analytics event: a category and an action, e.g. ("GameEvent", "Launch").
    /// </summary>
    public class GAEvent
    {
        #region Public Properties

        public string Category { get; private set; }

        public string Action { get; private set; }

        /// <summary>
        /// The same for every instance.
        /// </summary>
        public GoogleTrackType TrackType
        {
            get { return GoogleTrackType.GAEvent; }
        }
        #endregion

        #region Public Functions

        public GAEvent(string category, string action)
        {
            Category = category;
            Action = action;
        }

        public override string ToString()
        {
            // Tab-separated: track type, category and action, in that order.
            return string.Format("{0}\t{1}\t{2}", TrackType, Category, Action);
        }
        #endregion
    }
}
