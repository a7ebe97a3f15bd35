namespace Assets.Scripts.Web_Service.ServerObjects
{
    /// <summary>
    /// Stored as a byte; Gray is 0 and the rest count up, so order matters.
    /// </summary>
    public enum PromotionalBackgroundType : byte
    {
        /// <summary>
        /// used for Popup
        /// </summary>
        Gray = 0,

        /// <summary>
        /// used for full screen
        /// </summary>
        Black,

        /// <summary>
        /// used for floating window
        /// </summary>
        Transparent
    }
}
