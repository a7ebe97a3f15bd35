/*
 * Adds four strings to the BasePlayerRequest credentials: referral, deep link, sub-publisher and
 * platform. Here the platform is free text, unlike the PlatformType enum used by other requests.
 */
namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    internal class SetReferralRequest : BasePlayerRequest
    {
        #region Variables

        public string Referral;
        public string DeepLink;
        public string SubPublisher;
        public string Platform;
        #endregion

        #region Public Functions

        public SetReferralRequest(string secretKey, string sessionToken, string businessToken, string referral, string deepLink, string subPublisher, string platform)
            : base(secretKey, sessionToken, businessToken)
        {
            Referral = referral;
            Platform = platform;
            DeepLink = deepLink;
            SubPublisher = subPublisher;
        }
        #endregion
    }
}
