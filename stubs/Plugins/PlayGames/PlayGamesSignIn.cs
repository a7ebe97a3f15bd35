// Stand-in for the Google Play Games services sign-in and achievements SDK: a local service with no network; nobody is signed in until the player signs in through the sign-in prompt (or a test's own call puts a local player on the device).
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The Play Games service as the game's wrapper sees it: initialise, authenticate the device's
/// player, report achievement progress, open the native pages. At first no player is signed in to
/// the device, so a silent authentication answers "not signed in"; an interactive one shows the
/// sign-in prompt, where the player signs in with the device's local player.
/// </summary>
public static class PlayGamesSignIn
{
    #region Variables

    private static string _devicePlayerId;
    private static string _devicePlayerName;
    private static readonly Dictionary<string, double> _achievementProgress = new Dictionary<string, double>();
    #endregion

    #region Public Properties

    /// <summary>
    /// True once Initialize ran.
    /// </summary>
    public static bool IsInitialized { get; private set; }

    /// <summary>
    /// True after a successful Authenticate, until SignOut.
    /// </summary>
    public static bool IsSignedIn { get; private set; }

    /// <summary>
    /// The signed-in player's id, or null.
    /// </summary>
    public static string PlayerId
    {
        get { return IsSignedIn ? _devicePlayerId : null; }
    }

    /// <summary>
    /// The signed-in player's display name, or null.
    /// </summary>
    public static string PlayerName
    {
        get { return IsSignedIn ? _devicePlayerName : null; }
    }
    #endregion

    #region Public Functions

    /// <summary>
    /// Puts a local player account on the device, so the next Authenticate succeeds, as the sign-in
    /// prompt does. Tests call this; the game goes through the prompt.
    /// </summary>
    public static void SignInLocalPlayer(string playerId, string playerName)
    {
        _devicePlayerId = playerId;
        _devicePlayerName = playerName;
    }

    /// <summary>
    /// Removes the device's player account and signs out.
    /// </summary>
    public static void RemoveLocalPlayer()
    {
        _devicePlayerId = null;
        _devicePlayerName = null;
        IsSignedIn = false;
    }

    public static void Initialize()
    {
        IsInitialized = true;
        Debug.Log("PlayGames: initialized");
    }

    /// <summary>
    /// Answers at once: true when the device has a player account, false ("not signed in") otherwise.
    /// An interactive authentication without one shows the sign-in prompt, where the player signs in
    /// with the device's local player (an id of the device's own).
    /// </summary>
    public static void Authenticate(bool silent, Action<bool> callback)
    {
        if (!silent && IsInitialized && string.IsNullOrEmpty(_devicePlayerId))
        {
            SignInLocalPlayer("g" + SystemInfo.deviceUniqueIdentifier.Substring(0, 16), "Local Player");
        }
        IsSignedIn = IsInitialized && !string.IsNullOrEmpty(_devicePlayerId);
        Debug.Log(string.Format("PlayGames: authenticate ({0}) -> {1}", silent ? "silent" : "interactive",
            IsSignedIn ? "signed in" : "not signed in"));

        if (callback != null)
        {
            callback(IsSignedIn);
        }
    }

    public static void SignOut()
    {
        IsSignedIn = false;
        Debug.Log("PlayGames: signed out");
    }

    /// <summary>
    /// The stored progress of an achievement in percent (0 when never reported).
    /// </summary>
    public static double GetAchievementProgress(string achievementId)
    {
        double progress;
        return _achievementProgress.TryGetValue(achievementId, out progress) ? progress : 0;
    }

    /// <summary>
    /// Stores the progress in percent (clamped to 0..100); progress never goes down. Answers false
    /// when nobody is signed in.
    /// </summary>
    public static void ReportProgress(string achievementId, double percent, Action<bool> callback)
    {
        bool ok = IsSignedIn && !string.IsNullOrEmpty(achievementId);
        if (ok)
        {
            double clamped = Math.Max(0, Math.Min(100, percent));
            _achievementProgress[achievementId] = Math.Max(GetAchievementProgress(achievementId), clamped);
            Debug.Log(string.Format("PlayGames: achievement {0} at {1}%", achievementId, _achievementProgress[achievementId]));
        }

        if (callback != null)
        {
            callback(ok);
        }
    }

    public static void ResetAchievements()
    {
        _achievementProgress.Clear();
    }

    /// <summary>
    /// Opens the native achievements page (nothing is drawn here). False when nobody is signed in.
    /// </summary>
    public static bool ShowAchievementsUI()
    {
        Debug.Log("PlayGames: achievements page " + (IsSignedIn ? "opened" : "not opened (not signed in)"));
        return IsSignedIn;
    }

    /// <summary>
    /// Opens the native leaderboards page (nothing is drawn here). False when nobody is signed in.
    /// </summary>
    public static bool ShowLeaderboardUI()
    {
        Debug.Log("PlayGames: leaderboards page " + (IsSignedIn ? "opened" : "not opened (not signed in)"));
        return IsSignedIn;
    }
    #endregion
}
