// Stand-in for the Prime31 Google Cloud Messaging plug-in: registering the device for push notifications.
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Registers the device with Google Cloud Messaging. The registration id is made once per install and kept in
/// <c>&lt;persistentDataPath&gt;/gcm/registration_id.txt</c>; registering raises
/// <see cref="GoogleCloudMessagingManager.registrationSucceededEvent"/> with it at once.
/// </summary>
public static class GoogleCloudMessaging
{
    #region Methods

    /// <summary>Registers the device for pushes from that sender.</summary>
    public static void register(string gcmSenderId)
    {
        string registrationId;
        try
        {
            registrationId = LoadOrMakeRegistrationId();
        }
        catch (Exception e)
        {
            GoogleCloudMessagingManager.RaiseRegistrationFailed(e.Message);
            return;
        }
        ServiceLog.Write("gcm", "register", new System.Collections.Generic.Dictionary<string, object>
        {
            { "sender", gcmSenderId },
            { "registrationId", registrationId }
        });
        GoogleCloudMessagingManager.RaiseRegistrationSucceeded(registrationId);
    }

    /// <summary>Looks for notifications that came while the app was closed: none come to this device.</summary>
    public static void checkForNotifications()
    {
    }

    private static string LoadOrMakeRegistrationId()
    {
        string path = Path.Combine(Path.Combine(Application.persistentDataPath, "gcm"), "registration_id.txt");
        if (File.Exists(path))
        {
            string saved = File.ReadAllText(path).Trim();
            if (saved.Length > 0)
            {
                return saved;
            }
        }

        string made = "APA91b" + Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N");
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, made);
        return made;
    }

    #endregion
}
