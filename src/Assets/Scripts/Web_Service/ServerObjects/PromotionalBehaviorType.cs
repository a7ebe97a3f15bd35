namespace Assets.Scripts.Web_Service.ServerObjects
{
    /// <summary>
    /// Byte-backed; PerDay is 0, so an unset value means PerDay.
    /// </summary>
    public enum PromotionalBehaviorType : byte
    {
        /// <summary>
        /// shows once per day but on every session
        /// </summary>
        PerDay = 0,

        /// <summary>
        /// shows on once per session, so at most once per day
        /// </summary>
        PerSession
    }
}
