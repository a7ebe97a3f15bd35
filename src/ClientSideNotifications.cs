using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Web_Service;
using MideRel.Logs;

/// <summary>
/// A class responsible for registering all client notifications.
/// </summary>
public class ClientSideNotifications : JellySingleton<ClientSideNotifications, ClientSideNotifications>
{
    /// <summary>
    /// Set by each RegisterNotification call and read in OnApplicationPause; the last
    /// registration's flag is the one that counts.
    /// </summary>
    private bool _isDisableRecalculation;

    public bool IsEnabled
    {
        get
        {
            return SaveManager.AreClientSideNotificationsEnabled;
        }
        set
        {
            // The setting is saved before acting on it, so the IsEnabled check at the start of
            // RecalculateLocalNotifications already sees the new value.
            SaveManager.AreClientSideNotificationsEnabled = value;

            // Re-register notifications or cancel all of the existing ones, depending on the input
            if (value)
            {
                RecalculateLocalNotifications();
            }
            else
            {
                ClearNotifications();
            }
        }
    }

    /// <summary>
    /// Removes any notifications scheduled by a previous session. New ones are registered when the
    /// app pauses or the setting is turned on.
    /// </summary>
    public override void Init()
    {
        ClearNotifications();
    }

    public void RecalculateLocalNotifications()
    {
        if (!IsEnabled)
        {
            return;
        }        

        // Comparing this to null uses Unity's overloaded equality, which is true once the
        // component has been destroyed.
        if (this == null || gameObject == null || GameManager.Instance == null || !GameManager.Instance.IsInit)
        {          
            return;
        }
        
        // Clearing comes before the server check, so turning local push off on the server also
        // cancels any schedule already registered. Clearing first also keeps repeated calls from
        // stacking duplicates.
        ClearNotifications();

        // Make sure the user has local push notifications on in the server first.
        if (!LoginResponseContainer.LoginResponse.IsLocalPushEnabled)
        {
            return;
        }

	    // Only one of the three messages is chosen, in priority order damaged, then shop, then the
	    // default. The same id and text are used for all three reminders.
	    string pushMessage; 
	    string pushId;
		
        // Create and register the notifications
	    if(IslandManager.Instance.PlayerIsland != null && IslandManager.Instance.PlayerIsland.IslandData != null && IslandManager.Instance.PlayerIsland.IslandObject.IsDamaged)
		{
		    // Should the player have any damaged object or island, he will get this message first
			pushMessage = "You have a damaged item in your island, fix it before it gets destroyed!";
			pushId = "LocalGeneral_Damaged";
		}
		else if(IslandShop.Instance.NotificationCount > 0)
		{
		    // If the shop has something worth buying, this should be next most important
			pushMessage = "You'd better use your cash before it is stolen!";
			pushId = "LocalGeneral_CanBuy";
		}
		else
		{
		    // Otherwise just send this one
			pushMessage = "Your island misses you, come visit!";
			pushId = "LocalGeneral_MissYou";
		}

        // The pushes which specify a time all ask the player to come back.
        // Register one for a few different intervals
        RegisterNotification(pushMessage, pushId, DateTime.Now.AddDays(1));
        RegisterNotification(pushMessage, pushId, DateTime.Now.AddDays(2));
        RegisterNotification(pushMessage, pushId, DateTime.Now.AddDays(7));

        // Inform the player when they reach 10 spins again.
        if (GameManager.Instance.Spins <= 10)
        {
            // Scheduled only while spins are at or below 10.
            RegisterNotification("You have full spins! Use them!", "LocalSpins_Full", DateTime.Now.Add(SpinBar.Instance.GetTimeForFullSpins()));
        }

        // Token for SlotMachine
        if (!SlotMachine.Instance.HasFreeCoin)
        {
            // RemainingSeconds counts from now, so the notice fires when the token countdown ends.
            RegisterNotification("You received a free slot machine token!", "LocalDailycoin", DateTime.Now.AddSeconds(TokenCountdown.Instance.RemainingSeconds));
        }

        // Bucket notifications 
        if (IslandCashCollector.Instance.IsEnabled && !IslandCashCollector.Instance.IsLocked)
        {
            int absoluteBucketCap = CompletedIslandsDataManager.GetAbsoluteMaxBucketCap();
            int totalCashRate = CompletedIslandsDataManager.GetTotalCashRate();
            int currentBucketCashAmount = CompletedIslandsDataManager.GetCurrentBucketCashAmount();

            // Bucket fill notifications
            if (totalCashRate > 0 && absoluteBucketCap > 0 && currentBucketCashAmount < absoluteBucketCap)
            {
                    // The checks above keep the rate non-zero and the remaining amount positive.
                    // This float makes the division below fractional. Example: cap 1000, current
                    // 400, rate 150 gives 600/150 = 4 hours, and the sleep notice comes at 28
                    // hours.
                    float remainingCashAmountInBucket = (absoluteBucketCap - currentBucketCashAmount);

                    float timeInHoursMeetingMaxBucket = (remainingCashAmountInBucket/totalCashRate);

                    RegisterNotification("Your gold pile is full, come claim it!", "LocalBucket_Full", DateTime.Now.AddHours(timeInHoursMeetingMaxBucket));
                    RegisterNotification("Your pirate workers are sleeping and you're not gaining any cash!", "LocalBucket_FullSleep", DateTime.Now.AddHours(timeInHoursMeetingMaxBucket + 24));
                
            }
        }

        ELANManager.FinalizePlayerPrefChanges();
    }

    public static void ClearNotifications()
    {
        ELANManager.CancelAllNotifications();
    }

    public void RegisterNotification(string message, string pushId, DateTime when, bool isDisableRecalculation = false)
    {
        // RecalculateLocalNotifications always passes false, so a recalculation re-enables
        // recalculation on pause.
        _isDisableRecalculation = isDisableRecalculation;
        // The delay is whole seconds from now, truncated toward zero. A time in the past gives a
        // negative delay.
        ELANManager.SendNotification("Pirate Kings", message, pushId, (long)(when - DateTime.Now).TotalSeconds);
    }

    private IDictionary CreateNotificationDataForIos(string pushId)
    {
        IDictionary notificationData = new Dictionary<string, object>
                                                {
                                                    {
                                                        "notificationData", new Dictionary<string, string>
                                                                                            {
                                                                                                {"Id", pushId},
                                                                                            }
                                                        
                                                    },
                                                };
        return notificationData;
    }

    /// <summary>
    /// Notifications are rebuilt when the app goes to the background, so they reflect the state at
    /// that moment. Resuming does nothing here.
    /// </summary>
    private void OnApplicationPause(bool didPause)
    {
        if (_isDisableRecalculation)
        {
            return;
        }
        
        if (didPause)
        {
            RecalculateLocalNotifications();
        }
    }
}
