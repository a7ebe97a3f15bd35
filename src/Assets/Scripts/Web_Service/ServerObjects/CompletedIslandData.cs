/*
 * Pairs an island index with its upgrade level, both stored as bytes; the parameterless
 * constructor leaves both at zero.
 */
namespace Assets.Scripts.Web_Service.ServerObjects
{
    public class CompletedIslandData
    {
        #region Variables

        public byte IslandIndex;
        public byte UpgradeLevel;
        #endregion

        #region Public Functions

        public CompletedIslandData(byte islandIndex, byte upgradeLevel)
        {
            IslandIndex = islandIndex;
            UpgradeLevel = upgradeLevel;
        }

        public CompletedIslandData()
        {
        }

        #endregion
    }
}
