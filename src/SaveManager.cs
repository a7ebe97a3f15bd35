/*
 * Keeps game settings, login state and per-account flags in Unity PlayerPrefs through static
 * properties and methods. Many keys are templates filled with the client singleton's SecretKey, so
 * several accounts on one device keep separate values. Most setters call PlayerPrefs.Save at once.
 * A few, such as the player and island snapshots, the slot machine values and the last player
 * values, leave the disk write to a later Save. The invited-friends list is cleared at most once
 * per process run when its stored date is not today. The two auto-spin flags are cached in static
 * fields after their first read.
 */
using UnityEngine;

public static class SaveManager
{
    #region Keys

    /// <summary>
    /// These strings are the PlayerPrefs entry names. Those containing {0} are filled by
    /// string.Format, mostly with the client SecretKey. FB_PUBLISH_PERMISSION takes a Facebook id
    /// instead, and the two auto-spin formats take the secretKey argument. Renaming any string
    /// leaves values already stored under the old name unread.
    /// </summary>
    private const string AUDIO_VOLUME_KEY = "audioVolume";
    private const string MUSIC_VOLUME_KEY = "musicVolume";
    private const string FACEBOOK_LOGGED_IN_KEY = "facebookLoggedIn";
    private const string GAMECENTER_LOGGED_IN_KEY = "gameCenterLoggedIn";
    private const string LAST_NEWS_READ = "lastNewsRead";
    private const string FIRST_TIME_ON_DAILY = "firstTimeOnDaily_{0}";
    private const string FIRST_TIME_IN_LEADERBOARD = "leaderboardTutorial_{0}";
    private const string FINISHED_TUTORIAL = "finishedTutorial_{0}";
    private const string REGULAR_CONNECTION_KEY = "regularConnection";
    private const string REGULAR_CONNECTION_SECRET_KEY = "regularSecretKeyConnection";
    private const string REGULAR_USER_NAME_KEY = "regularUserName";
    private const string INVITED_FRIENDS_LIST_KEY = "invitedFriendsList_{0}";
    private const string INVITED_FRIENDS_DATE_KEY = "invitedFriendsDate_{0}";
    private const string DAILY_BONUS_POPUP_LAST_SHOW_DATE_KEY = "dailyBonusPopupLastShowDate";
    private const string ALL_SECRET_KEYS = "allSecretKeys";
    private const string HAS_FB_ERROR = "hasFbError";
    private const string CLIENT_SIDE_NOTIFICATIONS_ENABLED = "clientSideNotificationsEnabled";
    private const string FB_PUBLISH_PERMISSION = "facebookpublishpermission_{0}";
    private const string SHOULD_PERFORM_PGS_LOGIN = "alreadyaskedgamecenter";
    private const string BOUGHT_TUTORIAL_ITEM_KEY = "boughtTutorialItem_{0}";
    private const string HIGHEST_LOGIN_SAVED_KEY = "highestLoginState";
    private const string HIGHEST_LOGIN_USER_NAME_KEY = "highestLoginUserID";
    private const string HIGHEST_LOGIN_USER_RANK_KEY = "highestLoginRank";
    private const string SAW_LOCKED_ISLANDS_NOTIFICATION_KEY = "sawNotificationLockedIslands_{0}";
    private const string COMPLETED_ISLANDS_LOCKED_LEVEL_KEY = "completedIslandsLockLevel";
    private const string SERIALIZED_PLAYER_IMAGE = "serialized_player_image";
    private const string SERIALIZED_PLAYER_ISLAND_IMAGE = "serialized_player_island_image";
    private const string LAST_SLOT_MACHINE_TOKEN_COUNT = "last_lostmachine_token_count";
    private const string LAST_SLOT_MACHINE_HAS_FREE_TOKEN = "last_lostmachine_free_coin";
    private const string LAST_PLAYER_NAME = "last_player_name";
    private const string LAST_PLAYER_CKID = "last_player_ckid";
    private const string HAS_SHOW_AUTO_SPIN_TUTORIAL_POPUP_KEY_FORMAT = "{0}_HasShowAutoSpinTutorialPopup";
    private const string IS_AUTO_SPIN_ACTIVE_USER_CTRL_KEY_FORMAT = "{0}_IsAutoSpinActiveUserCtrl";

    #endregion

    /// <summary>
    /// Stored as its int value under HIGHEST_LOGIN_SAVED_KEY, so the explicit numbers must stay
    /// fixed. No member has the value 1, and a stored number with no matching member still casts to
    /// the enum without error.
    /// </summary>
    public enum SavedLoginType : int
    {
        None = 0,
        GameCenter = 2,
        Facebook = 3
    }

    #region Invited Friends List

    /// <summary>
    /// This separator is shared by the invited-friends list and the secret-key log. Entries must
    /// not contain it, or they come back split when read.
    /// </summary>
    private const string INVITE_LIST_DELIMITER = ";";
    /// <summary>
    /// Set on the first read of InvitedFriends and never reset. The daily clear check therefore
    /// runs at most once per process run, even across midnight or a change of account.
    /// </summary>
    private static bool _didUpdateInvitedFriendsToday;

    private static readonly char[] INVITE_LIST_DELIMITER_ARRAY = INVITE_LIST_DELIMITER.ToCharArray();

    /// <summary>
    /// Reading splits the stored string on ';', so "a;b" gives ["a","b"], and nothing stored gives
    /// an empty array rather than null. Writing stamps today's date and joins the entries with ';'.
    /// Writing null or an empty array stores an empty string.
    /// </summary>
    public static string[] InvitedFriends
    {
        get
        {
            if (!_didUpdateInvitedFriendsToday)
            {
                UpdateInvitedFriends();
            }

            string invitedFriendsString = PlayerPrefs.GetString(string.Format(INVITED_FRIENDS_LIST_KEY, JellySingletonHolder<ICKMClient, CKMClient>.Instance.SecretKey), string.Empty);
            if (string.IsNullOrEmpty(invitedFriendsString))
            {
                return new string[0];
            }

            string[] invitedFriendsArray = invitedFriendsString.Split(INVITE_LIST_DELIMITER_ARRAY);
            return invitedFriendsArray;
        }
        set
        {
            // The date is stamped before the list is written. The PlayerPrefs.Save that follows
            // persists both, since the date setter does not save on its own.
            LastInvitedFriendsDate = System.DateTime.Now;
            if (value == null || value.Length == 0)
            {
                PlayerPrefs.SetString(string.Format(INVITED_FRIENDS_LIST_KEY, JellySingletonHolder<ICKMClient, CKMClient>.Instance.SecretKey), string.Empty);
                PlayerPrefs.Save();
                return;
            }

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach (string friend in value)
            {
                // The separator goes only between entries, so ["a","b","c"] becomes "a;b;c" with
                // no trailing ';'.
                if (sb.Length > 0)
                {
                    sb.Append(INVITE_LIST_DELIMITER);
                }

                sb.Append(friend);
            }

            PlayerPrefs.SetString(string.Format(INVITED_FRIENDS_LIST_KEY, JellySingletonHolder<ICKMClient, CKMClient>.Instance.SecretKey), sb.ToString());
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Reads 0, which is None, when nothing is stored.
    /// </summary>
    public static SaveManager.SavedLoginType HighestLoginSaved
    {
        get
        {
            return (SaveManager.SavedLoginType)PlayerPrefs.GetInt(HIGHEST_LOGIN_SAVED_KEY, 0);
        }
        set
        {
            PlayerPrefs.SetInt(HIGHEST_LOGIN_SAVED_KEY, (int)value);
            PlayerPrefs.Save();
        }
    }

    public static string HighestLoginUserName
    {
        get
        {
            return PlayerPrefs.GetString(HIGHEST_LOGIN_USER_NAME_KEY, string.Empty);
        }
        set
        {
            PlayerPrefs.SetString(HIGHEST_LOGIN_USER_NAME_KEY, value);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Reads -1 when nothing is stored, which tells "no saved rank" apart from a rank of 0.
    /// </summary>
    public static int HighestLoginRank
    {
        get
        {
            return PlayerPrefs.GetInt(HIGHEST_LOGIN_USER_RANK_KEY, -1);
        }
        set
        {
            PlayerPrefs.SetInt(HIGHEST_LOGIN_USER_RANK_KEY, value);
            PlayerPrefs.Save();
        }
    }

    #endregion //Invited Friends List

    #region All Secret Keys

    /// <summary>
    /// Holds the raw log written by AddSecretKeyToLog, with every key followed by ';', as in
    /// "k1;k2;".
    /// </summary>
    public static string AllSecretKeys
    {
        get
        {
            return PlayerPrefs.GetString(ALL_SECRET_KEYS, string.Empty);
        }
    }

    public static void AddSecretKeyToLog(string secretKey)
    {
        // A duplicate is found by a substring test on the whole joined string. Any key already
        // contained anywhere in that string is not appended again.
        if (AllSecretKeys.Contains(secretKey))
        {
            return;
        }

        string allSecretKeys = PlayerPrefs.GetString(ALL_SECRET_KEYS, string.Empty);
        allSecretKeys += secretKey + INVITE_LIST_DELIMITER;

        PlayerPrefs.SetString(ALL_SECRET_KEYS, allSecretKeys);
        PlayerPrefs.Save();
    }

    #endregion // All Secret Keys

    #region Invited Friends Date

    /// <summary>
    /// Stored as a short date string in the current culture's format. The time of day is dropped,
    /// so a value read back parses as midnight of that date.
    /// </summary>
    private static System.DateTime LastInvitedFriendsDate
    {
        get
        {
            string lastDateString = PlayerPrefs.GetString(string.Format(INVITED_FRIENDS_DATE_KEY, JellySingletonHolder<ICKMClient, CKMClient>.Instance.SecretKey), string.Empty);
            System.DateTime lastDate;
            if (string.IsNullOrEmpty(lastDateString) || !System.DateTime.TryParse(lastDateString, out lastDate))
            {
                // With no stored or readable date, the value falls ten days back. That always
                // counts as a different day, so the first check triggers a clear.
                return System.DateTime.Now.AddDays(-10);
            }

            return lastDate;
        }
        set
        {
            PlayerPrefs.SetString(string.Format(INVITED_FRIENDS_DATE_KEY, JellySingletonHolder<ICKMClient, CKMClient>.Instance.SecretKey), value.ToShortDateString());
        }
    }

    /// <summary>
    /// Uses the same short-date storage as LastInvitedFriendsDate, so a read returns midnight of
    /// the stored day.
    /// </summary>
    public static System.DateTime DailyBonusPopupLastShowDate
    {
        get
        {
            string lastDateString = PlayerPrefs.GetString(DAILY_BONUS_POPUP_LAST_SHOW_DATE_KEY, string.Empty);
            System.DateTime lastDate;
            if (string.IsNullOrEmpty(lastDateString) || !System.DateTime.TryParse(lastDateString, out lastDate))
            {
                // With no stored or readable date, the value is ten days back, so the popup counts
                // as not shown today.
                return System.DateTime.Now.AddDays(-10);
            }

            return lastDate;
        }
        set
        {
            PlayerPrefs.SetString(DAILY_BONUS_POPUP_LAST_SHOW_DATE_KEY, value.ToShortDateString());
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Stored as 1 for true and 0 for false; any other stored number reads as false.
    /// </summary>
    public static bool HasFBError
    {
        get
        {
            return PlayerPrefs.GetInt(HAS_FB_ERROR, 0) == 1;
        }
        set
        {
            PlayerPrefs.SetInt(HAS_FB_ERROR, value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Clears the invited list when the stored date's day or month differs from today's; only day
    /// and month are compared. Example: with a last date of 3 May and today 4 May, the list is set
    /// to null. That stores an empty string and re-stamps the date as today, so later same-day
    /// checks return early.
    /// </summary>
    private static void UpdateInvitedFriends()
    {
        // The flag is set before the comparison, so a same-day early return still counts as this
        // run's one check.
        _didUpdateInvitedFriendsToday = true;
        System.DateTime lastDate = LastInvitedFriendsDate;
        if (lastDate.Day == System.DateTime.Now.Day && lastDate.Month == System.DateTime.Now.Month)
        {
            return;
        }
        InvitedFriends = null;
    }

    /// <summary>
    /// Kept per account under the client SecretKey, and reads false when nothing is stored.
    /// </summary>
    public static bool SawLockedIslandsNotification
    {
        get
        {
            return (PlayerPrefs.GetInt(string.Format(SAW_LOCKED_ISLANDS_NOTIFICATION_KEY, JellySingletonHolder<ICKMClient, CKMClient>.Instance.SecretKey), 0) == 1);
        }
        set
        {
            PlayerPrefs.SetInt(string.Format(SAW_LOCKED_ISLANDS_NOTIFICATION_KEY, JellySingletonHolder<ICKMClient, CKMClient>.Instance.SecretKey), value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }

    #endregion

    #region Regular Login

    public static string RegularUserName
    {
        get
        {
            return PlayerPrefs.GetString(REGULAR_USER_NAME_KEY, string.Empty);
        }
        set
        {
            PlayerPrefs.SetString(REGULAR_USER_NAME_KEY, value);
            PlayerPrefs.Save();
        }
    }

    public static string RegularSecretKey
    {
        get
        {
            return PlayerPrefs.GetString(REGULAR_CONNECTION_SECRET_KEY, string.Empty);
        }
        set
        {
            PlayerPrefs.SetString(REGULAR_CONNECTION_SECRET_KEY, value);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// GetInt without a default returns 0 for an absent key, so this reads false until it is set.
    /// </summary>
    public static bool IsConnectedRegular
    {
        get
        {
            return PlayerPrefs.GetInt(REGULAR_CONNECTION_KEY) == 1;
        }
        set
        {
            PlayerPrefs.SetInt(REGULAR_CONNECTION_KEY, value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }

    #endregion

    #region Notifications

    /// <summary>
    /// Defaults to 1, so notifications count as enabled until they are turned off.
    /// </summary>
    public static bool AreClientSideNotificationsEnabled
    {
        get
        {
            return (PlayerPrefs.GetInt(CLIENT_SIDE_NOTIFICATIONS_ENABLED, 1) == 1);
        }
        set
        {
            PlayerPrefs.SetInt(CLIENT_SIDE_NOTIFICATIONS_ENABLED, value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }

    #endregion

    #region Facebook

    /// <summary>
    /// Also written by SaveFacebookLoginState from the proxy's live state. Any nonzero stored value
    /// reads as true.
    /// </summary>
    public static bool IsConnectedToFacebook
    {
        get
        {
            return PlayerPrefs.GetInt(FACEBOOK_LOGGED_IN_KEY) != 0;
        }
        set
        {
            PlayerPrefs.SetInt(FACEBOOK_LOGGED_IN_KEY, value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }

    #endregion

    #region GameCenter

    /// <summary>
    /// Reads true only when both the Game Center flag and IsConnectedRegular are set. The setter
    /// writes only the Game Center flag.
    /// </summary>
    public static bool IsConnectedToGameCenter
    {
        get
        {
            return PlayerPrefs.GetInt(GAMECENTER_LOGGED_IN_KEY) != 0 && IsConnectedRegular;
        }
        set
        {
            PlayerPrefs.SetInt(GAMECENTER_LOGGED_IN_KEY, value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }

    #endregion

    #region QA

    /// <summary>
    /// Read-only. The entry defaults to 1, and CheckFirstTimeInDaily writes 0, so this is true only
    /// after that method has run for the current account.
    /// </summary>
    public static bool FinishedDailyTutorial
    {
        get
        {
            return PlayerPrefs.GetInt(string.Format(FIRST_TIME_ON_DAILY, JellySingletonHolder<ICKMClient, CKMClient>.Instance.SecretKey), 1) == 0;
        }
    }

    public static bool FinishedLeaderboardTutorial
    {
        get
        {
            return PlayerPrefs.GetInt(string.Format(FIRST_TIME_IN_LEADERBOARD, JellySingletonHolder<ICKMClient, CKMClient>.Instance.SecretKey), 0) == 1;
        }
        set
        {
            PlayerPrefs.SetInt(string.Format(FIRST_TIME_IN_LEADERBOARD, JellySingletonHolder<ICKMClient, CKMClient>.Instance.SecretKey), value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Set only through FinishedTutorial. An absent key reads 0, so this is false until then.
    /// </summary>
    public static bool DidFinishTutorial
    {
        get
        {
            return PlayerPrefs.GetInt(string.Format(FINISHED_TUTORIAL, JellySingletonHolder<ICKMClient, CKMClient>.Instance.SecretKey)) == 1;
        }
    }

    public static bool BoughtTutorialItem
    {
        get
        {
            return PlayerPrefs.GetInt(string.Format(BOUGHT_TUTORIAL_ITEM_KEY, JellySingletonHolder<ICKMClient, CKMClient>.Instance.SecretKey), 0) == 1;
        }
        set
        {
            PlayerPrefs.SetInt(string.Format(BOUGHT_TUTORIAL_ITEM_KEY, JellySingletonHolder<ICKMClient, CKMClient>.Instance.SecretKey), value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }
    #endregion

    /// <summary>
    /// Reads -1 when nothing is stored.
    /// </summary>
    public static int SavedCompletedIslandsLockLevel
    {
        get
        {
            return PlayerPrefs.GetInt(COMPLETED_ISLANDS_LOCKED_LEVEL_KEY, -1);
        }
        set
        {
            PlayerPrefs.SetInt(COMPLETED_ISLANDS_LOCKED_LEVEL_KEY, value);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// To save PlayerPrefs call this function
    /// </summary>
    public static void SavePlayerPrefs()
    {
        // The volumes are copied from the AudioManager singleton. SaveFacebookLoginState calls
        // PlayerPrefs.Save itself, which already writes these volumes, and the final Save writes
        // everything again.
        PlayerPrefs.SetFloat(AUDIO_VOLUME_KEY, JellySingletonHolder<AudioManager, AudioManager>.Instance.AudioVolume);
        PlayerPrefs.SetFloat(MUSIC_VOLUME_KEY, JellySingletonHolder<AudioManager, AudioManager>.Instance.MusicVolume);
        SaveFacebookLoginState();
        PlayerPrefs.Save();
    }

    public static void SetLastReadNewsDateTime()
    {
        // Saved with the current culture's full DateTime format; GetLastReadNews parses it back
        // with TryParse.
        PlayerPrefs.SetString(LAST_NEWS_READ, System.DateTime.Now.ToString());
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Returns DateTime.MinValue when nothing is stored or the text does not parse, so any real
    /// date compares as newer.
    /// </summary>
    public static System.DateTime GetLastReadNews()
    {
        string val = PlayerPrefs.GetString(LAST_NEWS_READ);

        System.DateTime lastRead;
        if (string.IsNullOrEmpty(val) || !System.DateTime.TryParse(val, out lastRead))
            return System.DateTime.MinValue;

        return lastRead;
    }

    /// <summary>
    /// Takes the live login state from the FacebookProxy singleton, whereas the
    /// IsConnectedToFacebook setter takes a passed value.
    /// </summary>
    public static void SaveFacebookLoginState()
    {
        PlayerPrefs.SetInt(FACEBOOK_LOGGED_IN_KEY, MideRel.Utils.JBSingleton<FacebookProxy>.Instance.IsLoggedIn ? 1 : 0);
        PlayerPrefs.Save();
    }

    public static void LoadPlayerPrefs()
    {
        // Each volume falls back to the AudioManager default when none is stored, and both are
        // passed together to SetVolumes.
        JellySingletonHolder<AudioManager, AudioManager>.Instance.SetVolumes(PlayerPrefs.GetFloat(AUDIO_VOLUME_KEY, JellySingletonHolder<AudioManager, AudioManager>.Instance.DefaultAudioVolume), PlayerPrefs.GetFloat(MUSIC_VOLUME_KEY, JellySingletonHolder<AudioManager, AudioManager>.Instance.DefaultMusicVolume));
    }

    /// <summary>
    /// Returns true exactly once per account. The entry defaults to 1; the first call writes 0 and
    /// returns true, and later calls read 0 and return false.
    /// </summary>
    public static bool CheckFirstTimeInDaily()
    {
        int firstTime = PlayerPrefs.GetInt(string.Format(FIRST_TIME_ON_DAILY, JellySingletonHolder<ICKMClient, CKMClient>.Instance.SecretKey), 1);
        if (firstTime == 1)
        {
            PlayerPrefs.SetInt(string.Format(FIRST_TIME_ON_DAILY, JellySingletonHolder<ICKMClient, CKMClient>.Instance.SecretKey), 0);
            PlayerPrefs.Save();
        }
        return firstTime == 1;
    }

    public static void FinishedTutorial()
    {
        PlayerPrefs.SetInt(string.Format(FINISHED_TUTORIAL, JellySingletonHolder<ICKMClient, CKMClient>.Instance.SecretKey), 1);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Keyed by the Facebook id passed in, not by the client SecretKey.
    /// </summary>
    public static bool DidAlreadyAskPublishPermissions(string fbid)
    {
        int didAsk = PlayerPrefs.GetInt(string.Format(FB_PUBLISH_PERMISSION, fbid), 0);
        return didAsk != 0;
    }

    public static void SaveAskedUserFBPermissions(string fbid)
    {
        PlayerPrefs.SetInt(string.Format(FB_PUBLISH_PERMISSION, fbid), 1);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Defaults to 1, so this returns true until SetUsingPGS(false) is called.
    /// </summary>
    public static bool IsUsingPGS()
    {
        return PlayerPrefs.GetInt(SHOULD_PERFORM_PGS_LOGIN, 1) != 0;
    }

    public static void SetUsingPGS(bool pgs)
    {
        PlayerPrefs.SetInt(SHOULD_PERFORM_PGS_LOGIN, pgs ? 1 : 0);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Stores a JSON snapshot of the player without calling PlayerPrefs.Save. It reaches disk on
    /// the next Save call or when Unity saves prefs on quit.
    /// </summary>
    public static void StorePlayerImage(Player player)
    {
        if (player == null)
        {
            throw new System.Exception("Can't store a null player");
        }

        PlayerPrefs.SetString(SERIALIZED_PLAYER_IMAGE, JsonUtil.Serialize(player));
    }

    public static void StorePlayerIslandImage(PlayerIsland playerIsland)
    {
        if (playerIsland == null)
        {
            throw new System.Exception("Can't store a null island");
        }

        string serializedIsland = JsonUtil.Serialize(playerIsland);
        PlayerPrefs.SetString(SERIALIZED_PLAYER_ISLAND_IMAGE, serializedIsland);
    }

    /// <summary>
    /// Returns null both when nothing is stored and when JsonUtil.Deserialize throws, so callers
    /// cannot tell a missing snapshot from an unreadable one.
    /// </summary>
    public static Player LoadPlayerImage()
    {
        string serializedPlayer = PlayerPrefs.GetString(SERIALIZED_PLAYER_IMAGE, string.Empty);
        if (string.IsNullOrEmpty(serializedPlayer))
        {
            return null;
        }

        try
        {
            return JsonUtil.Deserialize<Player>(serializedPlayer);
        }
        catch (System.Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Works like LoadPlayerImage for the island snapshot written by StorePlayerIslandImage.
    /// </summary>
    public static PlayerIsland LoadPlayerIslandImage()
    {
        string serializedIsland = PlayerPrefs.GetString(SERIALIZED_PLAYER_ISLAND_IMAGE, string.Empty);

        if (string.IsNullOrEmpty(serializedIsland))
        {
            return null;
        }

        try
        {
            return JsonUtil.Deserialize<PlayerIsland>(serializedIsland);
        }
        catch (System.Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Reads -1 when nothing is stored. Like the other setters from here to LastPlayerCKID, it
    /// leaves the disk write to a later PlayerPrefs.Save.
    /// </summary>
    public static int LastSlotMachineTokenCount
    {
        get
        {
            return PlayerPrefs.GetInt(LAST_SLOT_MACHINE_TOKEN_COUNT, -1);
        }
        set
        {
            PlayerPrefs.SetInt(LAST_SLOT_MACHINE_TOKEN_COUNT, value);
        }
    }

    public static bool LastSlotMachineFreeCoin
    {
        get
        {
            return PlayerPrefs.GetInt(LAST_SLOT_MACHINE_HAS_FREE_TOKEN, 0) == 1;
        }
        set
        {
            PlayerPrefs.SetInt(LAST_SLOT_MACHINE_HAS_FREE_TOKEN, value ? 1 : 0);
        }
    }

    public static string LastPlayerName
    {
        get
        {
            return PlayerPrefs.GetString(LAST_PLAYER_NAME, string.Empty);
        }
        set
        {
            PlayerPrefs.SetString(LAST_PLAYER_NAME, value);
        }
    }

    public static string LastPlayerCKID
    {
        get
        {
            return PlayerPrefs.GetString(LAST_PLAYER_CKID, string.Empty);
        }
        set
        {
            PlayerPrefs.SetString(LAST_PLAYER_CKID, value);
        }
    }

    /// <summary>
    /// Compares with the in-memory copy and writes only on a change. That copy starts false before
    /// any Get, so a first call of Set(false) writes nothing.
    /// </summary>
    public static void SetShowAutoSpinTutorialPopup(string secretKey, bool newValue)
    {
        if (_hasShowAutoSpinTutorialPopup == newValue)
        {
            return;
        }

        _hasShowAutoSpinTutorialPopup = newValue;
        int intVal = _hasShowAutoSpinTutorialPopup ? 1 : 0;
        string prefsKey = string.Format(HAS_SHOW_AUTO_SPIN_TUTORIAL_POPUP_KEY_FORMAT, secretKey);
        PlayerPrefs.SetInt(prefsKey, intVal);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Cache for the tutorial-popup flag, loaded on the first Get and held for the whole process.
    /// It holds one value no matter which secretKey later calls pass.
    /// </summary>
    private static bool _hasShowAutoSpinTutorialPopupInitialized = false;
    private static bool _hasShowAutoSpinTutorialPopup = false;

    /// <summary>
    /// Only the first call reads PlayerPrefs, with 0 (false) as the default. After that the cached
    /// field is returned without reading PlayerPrefs.
    /// </summary>
    public static bool GetShowAutoSpinTutorialPopup(string secretKey)
    {
        if (!_hasShowAutoSpinTutorialPopupInitialized)
        {
            string prefsKey = string.Format(HAS_SHOW_AUTO_SPIN_TUTORIAL_POPUP_KEY_FORMAT, secretKey);
            int val = PlayerPrefs.GetInt(prefsKey, 0);
            _hasShowAutoSpinTutorialPopup = val == 1;

            _hasShowAutoSpinTutorialPopupInitialized = true;
        }

        return _hasShowAutoSpinTutorialPopup;
    }

    /// <summary>
    /// Uses the same change check as SetShowAutoSpinTutorialPopup. The cache starts false, so
    /// Set(true) before any Get writes 1, while Set(false) writes nothing.
    /// </summary>
    public static void SetAutoSpinActiveUserCtrl(string secretKey, bool newValue)
    {
        if (_isAutoSpinActiveUserCtrl == newValue)
        {
            return;
        }

        _isAutoSpinActiveUserCtrl = newValue;
        int intVal = _isAutoSpinActiveUserCtrl ? 1 : 0;
        string prefsKey = string.Format(IS_AUTO_SPIN_ACTIVE_USER_CTRL_KEY_FORMAT, secretKey);
        PlayerPrefs.SetInt(prefsKey, intVal);
        PlayerPrefs.Save();
    }

    private static bool _isAutoSpinActiveUserCtrlInitialized = false;
    private static bool _isAutoSpinActiveUserCtrl = false;

    /// <summary>
    /// The first call reads with a default of 1, so the flag is true when nothing is stored, even
    /// though its cache field starts false. Later calls return the cached value.
    /// </summary>
    public static bool GetAutoSpinActiveUserCtrl(string secretKey)
    {
        if (!_isAutoSpinActiveUserCtrlInitialized)
        {
            string prefsKey = string.Format(IS_AUTO_SPIN_ACTIVE_USER_CTRL_KEY_FORMAT, secretKey);
            int val = PlayerPrefs.GetInt(prefsKey, 1);
            _isAutoSpinActiveUserCtrl = val == 1;

            _isAutoSpinActiveUserCtrlInitialized = true;
        }

        return _isAutoSpinActiveUserCtrl;
    }
}
