// Stand-in for the game's web service: the attack and steal rules (the targets a spin draws, the attack, the steal).
#region Using Directives

using System.Linq;
#endregion

namespace GameServer
{
    public partial class PlayerStore
    {
        #region Constants

        /// <summary>
        /// The islands a steal offers (the client's steal view holds three).
        /// </summary>
        public const int StealIslandCount = 3;

        #endregion

        #region Private Functions

        /// <summary>
        /// What an attack or steal slot needs: a computer player to attack, with his island and the players who
        /// attacked or robbed this one; or the islands to steal from.
        /// </summary>
        private void FillAttackOrSteal(SpinWheelResponse response, PlayerRecord record, WheelEconomyType type)
        {
            if (type == WheelEconomyType.Attack)
            {
                PlayerRecord target = _otherPlayers[_random.Next(_otherPlayers.Count)];
                response.RandomAttackTarget = Copy(target.Meta, SimplePlayer.SimplePlayerType.Random);
                response.RandomAttackIsland = target.Island;
                response.RevengeList = new SimplePlayer[0];
            }
            else
            {
                response.StealIslands = _otherPlayers.OrderBy(o => _random.Next()).Take(StealIslandCount).Select(o => o.Island).ToArray();
            }
        }

        #endregion
    }
}
