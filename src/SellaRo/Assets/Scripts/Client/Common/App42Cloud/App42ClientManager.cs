/*
 * Connects the client to App42 cloud services for leaderboards, user lookups and push
 * notifications, as one scene-persistent singleton. Initialize builds the user and scoreboard
 * services and starts authentication; only after its success callback sets UserAuthenticated do
 * GetTopScores, GetUsers and GetMyScoreAndRanking send requests, and before that they return null.
 * Each request wraps its handlers in a callback item that stays in a shared list until Update sees
 * it finished. On iPhone, push registration goes through native calls, and the device token that
 * comes back is forwarded to the game's own server in an HTTP message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.Common.User;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common;
using UnityEngine;
using HttpMessages = SellaRo.Assets.Scripts.Common.HttpMessages;

namespace SellaRo.Assets.Scripts.Client.Common.App42Cloud
{
    public class App42ClientManager : MonoBehaviour
    {
        #region Fields

        /// <summary>
        /// Passed to App42Log.SetDebug in Initialize, so it must be set before that call to take
        /// effect.
        /// </summary>
        public bool IsDebug;

        /// <summary>
        /// Set by the first Awake; any later copy destroys its own GameObject.
        /// </summary>
        public static App42ClientManager Instance;

        /// <summary>
        /// The name passed to App42 will be not simple use id. So we need to record it.
        /// </summary>
        private string _userName;

        /// <summary>
        /// Holds every callback item from CreateCallbackItem until its Finished flag is set, so the
        /// items stay referenced while their requests are in flight.
        /// </summary>
        private readonly List<App42CallbackItemBase> _callbackItems = new List<App42CallbackItemBase>();

        private static com.shephertz.app42.paas.sdk.csharp.user.User _user;

        /// <summary>
        /// Both services are null until Initialize runs; the query methods reach them only after
        /// authentication succeeds, and authentication itself is started by Initialize.
        /// </summary>
        private static com.shephertz.app42.paas.sdk.csharp.user.UserService _userService;

        private static com.shephertz.app42.paas.sdk.csharp.game.ScoreBoardService _scoreBoardService;

        public bool UserAuthenticated { get; private set; }

        #endregion

        #region Unity callbacks

        private void Awake()
        {
            if (Instance != null)
            {
                Destroy(gameObject);
            }
            else
            {
                Instance = this;
                UserAuthenticated = false;
                DontDestroyOnLoad(gameObject);
            }
        }

        /// <summary>
        /// Finished items are copied to a list first, because removing from _callbackItems while
        /// the lazy Where query is still enumerating it would throw.
        /// </summary>
        private void Update()
        {
            var finishedItems = _callbackItems.Where(ci => ci.Finished).ToList();
            for (int i = 0; i < finishedItems.Count; i++)
            {
                _callbackItems.Remove(finishedItems[i]);
            }
        }

        #endregion

        #region App42 sdk callbacks

        /// <summary>
        /// Must run before any query. Each call rebuilds both services and authenticates again; the
        /// derived user name is stored because GetMyScoreAndRanking asks for this user's rank by
        /// that name.
        /// </summary>
        public void Initialize(int userId)
        {
            com.shephertz.app42.paas.sdk.csharp.App42Log.SetDebug(IsDebug);
            var serviceAPI = new com.shephertz.app42.paas.sdk.csharp.ServiceAPI("YOUR_APP42_API_KEY", "YOUR_APP42_SECRET_KEY");
            _userService = serviceAPI.BuildUserService();
            _scoreBoardService = serviceAPI.BuildScoreBoardService();
            _userName = App42Common.GetUserName(userId, false);
            _userService.Authenticate(_userName, "password",
                CreateCallbackItem<com.shephertz.app42.paas.sdk.csharp.user.User>(OnUserAuthenticationSuccess, OnException));
        }

        /// <summary>
        /// T fixes the success payload type. The item is registered before it is returned, so
        /// Update can drop it once it is finished.
        /// </summary>
        private App42CallbackItemBase CreateCallbackItem<T>(Action<T> successHandler, Action<Exception> exceptionHandler)
        {
            var item = new App42CallbackItem<T>
            {
                SuccessEventHandler = successHandler,
                ExceptionEventHandler = exceptionHandler
            };
            _callbackItems.Add(item);
            return item;
        }

        // get the top X score board
        public App42CallbackItemBase GetTopScores(GlobalCommon.LeaderboardType leaderboardType, int topScoreCount, Action<com.shephertz.app42.paas.sdk.csharp.game.Game> successHandler, Action<Exception> exceptionHandler)
        {
            // Returns null and calls neither handler when not authenticated, so callers must check
            // the result.
            if (!UserAuthenticated)
            {
                return null;
            }
            var callbackItem = CreateCallbackItem(successHandler, exceptionHandler);
            // The board name is built from the UTC year, month and day, so it follows the UTC date
            // rather than local time.
            var now = DateTime.UtcNow;
            _scoreBoardService.GetTopNRankers(App42Common.GetGameName(leaderboardType, now.Year, now.Month, now.Day), topScoreCount, callbackItem);
            return callbackItem;
        }

        public App42CallbackItemBase GetUsers(IList<string> userNames, Action<IList<com.shephertz.app42.paas.sdk.csharp.user.User>> successHandler, Action<Exception> exceptionHandler)
        {
            if (!UserAuthenticated)
            {
                return null;
            }
            var callbackItem = CreateCallbackItem(successHandler, exceptionHandler);
            _userService.GetUsersByGroup(userNames, callbackItem);
            return callbackItem;
        }

        public App42CallbackItemBase GetMyScoreAndRanking(GlobalCommon.LeaderboardType leaderboardType, Action<com.shephertz.app42.paas.sdk.csharp.game.Game> successHandler, Action<Exception> exceptionHandler)
        {
            if (!UserAuthenticated)
            {
                return null;
            }
            var callbackItem = CreateCallbackItem(successHandler, exceptionHandler);
            var now = DateTime.UtcNow;
            // _userName, set in Initialize, identifies the player whose rank is requested.
            _scoreBoardService.GetUserRanking(App42Common.GetGameName(leaderboardType, now.Year, now.Month, now.Day), _userName, callbackItem);
            return callbackItem;
        }

        private void OnUserAuthenticationSuccess(com.shephertz.app42.paas.sdk.csharp.user.User user)
        {
            _user = user;
            // Opens the gate for the three query methods.
            UserAuthenticated = true;
        }

        private void OnException(Exception ex)
        {
            if (IsDebug)
            {
            }
        }

        #endregion

        #region Push notification

        public void RegisterForPushNotification()
        {
            // Only an iPhone build runs this; on other platforms the call does nothing, which also
            // keeps the __Internal imports from being reached.
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                // The listener name is handed over first, so it is in place before registration
                // begins.
                setListenerGameObject(gameObject.name);
                registerForRemoteNotifications();
            }
        }

        [DllImport("__Internal")]
        public static extern void registerForRemoteNotifications();

        private void onDidRegisterForRemoteNotificationsWithDeviceToken(string deviceToken)
        {
            // Null or empty tokens are ignored and nothing is sent.
            if (!string.IsNullOrEmpty(deviceToken))
            {
                RegisterDeviceTokenToApp42PushNotificationService(deviceToken);
            }
        }

        [DllImport("__Internal")]
        public static extern void setListenerGameObject(string listenerName);

        private void onDidFailToRegisterForRemoteNotificcallBackationsWithError(string error)
        {
        }

        private void onPushNotificationsReceived(string pushMessageString)
        {
            Console.WriteLine("onPushNotificationsReceived....Called");
        }

        private readonly App42PushResponse _callBack = new App42PushResponse();

        /// <summary>
        /// Store the device push token in our own server, so the server could know the token when it need to send push to this specific device
        /// </summary>
        /// <param name="devToken"></param>
        private void RegisterDeviceTokenToApp42PushNotificationService(string devToken)
        {
            // Reads the user id from ClientUserDataManager, so user data must be loaded by the
            // time a token arrives.
            var request = new HttpMessages.StoreDevicePushNotificationTokenMessage(
                new HttpMessages.StoreDevicePushNotificationTokenMessage.RequestData
                {
                    UserId = ClientUserDataManager.Instance.UserData.UserId,
                    DeviceToken = devToken,
                    Platform = Application.platform
                });
            HttpMessageManager.SendHttpMessage(request);
        }

        private void SendPushToUser(string userName, string message)
        {
            // Builds its own ServiceAPI on each call instead of reusing the one from Initialize,
            // so it does not depend on Initialize having run; results go to the shared _callBack.
            var serviceAPI = new com.shephertz.app42.paas.sdk.csharp.ServiceAPI("YOUR_APP42_API_KEY", "YOUR_APP42_SECRET_KEY");
            var pushNotificationService = serviceAPI.BuildPushNotificationService();
            pushNotificationService.SendPushMessageToUser(userName, message, _callBack);
        }

        private void onDidRegisterUserNotificationSettings(string setting)
        {
        }
        #endregion
    }

    internal class App42PushManager : MonoBehaviour
    {
        #region Fields
        private const string APIKey = "YOUR_APP42_API_KEY";

        private const string SecretKey = "YOUR_APP42_SECRET_KEY";
        #endregion
    }

    internal class App42PushResponse : com.shephertz.app42.paas.sdk.csharp.App42CallBack
    {
        public void OnSuccess(object response)
        {
            if (response is com.shephertz.app42.paas.sdk.csharp.pushNotification.PushNotification)
            {
                var notification = (com.shephertz.app42.paas.sdk.csharp.pushNotification.PushNotification) response;
            }
        }

        public void OnException(Exception e)
        {
        }
    }
}
