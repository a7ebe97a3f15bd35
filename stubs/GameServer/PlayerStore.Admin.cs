// Stand-in for the game's web service: the rule of the admin panel's reset (the reset popup of development servers).
#region Using Directives

using Assets.Scripts.Web_Service.ServerObjects;
using Newtonsoft.Json.Linq;
#endregion

namespace GameServer
{
    public partial class PlayerStore
    {
        #region Admin Rules

        partial void AddAdminRules()
        {
            AddRule("v3.2/cheat", ResetPlayer);
        }

        /// <summary>
        /// "v3.2/cheat": the reset popup's confirm. The server forgets the player, so that the next login of his
        /// device starts a new player.
        /// </summary>
        private BaseServerResponse ResetPlayer(JObject request, string path)
        {
            ErrorCodeType error;
            PlayerRecord record = Authenticate(request, out error);
            if (record != null)
            {
                _byUid.Remove(record.Uid);
                _byKey.Remove(record.Key);
            }
            return new BaseServerResponse { ErrorCode = error };
        }

        #endregion
    }
}
