/*
 * Shows a numeric badge and notifies OnNotificationCountChange whenever the count is set.
 */
using System;
using UnityEngine;

public class NotificationCounter : MonoBehaviour
{
    public exSpriteFont NotificationText;
    public Action OnNotificationCountChange;

    public int NotificationCount { get; private set; }

    public void SetNotifications(int amount)
    {
        NotificationCount = amount;

        if (OnNotificationCountChange != null)
            OnNotificationCountChange();

        // Zero or negative hides the badge; zero also skips the text update.
        gameObject.SetActive(amount > 0);

        if (amount == 0) return;

        NotificationText.text = amount.ToString();
        NotificationText.Commit();
    }
}
