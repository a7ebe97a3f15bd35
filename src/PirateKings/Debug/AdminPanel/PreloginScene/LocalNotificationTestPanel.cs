/*
 * Button handlers that each schedule one sample local notification, due ten seconds after the
 * click. One further handler asks the prelogin push deep-link handler to extract its data. Every
 * schedule call passes the message text, an identifier string, a due time from the local clock and
 * a flag.
 */
using System;
using UnityEngine;

namespace PirateKings.Debug.AdminPanel.PreloginScene
{
    public class LocalNotificationTestPanel : MonoBehaviour
    {
        public void OnDamagedItem()
        {
            // The flag is true in every handler here. DateTime.Now is local time, so the ten
            // seconds are counted from the click.
            JellySingletonHolder<ClientSideNotifications, ClientSideNotifications>.Instance.RegisterNotification(
                "You have a damaged item in your island, fix it before it gets destroyed!",
                "LocalGeneral_Damaged",
                DateTime.Now.AddSeconds(10),
                true);
        }

        /// <summary>
        /// Same pattern as above with its own message and identifier; no two handlers share an
        /// identifier.
        /// </summary>
        public void OnCanBuyIslandItem()
        {
            JellySingletonHolder<ClientSideNotifications, ClientSideNotifications>.Instance.RegisterNotification(
                "You'd better use your cash before it is stolen!",
                "LocalGeneral_CanBuy",
                DateTime.Now.AddSeconds(10),
                true);
        }

        public void OnWeMissYou()
        {
            JellySingletonHolder<ClientSideNotifications, ClientSideNotifications>.Instance.RegisterNotification(
                "Your island misses you, come visit!",
                "LocalGeneral_MissYou",
                DateTime.Now.AddSeconds(10),
                true);
        }

        public void OnSpinsAreFull()
        {
            JellySingletonHolder<ClientSideNotifications, ClientSideNotifications>.Instance.RegisterNotification(
                "You have full spins! Use them!",
                "LocalSpins_Full",
                DateTime.Now.AddSeconds(10),
                true);
        }

        public void OnFreeCoinIsAvailable()
        {
            JellySingletonHolder<ClientSideNotifications, ClientSideNotifications>.Instance.RegisterNotification(
                "You received a free slot machine token!",
                "LocalDailycoin",
                DateTime.Now.AddSeconds(10),
                true);
        }

        public void OnFullBucket()
        {
            JellySingletonHolder<ClientSideNotifications, ClientSideNotifications>.Instance.RegisterNotification(
                "Your gold pile is full, come claim it!",
                "LocalBucket_Full",
                DateTime.Now.AddSeconds(10),
                true);
        }

        public void OnPirateSleeping()
        {
            JellySingletonHolder<ClientSideNotifications, ClientSideNotifications>.Instance.RegisterNotification(
                "Your pirate workers are sleeping and you're not gaining any cash!",
                "LocalBucket_FullSleep",
                DateTime.Now.AddSeconds(10),
                true);
        }

        /// <summary>
        /// Unlike the others, this schedules nothing; it runs the deep-link handler's
        /// initialize-and-extract step on demand.
        /// </summary>
        public void OnExtractNotification()
        {
            JellySingletonHolder<PreloginManager, PreloginManager>.Instance.PushNotificationDeepLinkHandler.InitializeAndExtractDeepLinkData();
        }
    }
}
