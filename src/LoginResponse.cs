#region Using Directives

using System;
using System.Collections.Generic;

using Assets.Scripts.Web_Service.ServerObjects;
using Newtonsoft.Json;
#endregion

/// <summary>
/// The answer to the login call: the player's keys, state, economy, store packages and the
/// server-driven settings (Variables and the dynamic parameters) for the session.
/// </summary>
public class LoginResponse : BaseServerResponse
{
    #region Variables

    /// <summary>
    /// The player's secret key; every later request carries it.
    /// </summary>
    public string Key;
    public string SessionToken;
    public string PublicID;
    public string IP;
    public string TestID;
    public string ProfileID;
    public int SessionNumber;

    /// <summary>
    /// The player as others see it: name, avatar, flag, rank points.
    /// </summary>
    public SimplePlayer PlayerMetaData;
    /// <summary>
    /// A name the server suggests for a player who has none yet.
    /// </summary>
    public string GeneratedName;

    public bool IsConnectedToFacebook;
    public bool DidReceiveFBBonus;
    public bool DidReceiveInviteBonus;
    public bool IsViral;
    public bool IsLocalPushEnabled;
    /// <summary>
    /// Selects the wheel spin endpoint (see CKMClient.SpinWheel).
    /// </summary>
    public bool WEEnabled;

    /// <summary>
    /// Seconds since the account was created, as counted by the server when it answered; turned
    /// into <see cref="CreatedDate"/> by <see cref="RecalculateCreateDate"/>.
    /// </summary>
    public int SecondsSinceCreation;

    public ClientABVariables Variables;
    /// <summary>
    /// Further server settings as name/value pairs; read through <see cref="GetDynamicParameterByName"/>.
    /// </summary>
    public DynamicParameter[] DynamicParameters;
    /// <summary>
    /// The install attribution the server holds for the player; null for an organic install.
    /// </summary>
    public DynamicParameter[] AttributionData;

    public WheelEconomyData WheelEconomy;
    public IslandShopPrices IslandShopPrice;
    /// <summary>
    /// The asset version of each world; their sum is the highest map island.
    /// </summary>
    public int[] WorldVersions;
    public Statistics Statistics;

    public SimplePlayer[] FriendScores;
    public SimplePlayer[] GlobalHighScores;

    /// <summary>
    /// An attack or steal the player won but did not play out (e.g. the app was closed); it is
    /// replayed on entering the game.
    /// </summary>
    public SpinWheelResponse StoredAttackOrSteal;

    public bool HasFreeSlotSpin;
    public int SlotSpinTokens;
    public int NextFreeSlotSpinSeconds;
    /// <summary>
    /// The free slot tokens still to spin before the slot machine's treasure chest opens.
    /// </summary>
    public int FreeSpinsToOpenChest;
    public int IncentivizedOfferSpinValue;

    public PremiumPackage CashStorePremiumPackage;
    public PremiumPackage SpinStorePremiumPackage;
    public PremiumPackage OutOfCashPremiumPackage;
    public PremiumPackage OutOfSpinsPremiumPackage;
    public PremiumPackage SlotTokensPremiumPackage;
    public PremiumStore.SaleType PremiumStoreSaleType;
    public bool IsPremiumStoreTimerVisible;
    public float RemainingSaleSeconds;

    public PromotionalPopupData PromotionalData;
    public PromotionalIconData PromotionalIconData;

    /// <summary>
    /// Economy of each completed island, by island index.
    /// </summary>
    public CompletedIslandEconomy[] CompletedIslandEconomies;
    public float CompletedIslandsROIDays;
    public CompletedIslandData[] CompletedIslandsData;
    public int CurrentBucketCashAmount;

    /// <summary>
    /// Support data (paying-user level and two support codes) shown in support mails and links.
    /// </summary>
    public int IPU;
    public string Oru;
    public string Or;

    #endregion

    #region Public Properties

    /// <summary>
    /// When the account was created, in local time; set by <see cref="RecalculateCreateDate"/>.
    /// </summary>
    [JsonIgnore]
    public DateTime CreatedDate { get; private set; }

    /// <summary>
    /// <see cref="AttributionData"/> as a dictionary (a later duplicate name wins), or null when
    /// there is no attribution data.
    /// </summary>
    [JsonIgnore]
    public Dictionary<string, string> AttributionDataDictionary
    {
        get
        {
            if (AttributionData == null)
            {
                return null;
            }

            var result = new Dictionary<string, string>();
            foreach (var parameter in AttributionData)
            {
                if (parameter != null && parameter.Name != null)
                {
                    result[parameter.Name] = parameter.Value;
                }
            }
            return result;
        }
    }

    #endregion

    #region Public Functions

    /// <summary>
    /// Gets the value of the dynamic parameter of that name (compared ignoring case), or
    /// defaultValue when the server did not send it.
    /// </summary>
    public string GetDynamicParameterByName(string name, string defaultValue = null)
    {
        if (DynamicParameters == null || name == null)
        {
            return defaultValue;
        }

        foreach (var parameter in DynamicParameters)
        {
            if (parameter != null && string.Equals(parameter.Name, name, StringComparison.OrdinalIgnoreCase))
            {
                return parameter.Value;
            }
        }
        return defaultValue;
    }

    /// <summary>
    /// Lists what makes this response unusable for starting a session: a connection failure, an
    /// error code, or a missing part. Empty when the response can be used.
    /// </summary>
    public string[] GetErrors()
    {
        var errors = new List<string>();
        if (IsConnectionFailure)
        {
            errors.Add("Connection failure");
            return errors.ToArray();
        }
        if (!IsValid)
        {
            errors.Add("Error code: " + ErrorCode);
            return errors.ToArray();
        }

        if (string.IsNullOrEmpty(Key))
            errors.Add("Missing Key");
        if (string.IsNullOrEmpty(SessionToken))
            errors.Add("Missing SessionToken");
        if (PlayerState == null)
            errors.Add("Missing PlayerState");
        if (Island == null)
            errors.Add("Missing Island");
        if (PlayerMetaData == null)
            errors.Add("Missing PlayerMetaData");
        if (Variables == null)
            errors.Add("Missing Variables");
        if (WheelEconomy == null)
            errors.Add("Missing WheelEconomy");
        return errors.ToArray();
    }

    /// <summary>
    /// Sets <see cref="CreatedDate"/> from <see cref="SecondsSinceCreation"/>, counted back from now.
    /// </summary>
    public void RecalculateCreateDate()
    {
        CreatedDate = DateTime.Now.AddSeconds(-SecondsSinceCreation);
    }

    #endregion
}
