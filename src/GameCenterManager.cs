using System;
using UnityEngine;

/// <summary>
/// The game's wrapper over the platform's games service (Google Play Games on Android): sign-in,
/// the player id sent with the login, achievement progress and the native achievement and
/// leaderboard pages. Everything is static; the service answers through PlayGamesSignIn.
/// </summary>
public static class GameCenterManager
{
    #region Variables

    private static bool _didFinishInit;
    private static bool _isAuthenticating;
    #endregion

    #region Events

    /// <summary>
    /// Raised when an authentication attempt ends, with its result.
    /// </summary>
    public static event Action<bool> OnFinishedAuthentication;
    #endregion

    #region Public Properties

    /// <summary>
    /// True while a player is signed in to the games service.
    /// </summary>
    public static bool Authenticated { get; private set; }

    /// <summary>
    /// True once the first initialisation and its sign-in attempt ended. Also true when the player
    /// chose not to use the games service, so there is nothing to wait for.
    /// </summary>
    public static bool DidFinishInit
    {
        get { return _didFinishInit || !SaveManager.IsUsingPGS(); }
    }

    /// <summary>
    /// Set when the player asked to sign in from the settings menu; once that sign-in succeeds the
    /// achievements page opens.
    /// </summary>
    public static bool DidInitiateGooglePlayLogin { get; set; }
    #endregion

    #region Public Functions

    /// <summary>
    /// Initialises the service (once) and starts a sign-in.
    /// </summary>
    /// <param name="silentSignIn">True to sign in without showing the service's sign-in page.</param>
    public static void Initialize(bool silentSignIn)
    {
        if (_isAuthenticating)
        {
            return;
        }

        if (!PlayGamesSignIn.IsInitialized)
        {
            PlayGamesSignIn.Initialize();
        }

        _isAuthenticating = true;
        PlayGamesSignIn.Authenticate(silentSignIn, OnAuthenticated);
    }

    public static bool IsUserAuthenticated()
    {
        return Authenticated;
    }

    /// <summary>
    /// The signed-in player's id, or null when nobody is signed in.
    /// </summary>
    public static string GetUserID()
    {
        return Authenticated ? PlayGamesSignIn.PlayerId : null;
    }

    /// <summary>
    /// Called when the app comes back to the front: the player may have signed out in the service's
    /// own app meanwhile, or may have signed in; the state is read again.
    /// </summary>
    public static void CheckForRelogin()
    {
        if (Authenticated && !PlayGamesSignIn.IsSignedIn)
        {
            Debugger.Log("GameCenterManager: player signed out while paused", Debugger.LogLevelType.Log);
            Authenticated = false;
            SaveManager.IsConnectedToGameCenter = false;
            return;
        }

        if (!Authenticated && SaveManager.IsUsingPGS() && PlayGamesSignIn.IsInitialized)
        {
            Initialize(true);
        }
    }

    /// <summary>
    /// Signs out and stops signing in automatically on later starts.
    /// </summary>
    public static void Disconnect()
    {
        PlayGamesSignIn.SignOut();
        Authenticated = false;
        DidInitiateGooglePlayLogin = false;
        SaveManager.SetUsingPGS(false);
        SaveManager.IsConnectedToGameCenter = false;
    }

    public static void OpenAchievementsPage()
    {
        ShowAchievementUI();
    }

    public static void ShowAchievementUI()
    {
        if (!Authenticated)
        {
            Debugger.Log("GameCenterManager: achievements page needs a signed-in player", Debugger.LogLevelType.Warn);
            return;
        }
        PlayGamesSignIn.ShowAchievementsUI();
    }

    public static void ShowLeaderboardUI()
    {
        if (!Authenticated)
        {
            Debugger.Log("GameCenterManager: leaderboard page needs a signed-in player", Debugger.LogLevelType.Warn);
            return;
        }
        PlayGamesSignIn.ShowLeaderboardUI();
    }

    /// <summary>
    /// Sets an achievement's progress, in percent (100 unlocks it). Ignored while nobody is signed in.
    /// </summary>
    public static void ReportAchievementProgress(string achievementId, double percent)
    {
        if (!Authenticated)
        {
            return;
        }
        PlayGamesSignIn.ReportProgress(achievementId, percent, null);
    }

    /// <summary>
    /// Adds percent to an achievement's stored progress. Ignored while nobody is signed in.
    /// </summary>
    public static void AddAchievementProgress(string achievementId, double percent)
    {
        if (!Authenticated)
        {
            return;
        }
        PlayGamesSignIn.ReportProgress(achievementId, PlayGamesSignIn.GetAchievementProgress(achievementId) + percent, null);
    }

    public static void ResetAchievements()
    {
        if (!Authenticated)
        {
            return;
        }
        PlayGamesSignIn.ResetAchievements();
    }
    #endregion

    #region Private Functions

    private static void OnAuthenticated(bool success)
    {
        _isAuthenticating = false;
        _didFinishInit = true;
        Authenticated = success;

        Debugger.Log("GameCenterManager: authentication " + (success ? "succeeded, player " + PlayGamesSignIn.PlayerId : "failed"),
            Debugger.LogLevelType.Log);

        if (success)
        {
            SaveManager.SetUsingPGS(true);
            if (DidInitiateGooglePlayLogin)
            {
                DidInitiateGooglePlayLogin = false;
                OpenAchievementsPage();
            }
        }
        else
        {
            DidInitiateGooglePlayLogin = false;
        }

        if (OnFinishedAuthentication != null)
        {
            OnFinishedAuthentication(success);
        }
    }
    #endregion
}
