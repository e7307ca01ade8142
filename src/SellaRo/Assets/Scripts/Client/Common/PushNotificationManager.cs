/*
 * Sets up OneSignal push notifications when its GameObject starts and keeps that object alive
 * across scene loads. Start sets the log levels, registers the receive and open handlers, and then
 * starts a coroutine. The coroutine waits until ClientUserDataManager has user data and, if the
 * device is subscribed, sends the OneSignal user id to the server as the device token. The
 * notification handlers only print and record a text in the static extraMessage.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.Common.User;
using SellaRo.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.User;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.Common
{
    public class PushNotificationManager : MonoBehaviour {
        private const string OneSignalAppId = "YOUR_ONESIGNAL_APP_ID";

        /// <summary>
        /// Static because the handlers that write it are static; each notification overwrites it,
        /// so only the latest text is kept, and Start clears it.
        /// </summary>
        private static string extraMessage;

        private void Awake()
        {
            // Keeps this component, and the handlers it registers, alive when scenes change.
            DontDestroyOnLoad(gameObject);
        }

        // Use this for initialization
        void Start()
        {
            extraMessage = null;

            // Verbose logging goes to the log, and no log messages are shown on screen.
            OneSignal.SetLogLevel(OneSignal.LOG_LEVEL.VERBOSE, OneSignal.LOG_LEVEL.NONE);

            OneSignal.StartInit(OneSignalAppId, null)
                     .HandleNotificationReceived(HandleNotificationReceived)
                     .HandleNotificationOpened(HandleNotificationOpened)
                     .EndInit();

            // Notifications that arrive while the app is in focus are still shown as system
            // notifications.
            OneSignal.inFocusDisplayType = OneSignal.OSInFocusDisplayOption.Notification;

            OneSignal.permissionObserver += OneSignal_permissionObserver;
            OneSignal.subscriptionObserver += OneSignal_subscriptionObserver;

            StartCoroutine(ReportOneSignalUserIdToServer());
        }

        private IEnumerator ReportOneSignalUserIdToServer()
        {
            // Polls once per frame and never ends if user data is never loaded.
            while (ClientUserDataManager.Instance.UserData == null)
            {
                yield return null;
            }

            var pushState = OneSignal.GetPermissionSubscriptionState();

            // Checked only once; if the device is not subscribed at this moment, nothing is sent
            // and the coroutine ends.
            if (pushState.subscriptionStatus.subscribed)
            {
                InGameDebugManager.Instance.Append("Report one signal user id to server: " + pushState.subscriptionStatus.userId);
                var message = new StoreDevicePushNotificationTokenMessage(new StoreDevicePushNotificationTokenMessage.RequestData()
                {
                    UserId = ClientUserDataManager.Instance.UserData.UserId,
                    DeviceToken = pushState.subscriptionStatus.userId,
                    Platform = Application.platform
                });
                // Sent with no callbacks, so the result of the request is not seen here.
                HttpMessageManager.SendHttpMessage(message);
            }

            
        }

        private void OneSignal_subscriptionObserver(OSSubscriptionStateChanges stateChanges)
        {
            
        }

        private void OneSignal_permissionObserver(OSPermissionStateChanges stateChanges)
        {
        }

        // Gets called when a notification is received.
        private static void HandleNotificationReceived(OSNotification notification)
        {
            OSNotificationPayload payload = notification.payload;
            string message = payload.body;

            print("GameControllerExample:HandleNotificationReceived: " + message);
            print("displayType: " + notification.displayType);

            extraMessage = "Notification received with text: " + message;
        }

        // Gets called when the player opens the notification.
        public static void HandleNotificationOpened(OSNotificationOpenedResult result)
        {
            OSNotificationPayload payload = result.notification.payload;
            string message = payload.body;
            string actionID = result.action.actionID;

            print("GameControllerExample:HandleNotificationOpened: " + message);

            extraMessage = "Notification opened with text: " + message;

            // When the player pressed a notification button, its id replaces the opened-text
            // message.
            if (actionID != null)
            {
                extraMessage = "Pressed ButtonId: " + actionID;
            }
        }
    }

}
