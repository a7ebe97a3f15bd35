using System.Collections.Generic;
using MideRel.FacebookConnector.DataObjects;

namespace Assets.Scripts.Managers
{
    /// <summary>
    /// The game's Facebook Open Graph stories: a completed island, an attack and a steal. Each is an
    /// action of the game's Open Graph namespace with the story's details as parameters, posted
    /// through FacebookProxy (which skips the post without publish permissions).
    /// </summary>
    public static class OpenGraph
    {
        #region Constants

        private const string ACTION_COMPLETE = "complete";
        private const string ACTION_ATTACK = "attack";
        private const string ACTION_STEAL = "steal";

        private const string PARAM_ISLAND = "island";
        private const string PARAM_PLAYER = "player";
        private const string PARAM_TARGET = "target";
        private const string PARAM_ITEM = "item";
        private const string PARAM_RESULT = "result";
        private const string PARAM_AMOUNT = "amount";
        private const string PARAM_CASH_KING = "cash_king";
        #endregion

        #region Public Functions

        /// <summary>
        /// The player completed the island of that level.
        /// </summary>
        public static void PostCompleteIsland(int islandLevel, string firstName,
            JBFBTypes.FacebookOpenGraphCallback callback = null)
        {
            var parameters = new Dictionary<string, string>
            {
                { PARAM_ISLAND, islandLevel.ToString() },
                { PARAM_PLAYER, firstName ?? string.Empty }
            };
            FacebookProxy.Instance.PostToOpenGraph(ACTION_COMPLETE, parameters, callback);
        }

        /// <summary>
        /// The player attacked another player's item on an island of that level.
        /// </summary>
        public static void PostIslandAttack(int islandLevel, IslandItemType targetItem, string firstName, AttackResult result,
            string targetName, JBFBTypes.FacebookOpenGraphCallback callback = null)
        {
            var parameters = new Dictionary<string, string>
            {
                { PARAM_ISLAND, islandLevel.ToString() },
                { PARAM_ITEM, IslandItemNameConverter.GetItemName(targetItem) },
                { PARAM_PLAYER, firstName ?? string.Empty },
                { PARAM_RESULT, result.ToString() },
                { PARAM_TARGET, targetName ?? string.Empty }
            };
            FacebookProxy.Instance.PostToOpenGraph(ACTION_ATTACK, parameters, callback);
        }

        /// <summary>
        /// The player stole cash from another player.
        /// </summary>
        public static void PostIslandSteal(bool didFindCashKing, string firstName, long stolenAmount, string targetName,
            JBFBTypes.FacebookOpenGraphCallback callback = null)
        {
            var parameters = new Dictionary<string, string>
            {
                { PARAM_AMOUNT, stolenAmount.ToString() },
                { PARAM_CASH_KING, didFindCashKing ? "1" : "0" },
                { PARAM_PLAYER, firstName ?? string.Empty },
                { PARAM_TARGET, targetName ?? string.Empty }
            };
            FacebookProxy.Instance.PostToOpenGraph(ACTION_STEAL, parameters, callback);
        }
        #endregion
    }
}
