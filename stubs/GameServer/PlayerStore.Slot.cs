// Stand-in for the game's web service: the slot machine's rules (the spin, the free token, the treasure chest).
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

        public const int StartingSlotTokens = 3;

        /// <summary>
        /// The environment variable that names FreeSlotTokenSeconds, when set (e.g. "10").
        /// </summary>
        public const string FreeSlotTokenSecondsVariable = "GAME_SERVER_FREE_TOKEN_SECONDS";

        public const int SlotChestCash = 250000;

        /// <summary>
        /// The share of a pirate's cash that Win7 (attack) and Win8 (steal) take, for pirates with at least
        /// SlotRaidMinimumCash.
        /// </summary>
        public const float SlotRaidShare = 0.05f;
        public const int SlotRaidMinimumCash = 1000;

        /// <summary>
        /// Cash of Win1 to Win6, and the weight of each result in the draw (Win1 to Win8).
        /// </summary>
        private static readonly int[] SlotCash = { 1000, 5000, 10000, 25000, 50000, 500000 };
        private static readonly int[] SlotWeights = { 40, 25, 15, 9, 5, 1, 3, 2 };

        #endregion

        #region Nested Types

        /// <summary>
        /// One player's slot machine: his bought tokens, when his free token is back (now or earlier: he has it)
        /// and the free tokens he used since the chest was last opened.
        /// </summary>
        public class SlotRecord
        {
            public int Tokens = StartingSlotTokens;
            public DateTime FreeTokenTime = DateTime.MinValue;
            public int FreeSpinsSinceChest;

            public bool HasFreeToken
            {
                get { return DateTime.Now >= FreeTokenTime; }
            }
        }

        #endregion

        #region Variables

        /// <summary>
        /// A used free token comes back this many seconds later, a day unless FreeSlotTokenSecondsVariable sets it.
        /// </summary>
        public static int FreeSlotTokenSeconds = 24 * 3600;

        private readonly Dictionary<PlayerRecord, SlotRecord> _slots = new Dictionary<PlayerRecord, SlotRecord>();
        private readonly Random _slotRandom = new Random();

        #endregion

        #region Public Functions

        /// <summary>
        /// The player's slot machine (a new one with the starting tokens and the free token on first use).
        /// </summary>
        public SlotRecord Slot(PlayerRecord record)
        {
            SlotRecord slot;
            if (!_slots.TryGetValue(record, out slot))
            {
                slot = new SlotRecord();
                _slots[record] = slot;
            }
            return slot;
        }

        /// <summary>
        /// The free token spins still needed before the chest opens.
        /// </summary>
        public int FreeSpinsToOpenChest(PlayerRecord record)
        {
            return Math.Max(0, NewVariables().slot_treasure_open_free_spin_amount - Slot(record).FreeSpinsSinceChest);
        }

        #endregion

        #region Private Functions

        partial void AddSlotRules()
        {
            FreeSlotTokenSeconds = SecondsSetting(FreeSlotTokenSecondsVariable, FreeSlotTokenSeconds);
            AddRule("v3.2/spin/slot", (request, path) =>
                SlotAnswer<SlotSpinResponse>(request, (response, record) => SpinSlot(request, response, record)));
            AddRule("v3.2/spin/slot/get", (request, path) => SlotAnswer<GetSlotSpinsAmountResponse>(request, GetSlotTokens));
            AddRule("v3.2/slot/chest", (request, path) => SlotAnswer<OpenChestResponse>(request, OpenSlotChest));
        }

        partial void FillSlotLogin(LoginResponse response, PlayerRecord record)
        {
            SlotRecord slot = Slot(record);
            response.SlotSpinTokens = slot.Tokens;
            response.HasFreeSlotSpin = slot.HasFreeToken;
            response.NextFreeSlotSpinSeconds = NextFreeSlotSpinSeconds(slot);
            response.FreeSpinsToOpenChest = FreeSpinsToOpenChest(record);
        }

        /// <summary>
        /// "v3.2/spin/slot": takes the free token if the player has it, else a bought one, draws a result (the
        /// expected one when the request names it) and pays it out in cash.
        /// </summary>
        private void SpinSlot(JObject request, SlotSpinResponse response, PlayerRecord record)
        {
            SlotRecord slot = Slot(record);
            if (slot.HasFreeToken)
            {
                slot.FreeTokenTime = DateTime.Now.AddSeconds(FreeSlotTokenSeconds);
                slot.FreeSpinsSinceChest++;
            }
            else if (slot.Tokens > 0)
            {
                slot.Tokens--;
            }
            else
            {
                response.ErrorCode = ErrorCodeType.OutOfSpins;
                return;
            }

            response.Result = ExpectedSlotResult(request) ?? DrawSlotResult();
            response.RewardType = InAppType.Cash;
            response.RewardAmount = SlotReward(response.Result);
            record.State.Cash += response.RewardAmount;
            response.HasFreeSpin = slot.HasFreeToken;
            response.NextFreeSlotSpinSeconds = NextFreeSlotSpinSeconds(slot);
            response.SlotSpinTokens = slot.Tokens;
            response.FreeSpinsToOpenChest = FreeSpinsToOpenChest(record);
        }

        /// <summary>
        /// The seconds until the player's free token is back, 0 when he has it.
        /// </summary>
        private static int NextFreeSlotSpinSeconds(SlotRecord slot)
        {
            return slot.HasFreeToken ? 0 : (int)Math.Ceiling((slot.FreeTokenTime - DateTime.Now).TotalSeconds);
        }

        /// <summary>
        /// "v3.2/spin/slot/get": the player's tokens and whether his free token is back.
        /// </summary>
        private void GetSlotTokens(GetSlotSpinsAmountResponse response, PlayerRecord record)
        {
            response.HasFreeSpin = Slot(record).HasFreeToken;
            response.SlotSpinTokens = Slot(record).Tokens;
        }

        /// <summary>
        /// "v3.2/slot/chest": the chest's cash, once the player spun enough free tokens since it was last opened.
        /// </summary>
        private void OpenSlotChest(OpenChestResponse response, PlayerRecord record)
        {
            if (FreeSpinsToOpenChest(record) > 0)
            {
                response.ErrorCode = ErrorCodeType.InvalidRequest;
                return;
            }

            Slot(record).FreeSpinsSinceChest = 0;
            response.RewardType = InAppType.Cash;
            response.RewardAmount = SlotChestCash;
            record.State.Cash += SlotChestCash;
            response.FreeSpinsToOpenChest = FreeSpinsToOpenChest(record);
        }

        /// <summary>
        /// The answer of a slot endpoint: a response with the request's authentication error, the rule's work for
        /// the player it names, and his state.
        /// </summary>
        private T SlotAnswer<T>(JObject request, Action<T, PlayerRecord> rule) where T : BaseServerResponse, new()
        {
            ErrorCodeType error;
            PlayerRecord record = Authenticate(request, out error);
            var response = new T { ErrorCode = error };
            if (record != null)
            {
                rule(response, record);
                FillState(response, record);
            }
            return response;
        }

        /// <summary>
        /// The result the request asks for (the paytable cheat of a development server), or null.
        /// </summary>
        private static SlotMachineResultType? ExpectedSlotResult(JObject request)
        {
            SlotMachineResultType expected;
            string value = GetString(request, "ExpectedResult");
            if (value == null || !Enum.TryParse(value, out expected) || !Enum.IsDefined(typeof(SlotMachineResultType), expected)
                || expected == SlotMachineResultType.None)
            {
                return null;
            }
            return expected;
        }

        private SlotMachineResultType DrawSlotResult()
        {
            int draw = _slotRandom.Next(SlotWeights.Sum());
            int result = 0;
            while (draw >= SlotWeights[result])
            {
                draw -= SlotWeights[result];
                result++;
            }
            return (SlotMachineResultType)result;
        }

        /// <summary>
        /// The cash a result pays: its fixed amount, or for Win7 and Win8 a share of a random pirate's cash,
        /// taken from him.
        /// </summary>
        private int SlotReward(SlotMachineResultType result)
        {
            if ((int)result < SlotCash.Length)
            {
                return SlotCash[(int)result];
            }
            PlayerRecord[] rich = _otherPlayers.Where(o => o.State.Cash >= SlotRaidMinimumCash).ToArray();
            if (rich.Length == 0)
            {
                return SlotCash[0];
            }
            PlayerRecord pirate = rich[_slotRandom.Next(rich.Length)];
            int amount = (int)(pirate.State.Cash * SlotRaidShare);
            pirate.State.Cash -= amount;
            return amount;
        }

        #endregion
    }
}
