using System;
using System.Collections.Generic;
using Assets.Scripts.Web_Service.ServerObjects;

/// <summary>
/// Client-side model of the completed islands: for each completed island (keyed by its island
/// level, 1 for the first island) its economy and how many pirates (upgrade levels) work on it.
/// From these come the cash produced per hour, the next pirate's price and the gold bucket's
/// capacity. The bucket's content is the server's last amount plus what the pirates produced since,
/// up to the capacity.
/// </summary>
public static class CompletedIslandsDataManager
{
    #region Constants

    /// <summary>
    /// Pirates (upgrade levels) an island can hold.
    /// </summary>
    public const int MAX_UPGRADE_LEVEL = 5;
    #endregion

    #region Variables

    private static readonly Dictionary<int, CompletedIslandEconomy> _economies = new Dictionary<int, CompletedIslandEconomy>();
    private static readonly Dictionary<int, int> _upgradeLevels = new Dictionary<int, int>();
    private static float _roiDays;
    private static int _serverBucketCashAmount;
    private static DateTime _serverBucketTime = DateTime.Now;
    #endregion

    #region Public Functions

    /// <summary>
    /// Loads the login's data. Economy i belongs to island i + 1 (the islands completed so far, in
    /// order); the completed-island data gives each island's pirate count.
    /// </summary>
    public static void Init(CompletedIslandEconomy[] economies, float roiDays, CompletedIslandData[] islandsData,
        int currentBucketCashAmount)
    {
        _economies.Clear();
        _upgradeLevels.Clear();
        _roiDays = roiDays;

        if (economies != null)
        {
            for (int i = 0; i < economies.Length; i++)
            {
                if (economies[i] != null)
                {
                    _economies[i + 1] = economies[i];
                    _upgradeLevels[i + 1] = 0;
                }
            }
        }

        if (islandsData != null)
        {
            foreach (CompletedIslandData data in islandsData)
            {
                if (data != null)
                {
                    _upgradeLevels[data.IslandIndex] = Math.Min((int)data.UpgradeLevel, MAX_UPGRADE_LEVEL);
                }
            }
        }

        UpdateServerCashBucketAmount(currentBucketCashAmount);
    }

    /// <summary>
    /// Adds the economy of an island that was just completed; it starts with no pirates.
    /// </summary>
    public static void RegisterAdditionalEconomy(CompletedIslandEconomy economy, byte islandIndex)
    {
        if (economy == null)
        {
            return;
        }

        // The bucket keeps what was produced up to now at the old rate.
        UpdateServerCashBucketAmount(GetCurrentBucketCashAmount());

        _economies[islandIndex] = economy;
        if (!_upgradeLevels.ContainsKey(islandIndex))
        {
            _upgradeLevels[islandIndex] = 0;
        }
    }

    /// <summary>
    /// A pirate was bought for the island: one more upgrade level (at most MAX_UPGRADE_LEVEL).
    /// </summary>
    public static void RegisterCompletedIslandLevelUp(byte islandIndex)
    {
        int level = GetCompletedIslandUpgradeLevel(islandIndex);
        _upgradeLevels[islandIndex] = Math.Min(level + 1, MAX_UPGRADE_LEVEL);
    }

    /// <summary>
    /// The server's bucket amount, as of now.
    /// </summary>
    public static void UpdateServerCashBucketAmount(int amount)
    {
        _serverBucketCashAmount = Math.Max(0, amount);
        _serverBucketTime = DateTime.Now;
    }

    /// <summary>
    /// The island's pirate count (0 when it is not a completed island).
    /// </summary>
    public static int GetCompletedIslandUpgradeLevel(int islandIndex)
    {
        int level;
        return _upgradeLevels.TryGetValue(islandIndex, out level) ? level : 0;
    }

    /// <summary>
    /// All pirates on all completed islands.
    /// </summary>
    public static int GetTotalPirateAmount()
    {
        int sum = 0;
        foreach (int level in _upgradeLevels.Values)
        {
            sum += level;
        }
        return sum;
    }

    /// <summary>
    /// Cash per hour the island produces with that many pirates.
    /// </summary>
    public static int GetIslandProductionRate(byte islandIndex, int upgradeLevel)
    {
        CompletedIslandEconomy economy;
        if (!_economies.TryGetValue(islandIndex, out economy))
        {
            return 0;
        }
        return GetByLevel(economy.ProductionRates, upgradeLevel);
    }

    /// <summary>
    /// What the upgrade to that level adds to the island's hourly production.
    /// </summary>
    public static int GetRelativeProductionRate(byte islandIndex, int upgradeLevel)
    {
        if (upgradeLevel <= 0)
        {
            return GetIslandProductionRate(islandIndex, 0);
        }
        return GetIslandProductionRate(islandIndex, upgradeLevel) - GetIslandProductionRate(islandIndex, upgradeLevel - 1);
    }

    /// <summary>
    /// Cash per hour of all completed islands with their current pirates.
    /// </summary>
    public static int GetTotalCashRate()
    {
        int sum = 0;
        foreach (KeyValuePair<int, CompletedIslandEconomy> pair in _economies)
        {
            sum += GetByLevel(pair.Value.ProductionRates, GetCompletedIslandUpgradeLevel(pair.Key));
        }
        return sum;
    }

    /// <summary>
    /// Price of the upgrade to that level: the economy's price, else what the upgrade adds over the
    /// return-on-investment days.
    /// </summary>
    public static int GetUpgradePrice(int islandIndex, int upgradeLevel)
    {
        CompletedIslandEconomy economy;
        if (!_economies.TryGetValue(islandIndex, out economy) || upgradeLevel <= 0)
        {
            return 0;
        }

        int price = GetByLevel(economy.UpgradePrices, upgradeLevel);
        if (price > 0)
        {
            return price;
        }

        return (int)Math.Round(GetRelativeProductionRate((byte)islandIndex, upgradeLevel) * 24.0 * _roiDays);
    }

    /// <summary>
    /// The gold bucket's capacity: the sum of the completed islands' caps at their current levels.
    /// </summary>
    public static int GetAbsoluteMaxBucketCap()
    {
        int sum = 0;
        foreach (KeyValuePair<int, CompletedIslandEconomy> pair in _economies)
        {
            sum += GetByLevel(pair.Value.BucketCaps, GetCompletedIslandUpgradeLevel(pair.Key));
        }
        return sum;
    }

    /// <summary>
    /// The server's last amount plus the production since, never above the capacity.
    /// </summary>
    public static int GetCurrentBucketCashAmount()
    {
        int cap = GetAbsoluteMaxBucketCap();
        double hours = Math.Max(0, (DateTime.Now - _serverBucketTime).TotalHours);
        double amount = _serverBucketCashAmount + GetTotalCashRate() * hours;

        return amount >= cap ? cap : (int)Math.Floor(amount);
    }
    #endregion

    #region Private Functions

    /// <summary>
    /// The value for that level; levels past the list's end take its last value.
    /// </summary>
    private static int GetByLevel(int[] values, int level)
    {
        if (values == null || values.Length == 0)
        {
            return 0;
        }
        return values[Math.Max(0, Math.Min(level, values.Length - 1))];
    }
    #endregion
}
