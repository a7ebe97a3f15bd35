#region Using Directives

using System.Collections.Generic;
#endregion

/// <summary>
/// Finds the push notification the game was opened from, so the session start can report it.
/// The notification's id is its "pushId" field (the id the notifications are registered with,
/// e.g. "LocalSpins_Full").
/// </summary>
public class PushNotificationDeepLinkHandler
{
    #region Constants

    private const string PUSH_ID_KEY = "pushId";
    #endregion

    #region Nested Types

    /// <summary>
    /// The notification the game was opened from; Id is null when there was none.
    /// </summary>
    public class NotificationData
    {
        public string Id;
    }

    #endregion

    #region Variables

    private bool _isListening;
    #endregion

    #region Public Properties

    /// <summary>
    /// The notification the game was opened from (never null; its Id is null when there was none).
    /// </summary>
    public NotificationData DeepLinkNotificationData { get; private set; }

    #endregion

    #region Public Functions

    public PushNotificationDeepLinkHandler()
    {
        DeepLinkNotificationData = new NotificationData();
    }

    /// <summary>
    /// Forgets the previous notification, listens for notifications and asks the push service for
    /// the one the app was opened from; it arrives through notificationReceivedEvent.
    /// </summary>
    public void InitializeAndExtractDeepLinkData()
    {
        DeepLinkNotificationData = new NotificationData();
        if (!_isListening)
        {
            _isListening = true;
            GoogleCloudMessagingManager.notificationReceivedEvent += OnNotificationReceived;
        }
        GoogleCloudMessaging.checkForNotifications();
    }

    #endregion

    #region Private Functions

    private void OnNotificationReceived(Dictionary<string, object> notification)
    {
        object id;
        if (notification != null && notification.TryGetValue(PUSH_ID_KEY, out id) && id != null)
        {
            DeepLinkNotificationData = new NotificationData { Id = id.ToString() };
            Debugger.Log("Opened from push notification: " + DeepLinkNotificationData.Id);
        }
    }

    #endregion
}
