// Stand-in for the game's web service: the rules of the player's profile (name, avatar and flag, push setting) and of promo codes.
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
        /// The setting that names the promo codes the server gives out: CODE=TYPE:AMOUNT, comma-separated, where
        /// TYPE is a PromoType (Cash or Spins), e.g. "GOLD=Cash:10000,SPINS=Spins:25".
        /// </summary>
        public const string PromoCodesVariable = "GAME_SERVER_PROMO_CODES";

        /// <summary>
        /// The highest avatar and flag the client offers (AvatarFlagSelector builds 0..18 and 0..19).
        /// </summary>
        public const int MaxAvatar = 18;
        public const int MaxFlag = 19;

        /// <summary>
        /// A new player's avatar: avatar 0 is his Facebook picture, which a guest has not.
        /// </summary>
        public const byte FirstGuestAvatar = 1;

        #endregion

        #region Variables

        /// <summary>
        /// Words no pirate name may hold.
        /// </summary>
        private static readonly string[] _swearWords = { "damn", "hell", "crap", "bloody", "bastard" };

        private readonly Dictionary<string, PromoCodeResponse> _promoCodes = new Dictionary<string, PromoCodeResponse>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<PlayerRecord, HashSet<string>> _usedPromoCodes = new Dictionary<PlayerRecord, HashSet<string>>();
        private readonly HashSet<PlayerRecord> _pushDisabled = new HashSet<PlayerRecord>();

        #endregion

        #region Public Functions

        /// <summary>
        /// Reads the promo codes of the setting (see PromoCodesVariable); a malformed entry is skipped.
        /// </summary>
        public void SetPromoCodes(string setting)
        {
            _promoCodes.Clear();
            foreach (string entry in (setting ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] codeAndReward = entry.Split('=');
                string[] reward = codeAndReward.Length == 2 ? codeAndReward[1].Split(':') : new string[0];
                PromoType type;
                int amount;
                if (reward.Length == 2 && Enum.TryParse(reward[0].Trim(), true, out type) && int.TryParse(reward[1], out amount))
                {
                    _promoCodes[codeAndReward[0].Trim()] = new PromoCodeResponse { PromoType = type, Amount = amount };
                }
            }
        }

        /// <summary>
        /// Whether the player lets the server send him notifications ("v3.2/change/notification").
        /// </summary>
        public bool IsPushEnabled(PlayerRecord record)
        {
            return !_pushDisabled.Contains(record);
        }

        #endregion

        #region Private Functions

        partial void AddProfileRules()
        {
            SetPromoCodes(Environment.GetEnvironmentVariable(PromoCodesVariable));
            AddRule("v3.2/change/name", ChangeName);
            AddRule("v3.2/change/settings", ChangeSettings);
            AddRule("v3.2/change/notification", ChangeNotification);
            AddRule("promo/use", UsePromoCode);
        }

        /// <summary>
        /// A new name and avatar: refused when empty, when another player holds the name or when it holds a
        /// swear word.
        /// </summary>
        private BaseServerResponse ChangeName(JObject request, string path)
        {
            ErrorCodeType error;
            PlayerRecord record = Authenticate(request, out error);
            string name = (GetString(request, "NewName") ?? string.Empty).Trim();
            byte avatar = 0;
            if (record != null && !TryGetByte(request, "NewAvatar", MaxAvatar, out avatar))
            {
                error = ErrorCodeType.InvalidRequest;
            }
            else if (record != null && (error = CheckName(record, name)) == ErrorCodeType.OK)
            {
                record.Meta.Name = name;
                record.Meta.Avatar = avatar;
            }
            return Answer(new EnterNameResponse(), record, error);
        }

        /// <summary>
        /// Why the name cannot be the player's (OK when it can).
        /// </summary>
        private ErrorCodeType CheckName(PlayerRecord record, string name)
        {
            if (name.Length == 0)
            {
                return ErrorCodeType.MustInputName;
            }
            if (_byUid.Values.Concat(_otherPlayers).Any(o => o != record && string.Equals(o.Meta.Name, name, StringComparison.OrdinalIgnoreCase)))
            {
                return ErrorCodeType.NameAlreadyInUse;
            }
            string lower = name.ToLowerInvariant();
            return _swearWords.Any(lower.Contains) ? ErrorCodeType.NameContainsSwearWord : ErrorCodeType.OK;
        }

        /// <summary>
        /// A new flag and avatar, each within what the client offers.
        /// </summary>
        private BaseServerResponse ChangeSettings(JObject request, string path)
        {
            ErrorCodeType error;
            PlayerRecord record = Authenticate(request, out error);
            byte flag, avatar;
            if (record != null && TryGetByte(request, "NewFlag", MaxFlag, out flag) && TryGetByte(request, "NewAvatar", MaxAvatar, out avatar))
            {
                record.Meta.Flag = flag;
                record.Meta.Avatar = avatar;
            }
            else if (record != null)
            {
                error = ErrorCodeType.InvalidRequest;
            }
            return Answer(new BaseServerResponse(), record, error);
        }

        /// <summary>
        /// Notifications on ("True") or off ("False").
        /// </summary>
        private BaseServerResponse ChangeNotification(JObject request, string path)
        {
            ErrorCodeType error;
            PlayerRecord record = Authenticate(request, out error);
            bool enabled;
            if (record != null && bool.TryParse(GetString(request, "IsEnabled"), out enabled))
            {
                if (enabled)
                {
                    _pushDisabled.Remove(record);
                }
                else
                {
                    _pushDisabled.Add(record);
                }
            }
            else if (record != null)
            {
                error = ErrorCodeType.InvalidRequest;
            }
            return Answer(new BaseServerResponse(), record, error);
        }

        /// <summary>
        /// "promo/use/{key}/{code}" (no body): a code of the setting gives its reward once per player.
        /// </summary>
        private BaseServerResponse UsePromoCode(JObject request, string path)
        {
            string[] arguments = path.Split('/').Skip(2).ToArray();
            PlayerRecord record = arguments.Length == 2 ? FindByKey(arguments[0]) : null;
            var response = new PromoCodeResponse();
            ErrorCodeType error = ErrorCodeType.InvalidRequest;
            PromoCodeResponse promo;
            HashSet<string> used;
            if (record == null)
            {
                // The player is unknown: nothing to give.
            }
            else if (!_promoCodes.TryGetValue(arguments[1], out promo))
            {
                error = ErrorCodeType.PromoDoesntExist;
            }
            else if (_usedPromoCodes.TryGetValue(record, out used) && used.Contains(arguments[1]))
            {
                error = ErrorCodeType.PlayerAlreadyUsedPromo;
            }
            else
            {
                if (used == null)
                {
                    _usedPromoCodes[record] = used = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                }
                used.Add(arguments[1]);
                if (promo.PromoType == PromoType.Spins)
                {
                    record.State.Spins += promo.Amount;
                }
                else
                {
                    record.State.Cash += promo.Amount;
                }
                response.PromoType = promo.PromoType;
                response.Amount = promo.Amount;
                error = ErrorCodeType.OK;
            }
            return Answer(response, record, error);
        }

        /// <summary>
        /// The response with that error code and, for a known player, his state.
        /// </summary>
        private T Answer<T>(T response, PlayerRecord record, ErrorCodeType error) where T : BaseServerResponse
        {
            response.ErrorCode = error;
            if (record != null)
            {
                FillState(response, record);
            }
            return response;
        }

        private static bool TryGetByte(JObject request, string name, int max, out byte value)
        {
            return byte.TryParse(GetString(request, name), out value) && value <= max;
        }

        #endregion
    }
}
