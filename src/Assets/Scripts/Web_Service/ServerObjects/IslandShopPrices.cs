/*
 * Carries an int array of base prices and a float array of price steps.
 */
namespace Assets.Scripts.Web_Service.ServerObjects
{
    public class IslandShopPrices
    {
        #region Variables

        public int[] BasePrices;
        public float[] PriceSteps;
        #endregion
    }
}
