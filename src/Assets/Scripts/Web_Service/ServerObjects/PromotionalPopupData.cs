/*
 * Describes a promotional popup: its images, its identifiers, the premium item type, its behavior,
 * its background type and extra string data.
 */
namespace Assets.Scripts.Web_Service.ServerObjects
{
    public class PromotionalPopupData
    {
        #region Variables

        public string ActionButtonImageURL;
        public string ContentImageURL;
        public string PromotionId;
        public PromotionalPopupType PromotionalPopupType;
        public InAppType PremiumItemType;
        public string ExtraData;
        public PromotionalBehaviorType Behavior;
        public PromotionalBackgroundType BackgroundType;

        /// <summary>
        /// The offsets come in X/Y pairs for the close button, the popup centre and the action
        /// button; each pair is two separate floats rather than one vector.
        /// </summary>
        public float CloseButtonOffsetX;
        public float CloseButtonOffsetY;
        public float CenterPopupOffsetX;
        public float CenterPopupOffsetY;
        public float ButtonOffsetX;
        public float ButtonOffsetY;
        #endregion
    }
}
