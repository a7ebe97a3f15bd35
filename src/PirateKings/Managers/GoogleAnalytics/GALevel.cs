namespace PirateKings.Managers.GoogleAnalytics
{
    /// <summary>
    /// The level (screen) the player is in, e.g. "Game"; later hits are counted against it.
    /// </summary>
    public class GALevel
    {
        #region Public Properties

        public string Name { get; private set; }

        public GoogleTrackType TrackType
        {
            get { return GoogleTrackType.GALevel; }
        }
        #endregion

        #region Public Functions

        public GALevel(string name)
        {
            Name = name;
        }

        public override string ToString()
        {
            return string.Format("{0}\t{1}", TrackType, Name);
        }
        #endregion
    }
}
