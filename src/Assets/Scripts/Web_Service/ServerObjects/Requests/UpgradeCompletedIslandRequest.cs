/*
 * Adds a byte island index to the BasePlayerRequest credentials; the field is lower-case, unlike
 * the fields of the other requests.
 */
namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    public class UpgradeCompletedIslandRequest : BasePlayerRequest
    {
        #region Variables

        public byte islandIndex;
        #endregion

        #region Public functions

        public UpgradeCompletedIslandRequest(string secretKey, string sessionToken, string businessToken, byte islandIndex)
            : base(secretKey, sessionToken, businessToken)
        {
            this.islandIndex = islandIndex;
        }
        #endregion
    }
}
