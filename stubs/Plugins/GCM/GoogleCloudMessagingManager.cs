// Stand-in for the Prime31 Google Cloud Messaging plug-in: the manager whose events report registration and notifications.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Raises the plug-in's events: registration done (with the device's registration id) or failed, and
/// notification received (never, here: nothing pushes to this device).
/// </summary>
public class GoogleCloudMessagingManager : MonoBehaviour
{
    /// <summary>Raised with the registration id when registering worked.</summary>
    public static event Action<string> registrationSucceededEvent;

    /// <summary>Raised with the error when registering failed.</summary>
    public static event Action<string> registrationFailedEvent;

    /// <summary>Raised with a notification's data when one arrives (none arrive here).</summary>
#pragma warning disable 0067
    public static event Action<Dictionary<string, object>> notificationReceivedEvent;
#pragma warning restore 0067

    #region Methods

    internal static void RaiseRegistrationSucceeded(string registrationId)
    {
        Action<string> handler = registrationSucceededEvent;
        if (handler != null)
        {
            handler(registrationId);
        }
    }

    internal static void RaiseRegistrationFailed(string error)
    {
        Action<string> handler = registrationFailedEvent;
        if (handler != null)
        {
            handler(error);
        }
    }

    #endregion
}
