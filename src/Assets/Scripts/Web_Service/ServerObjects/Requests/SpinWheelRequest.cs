/*
 * Adds an integer ExpectedResult to the BasePlayerRequest credentials. A second constructor fills
 * it with DEFAULT_EXPECTED_RESULT when the caller gives none.
 */
namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    /// <summary>
    /// Wheel spin request.
    /// </summary>
    internal class SpinWheelRequest : BasePlayerRequest
    {
        #region Variables

        public const int DEFAULT_EXPECTED_RESULT = -1;
        public int ExpectedResult;
        #endregion

        #region Public functions

        public SpinWheelRequest(string secretKey, string sessionToken, string businessToken, int expectedResult) : base(secretKey, sessionToken, businessToken)
        {
            ExpectedResult = expectedResult;
        }

        /// <summary>
        /// Chains to the four-argument constructor, so ExpectedResult becomes -1.
        /// </summary>
        public SpinWheelRequest(string secretKey, string sessionToken, string businessToken) : this(secretKey, sessionToken, businessToken, DEFAULT_EXPECTED_RESULT) { }
        #endregion
    }
}
