// Stand-in for the game's web service: the attack and steal rules (the targets a spin draws, the attack, the steal).
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json.Linq;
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

        /// <summary>
        /// The part of the victim's cash a steal takes, in percent.
        /// </summary>
        public const int StealPercent = 25;

        /// <summary>
        /// Cash an attack earns per island level of the target: a hit, and a shot that the shield blocked.
        /// </summary>
        public const int AttackHitCash = 3000;
        public const int AttackBlockedCash = 1000;

        #endregion

        #region Variables

        /// <summary>
        /// Each player's attack or steal that a spin gave and that he has not played yet: the spin's answer, which
        /// the next login carries to replay it.
        /// </summary>
        private readonly Dictionary<PlayerRecord, SpinWheelResponse> _storedAttacks = new Dictionary<PlayerRecord, SpinWheelResponse>();

        /// <summary>
        /// The player each player aims at now, and the owners of the islands of his steal, by island index.
        /// </summary>
        private readonly Dictionary<PlayerRecord, PlayerRecord> _targets = new Dictionary<PlayerRecord, PlayerRecord>();
        private readonly Dictionary<PlayerRecord, PlayerRecord[]> _stealOwners = new Dictionary<PlayerRecord, PlayerRecord[]>();

        #endregion

        #region Private Functions

        partial void AddAttackRules()
        {
            AddRule("v3.2/attack/random", Attack);
            AddRule("v3.2/attack/friend", Attack);
            AddRule("v3.2/attack/revenge", Attack);
            AddRule("v3.2/attack/steal", Steal);
            AddRule("v3.2/island/view/revenge", ViewIsland);
            AddRule("v3.2/island/view/news", ViewIsland);
        }

        /// <summary>
        /// The login carries the attack or steal the player left unplayed, to be replayed.
        /// </summary>
        partial void FillAttackLogin(LoginResponse response, PlayerRecord record)
        {
            SpinWheelResponse stored;
            if (_storedAttacks.TryGetValue(record, out stored))
            {
                response.StoredAttackOrSteal = stored;
            }
        }

        /// <summary>
        /// What an attack or steal slot needs, kept until it is played: a computer player to attack, with his island
        /// and the players who attacked or robbed this one; or three islands to steal from, the Cash King's among
        /// them.
        /// </summary>
        private void FillAttackOrSteal(SpinWheelResponse response, PlayerRecord record, WheelEconomyType type)
        {
            if (type == WheelEconomyType.Attack)
            {
                PlayerRecord target = _otherPlayers[_random.Next(_otherPlayers.Count)];
                _targets[record] = target;
                response.RandomAttackTarget = Copy(target.Meta, SimplePlayer.SimplePlayerType.Random);
                response.RandomAttackIsland = target.Island;
                response.RevengeList = RevengeList(record).Select(p => Copy(p.Meta, SimplePlayer.SimplePlayerType.Revenge)).ToArray();
            }
            else
            {
                PlayerRecord[] owners = _otherPlayers.Where(o => o != CashKing()).OrderBy(o => _random.Next()).Take(StealIslandCount - 1)
                    .Concat(new[] { CashKing() }).OrderBy(o => _random.Next()).ToArray();
                _stealOwners[record] = owners;
                response.StealIslands = owners.Select(o => o.Island).ToArray();
            }
            _storedAttacks[record] = response;
        }

        /// <summary>
        /// The computer player with the most cash.
        /// </summary>
        private PlayerRecord CashKing()
        {
            return _otherPlayers.OrderByDescending(o => o.State.Cash).First();
        }

        /// <summary>
        /// The players who attacked or robbed this one, as his news tells, the latest first, each once.
        /// </summary>
        private List<PlayerRecord> RevengeList(PlayerRecord record)
        {
            return record.News.Where(n => (n.Type == NewsType.Attack || n.Type == NewsType.Steal) && n.ByWhom != null)
                .Reverse().Select(n => _otherPlayers.FirstOrDefault(o => o.Meta.Name == n.ByWhom.Name))
                .Where(o => o != null).Distinct().ToList();
        }

        /// <summary>
        /// The player of a friend's Facebook id, of an index into the revenge list or into the news, or null.
        /// </summary>
        private PlayerRecord ChosenPlayer(PlayerRecord record, JObject request)
        {
            string friend = GetString(request, "FriendScopedId");
            if (friend != null)
            {
                return _otherPlayers.FirstOrDefault(o => o.Meta.FBID.ToString() == friend);
            }
            List<PlayerRecord> list = RevengeList(record);
            string revenge = GetString(request, "RevengeIndex");
            int index;
            if (revenge == null)
            {
                List<NewsItem> news = record.News;
                return int.TryParse(GetString(request, "NewsIndex"), out index) && index >= 0 && index < news.Count && news[index].ByWhom != null
                    ? _otherPlayers.FirstOrDefault(o => o.Meta.Name == news[index].ByWhom.Name) : null;
            }
            return int.TryParse(revenge, out index) && index >= 0 && index < list.Count ? list[index] : null;
        }

        /// <summary>
        /// The answer to a request the player may not make now (InvalidRequest), or to one of no known player.
        /// </summary>
        private static BaseServerResponse Refused(BaseServerResponse response, PlayerRecord record)
        {
            if (record != null)
            {
                response.ErrorCode = ErrorCodeType.InvalidRequest;
            }
            return response;
        }

        /// <summary>
        /// "v3.2/island/view/revenge" and "v3.2/island/view/news": the island of the player chosen from the
        /// revenge list or the news, who becomes the target of the player's attack.
        /// </summary>
        private BaseServerResponse ViewIsland(JObject request, string path)
        {
            ViewIslandResponse response;
            PlayerRecord record = Player(request, out response);
            PlayerRecord chosen = record == null ? null : ChosenPlayer(record, request);
            if (chosen == null)
            {
                return Refused(response, record);
            }
            _targets[record] = chosen;
            response.WantedIsland = chosen.Island;
            response.PlayerRankPoints = chosen.Meta.RankPoints;
            FillState(response, record);
            return response;
        }

        /// <summary>
        /// An attack on an item of the target (the spin's, a friend, or one of the revenge list): a shield of the
        /// target blocks it and breaks; else a whole item is damaged and a damaged or unbuilt one destroyed. The
        /// attacker earns cash by the target's island level.
        /// </summary>
        private BaseServerResponse Attack(JObject request, string path)
        {
            AttackResponse response;
            PlayerRecord record = Player(request, out response);
            PlayerRecord target = null;
            if (record != null)
            {
                target = path.EndsWith("random") ? (_targets.TryGetValue(record, out target) ? target : null) : ChosenPlayer(record, request);
            }
            IslandItemType itemType;
            if (target == null || !Enum.TryParse(GetString(request, "ItemType"), out itemType))
            {
                return Refused(response, record);
            }

            int level = Math.Max(1, target.Island.Level);
            record.Statistics.Attacks++;
            if (target.State.Shields > 0)
            {
                target.State.Shields--;
                response.Result = AttackResult.Shield;
                response.GoldGained = AttackBlockedCash * level;
                record.Statistics.AttacksBlocked++;
            }
            else
            {
                IslandItem item = target.Island[itemType];
                bool destroy = item.IsDamaged || item.Level == 0;
                target.Island[itemType] = new IslandItem(true, destroy ? 0 : item.Level);
                response.Result = destroy ? AttackResult.DestroyedItem : AttackResult.DamagedItem;
                response.GoldGained = AttackHitCash * level;
                record.Statistics.SuccessfulAttacks++;
            }
            record.State.Cash += response.GoldGained;
            response.PublicID = target.Uid;
            _storedAttacks.Remove(record);
            _targets.Remove(record);
            FillState(response, record);
            return response;
        }

        /// <summary>
        /// A steal from one of the three islands the spin offered: it takes StealPercent of the owner's cash, all of
        /// it when he is the Cash King, and tells who owned each island, with how much cash, and which one was the
        /// Cash King's.
        /// </summary>
        private BaseServerResponse Steal(JObject request, string path)
        {
            StealResponse response;
            PlayerRecord record = Player(request, out response);
            PlayerRecord[] owners = null;
            int index = GetInt(request, "StealIndex");
            if (record == null || !_stealOwners.TryGetValue(record, out owners) || index < 0 || index >= owners.Length)
            {
                return Refused(response, record);
            }

            response.CashKingIndex = Array.IndexOf(owners, CashKing());
            PlayerRecord victim = owners[index];
            response.StolenAmount = index == response.CashKingIndex ? victim.State.Cash : victim.State.Cash * StealPercent / 100;
            victim.State.Cash -= response.StolenAmount;
            record.State.Cash += response.StolenAmount;
            record.Statistics.Steals++;
            record.Statistics.CashStolen += response.StolenAmount;
            response.IslandIdentities = owners.Select(o => Copy(o.Meta, SimplePlayer.SimplePlayerType.Random)).ToArray();
            response.CashAmounts = owners.Select(o => o.State.Cash).ToArray();
            response.PublicID = victim.Uid;
            _storedAttacks.Remove(record);
            _stealOwners.Remove(record);
            FillState(response, record);
            return response;
        }

        #endregion
    }
}
