using UnityEngine;

/// <summary>
/// Counts what the player did (attacks, steals, defends, cash, islands, visits...) in PlayerPrefs,
/// and reports each achievement's progress, in percent, through GameCenterManager. Reports are
/// dropped by GameCenterManager while nobody is signed in; all progress is reported again when a
/// sign-in succeeds.
/// </summary>
public static class AchievementManager
{
    #region Constants

    private const string PREFS_KEY_FORMAT = "achievementCount_{0}";

    // Counters.
    private const string COUNT_ATTACKS = "attacks";
    private const string COUNT_HITS = "attackHits";
    private const string COUNT_STEALS = "steals";
    private const string COUNT_DEFENDS = "defends";
    private const string COUNT_VISITS = "visits";
    private const string COUNT_CASH = "cashGained";
    private const string COUNT_ISLANDS = "islandsCompleted";

    // One-time achievements.
    private const string ACH_FB_CONNECT = "achievement_facebook_connect";
    private const string ACH_FLAG_CHANGE = "achievement_new_flag";
    private const string ACH_WATCH_CREDITS = "achievement_credits";
    private const string ACH_CASH_KING = "achievement_found_cash_king";
    private const string ACH_SAME_FLAG = "achievement_attack_same_flag";
    private const string ACH_SAME_AVATAR = "achievement_attack_look_alike";
    private const string ACH_ATTACK_EMPTY = "achievement_attack_empty_island";
    private const string ACH_BIG_STEAL = "achievement_big_steal";

    /// <summary>
    /// A steal of at least this much unlocks ACH_BIG_STEAL.
    /// </summary>
    private const long BIG_STEAL_AMOUNT = 1000000;
    #endregion

    #region Nested Types

    /// <summary>
    /// An achievement that completes when a counter reaches its target.
    /// </summary>
    private class CountedAchievement
    {
        public readonly string Id;
        public readonly string Counter;
        public readonly long Target;

        public CountedAchievement(string id, string counter, long target)
        {
            Id = id;
            Counter = counter;
            Target = target;
        }
    }
    #endregion

    #region Variables

    private static readonly CountedAchievement[] _countedAchievements =
    {
        new CountedAchievement("achievement_attacks_1", COUNT_ATTACKS, 1),
        new CountedAchievement("achievement_attacks_50", COUNT_ATTACKS, 50),
        new CountedAchievement("achievement_attacks_500", COUNT_ATTACKS, 500),
        new CountedAchievement("achievement_hits_100", COUNT_HITS, 100),
        new CountedAchievement("achievement_steals_1", COUNT_STEALS, 1),
        new CountedAchievement("achievement_steals_50", COUNT_STEALS, 50),
        new CountedAchievement("achievement_steals_500", COUNT_STEALS, 500),
        new CountedAchievement("achievement_defends_10", COUNT_DEFENDS, 10),
        new CountedAchievement("achievement_defends_100", COUNT_DEFENDS, 100),
        new CountedAchievement("achievement_visits_10", COUNT_VISITS, 10),
        new CountedAchievement("achievement_cash_1m", COUNT_CASH, 1000000),
        new CountedAchievement("achievement_cash_100m", COUNT_CASH, 100000000),
        new CountedAchievement("achievement_islands_1", COUNT_ISLANDS, 1),
        new CountedAchievement("achievement_islands_5", COUNT_ISLANDS, 5),
        new CountedAchievement("achievement_islands_10", COUNT_ISLANDS, 10),
        new CountedAchievement("achievement_islands_25", COUNT_ISLANDS, 25)
    };

    private static readonly string[] _oneTimeAchievements =
    {
        ACH_FB_CONNECT, ACH_FLAG_CHANGE, ACH_WATCH_CREDITS, ACH_CASH_KING, ACH_SAME_FLAG, ACH_SAME_AVATAR,
        ACH_ATTACK_EMPTY, ACH_BIG_STEAL
    };

    private static bool _isInit;
    #endregion

    #region Public Functions

    /// <summary>
    /// Hooks the sign-in result so that the progress stored here reaches the service after a
    /// sign-in, and reports it now when a player is already signed in.
    /// </summary>
    public static void Initialize()
    {
        if (!_isInit)
        {
            _isInit = true;
            GameCenterManager.OnFinishedAuthentication += OnFinishedAuthentication;
        }

        if (GameCenterManager.IsUserAuthenticated())
        {
            ReportAll();
        }
    }

    /// <summary>
    /// An attack ended.
    /// </summary>
    /// <param name="didHit">False when a shield blocked it.</param>
    /// <param name="targetHadItems">Whether the attacked island had anything built.</param>
    /// <param name="sameFlag">The target flies the player's flag.</param>
    /// <param name="sameAvatar">The target has the player's avatar.</param>
    public static void OnAttack(bool didHit, bool targetHadItems, bool sameFlag, bool sameAvatar)
    {
        AddToCounter(COUNT_ATTACKS, 1);
        if (didHit)
        {
            AddToCounter(COUNT_HITS, 1);
        }
        if (!targetHadItems)
        {
            Unlock(ACH_ATTACK_EMPTY);
        }
        if (sameFlag)
        {
            Unlock(ACH_SAME_FLAG);
        }
        if (sameAvatar)
        {
            Unlock(ACH_SAME_AVATAR);
        }
    }

    public static void OnSteal(long stolenAmount, bool didFindCashKing)
    {
        AddToCounter(COUNT_STEALS, 1);
        if (didFindCashKing)
        {
            Unlock(ACH_CASH_KING);
        }
        if (stolenAmount >= BIG_STEAL_AMOUNT)
        {
            Unlock(ACH_BIG_STEAL);
        }
    }

    /// <summary>
    /// Cash won (attack, steal, purchase) adds to the total gained. Zero or less is ignored.
    /// </summary>
    public static void OnCashGain(long amount)
    {
        if (amount <= 0)
        {
            return;
        }
        AddToCounter(COUNT_CASH, amount);
    }

    public static void OnDefend()
    {
        AddToCounter(COUNT_DEFENDS, 1);
    }

    /// <summary>
    /// An island was completed; the count is the level of the completed island, so replays of the
    /// same level do not count twice.
    /// </summary>
    public static void OnIslandComplete(int completedIslandLevel)
    {
        if (completedIslandLevel > GetCounter(COUNT_ISLANDS))
        {
            SetCounter(COUNT_ISLANDS, completedIslandLevel);
        }
    }

    public static void OnVisitIsland()
    {
        AddToCounter(COUNT_VISITS, 1);
    }

    public static void OnFlagChange()
    {
        Unlock(ACH_FLAG_CHANGE);
    }

    public static void OnFBConnect()
    {
        Unlock(ACH_FB_CONNECT);
    }

    public static void OnWatchCredits()
    {
        Unlock(ACH_WATCH_CREDITS);
    }
    #endregion

    #region Private Functions

    private static void OnFinishedAuthentication(bool success)
    {
        if (success)
        {
            ReportAll();
        }
    }

    /// <summary>
    /// Reports every counted achievement, and every one-time achievement already earned.
    /// </summary>
    private static void ReportAll()
    {
        foreach (CountedAchievement achievement in _countedAchievements)
        {
            long count = GetCounter(achievement.Counter);
            if (count > 0)
            {
                GameCenterManager.ReportAchievementProgress(achievement.Id, GetPercent(count, achievement.Target));
            }
        }

        foreach (string id in _oneTimeAchievements)
        {
            if (GetCounter(id) > 0)
            {
                GameCenterManager.ReportAchievementProgress(id, 100);
            }
        }
    }

    private static void Unlock(string achievementId)
    {
        if (GetCounter(achievementId) == 0)
        {
            SetCounter(achievementId, 1);
        }
        GameCenterManager.ReportAchievementProgress(achievementId, 100);
    }

    private static void AddToCounter(string counter, long amount)
    {
        SetCounter(counter, GetCounter(counter) + amount);
    }

    /// <summary>
    /// Stores the counter and reports the achievements counted by it that are not complete yet.
    /// </summary>
    private static void SetCounter(string counter, long value)
    {
        long previous = GetCounter(counter);
        PlayerPrefs.SetString(string.Format(PREFS_KEY_FORMAT, counter), value.ToString());

        foreach (CountedAchievement achievement in _countedAchievements)
        {
            if (achievement.Counter == counter && previous < achievement.Target)
            {
                GameCenterManager.ReportAchievementProgress(achievement.Id, GetPercent(value, achievement.Target));
            }
        }
    }

    private static long GetCounter(string counter)
    {
        long value;
        return long.TryParse(PlayerPrefs.GetString(string.Format(PREFS_KEY_FORMAT, counter), "0"), out value) ? value : 0;
    }

    private static double GetPercent(long count, long target)
    {
        return target <= 0 ? 100 : Mathf.Min(100f, (float)(count * 100.0 / target));
    }
    #endregion
}
