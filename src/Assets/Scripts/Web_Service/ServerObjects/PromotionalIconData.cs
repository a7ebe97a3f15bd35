/*
 * Describes a promotional icon: its image URL, its promotion type and whether a timer is shown.
 */
namespace Assets.Scripts.Web_Service.ServerObjects
{
    public class PromotionalIconData
    {
        #region Variables

        public string ContentImageURL;
        public PromotionalIconType PromotionType;
        public bool TimerEnabled;
        #endregion
    }
}
