/*
 * Registers the device for Google Cloud Messaging and keeps the resulting registration ID in a
 * static field for later callers. Initialize must run first: it subscribes the event handlers and
 * then registers, choosing the sender ID by server type. GetRegistrationId polls that field each
 * frame until it is set or a timeout passes. A failed registration stores an empty string, so
 * waiting callers stop early.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Scripts.Config;
using UnityEngine;

public static class GCMManager
{
    private const float TIMEOUT_SECONDS = 5;
    private static string _registrationId;
    /// <summary>
    /// Makes sure checkForNotifications runs only on the first successful registration, even if an
    /// ID is reported again later.
    /// </summary>
    private static bool _didCheckForNotifications;


    public static void Initialize()
    {
        GoogleCloudMessagingManager.registrationSucceededEvent += OnRegistrationSucceededEvent;
        GoogleCloudMessagingManager.registrationFailedEvent += OnRegistrationFailedEvent;
        GoogleCloudMessagingManager.notificationReceivedEvent += OnNotificationReceivedEvent;
        Register();
    }

    private static void Register()
    {
        if(ConfigurationSettings.Config.ServerType == CKMClient.ServerType.Production)
        {
            GoogleCloudMessaging.register("YOUR_GCM_SENDER_ID");
        }
        else
        {
            GoogleCloudMessaging.register("YOUR_GCM_TESTING_SENDER_ID");
        }
    }

    private static void OnRegistrationFailedEvent(string message)
    {
        Debug.LogError(string.Format("Failed to register for Google Cloud Messaging. Error: {0}", message));
        // Stored as empty rather than null so GetRegistrationId's wait loop ends and the caller
        // receives an empty ID.
        _registrationId = string.Empty;
    }

    private static void OnRegistrationSucceededEvent(string registrationId)
    {
        _registrationId = registrationId;
        if(!_didCheckForNotifications)
        {
            _didCheckForNotifications = true;
            GoogleCloudMessaging.checkForNotifications();
        }
    }


    private static void OnNotificationReceivedEvent(Dictionary<string, object> dictionary)
    {
    }

    public static IEnumerator GetRegistrationId(Action<string> callback)
    {
        // Waits at most TIMEOUT_SECONDS of game time; if no registration result arrives by then,
        // the callback receives null.
        float timeOut = Time.time + TIMEOUT_SECONDS;
        while(_registrationId == null)
        {
            if(Time.time >= timeOut)
            {
                break;
            }
            yield return new WaitForEndOfFrame();
        }
        callback(_registrationId);
    }
}
