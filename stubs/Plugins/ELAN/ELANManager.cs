// Stand-in for the ELAN (Easy Local Android Notifications) plug-in: scheduling and cancelling local notifications (none is shown).
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Keeps the scheduled local notifications in a list, stored as JSON in PlayerPrefs under
/// <see cref="PrefsKey"/> as the plug-in keeps its ids there (so a later run can still cancel them), and writes
/// each scheduling and cancelling to <c>&lt;persistentDataPath&gt;/services/elan.log</c>.
/// <see cref="FinalizePlayerPrefChanges"/> saves PlayerPrefs.
/// </summary>
public static class ELANManager
{
    /// <summary>PlayerPrefs key of the scheduled notifications.</summary>
    public const string PrefsKey = "ELAN_ScheduledNotifications";

    private const string Service = "elan";

    /// <summary>A scheduled notification.</summary>
    private class Notification
    {
        public string Title;
        public string Message;
        public string Id;
        public long DelaySeconds;
        public string FireTime;
    }

    private static List<Notification> _scheduled;

    #region Methods

    /// <summary>Schedules a notification to show after that many seconds.</summary>
    public static void SendNotification(string title, string message, string id, long delay)
    {
        var notification = new Notification
        {
            Title = title,
            Message = message,
            Id = id,
            DelaySeconds = delay,
            FireTime = DateTime.UtcNow.AddSeconds(delay).ToString("o", CultureInfo.InvariantCulture)
        };
        Scheduled.Add(notification);
        Store();
        ServiceLog.Write(Service, "schedule", notification);
    }

    /// <summary>Cancels every scheduled notification.</summary>
    public static void CancelAllNotifications()
    {
        int count = Scheduled.Count;
        Scheduled.Clear();
        Store();
        ServiceLog.Write(Service, "cancelAll", new Dictionary<string, object> { { "cancelled", count } });
    }

    /// <summary>Saves the changes made to PlayerPrefs.</summary>
    public static void FinalizePlayerPrefChanges()
    {
        PlayerPrefs.Save();
    }

    private static List<Notification> Scheduled
    {
        get
        {
            if (_scheduled == null)
            {
                string json = PlayerPrefs.GetString(PrefsKey, string.Empty);
                if (!string.IsNullOrEmpty(json))
                {
                    try
                    {
                        _scheduled = JsonConvert.DeserializeObject<List<Notification>>(json);
                    }
                    catch (JsonException)
                    {
                        _scheduled = null;
                    }
                }
                if (_scheduled == null)
                {
                    _scheduled = new List<Notification>();
                }
            }
            return _scheduled;
        }
    }

    private static void Store()
    {
        PlayerPrefs.SetString(PrefsKey, JsonConvert.SerializeObject(_scheduled));
    }

    #endregion
}
