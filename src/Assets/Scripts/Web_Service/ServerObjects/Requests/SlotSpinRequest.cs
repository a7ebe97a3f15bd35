/*
 * Adds a readonly SlotMachineResultType ExpectedResult to the BasePlayerRequest credentials. It is
 * set once in the constructor and cannot change afterwards.
 */
namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    public class SlotSpinRequest : BasePlayerRequest
    {
        #region Variables
        public readonly SlotMachineResultType ExpectedResult;
        #endregion

        #region Public functions

        public SlotSpinRequest(string secretKey, string sessionToken, string businessToken, SlotMachineResultType expectedResult) : base(secretKey, sessionToken, businessToken)
        {
            ExpectedResult = expectedResult;
        }
        #endregion
    }
}
