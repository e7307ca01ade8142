// Plug-in stand-in (replaces the OneSignal push SDK): init records the handlers, but there is no push service here, so no device id or push token ever arrives, the device stays unsubscribed and no notification is ever received or opened.
public class OneSignal
{
	public enum LOG_LEVEL
	{
		NONE,
		FATAL,
		ERROR,
		WARN,
		INFO,
		DEBUG,
		VERBOSE
	}

	public enum OSInFocusDisplayOption
	{
		None,
		InAppAlert,
		Notification
	}

	public delegate void NotificationReceived(OSNotification notification);
	public delegate void NotificationOpened(OSNotificationOpenedResult result);
	public delegate void PermissionObservable(OSPermissionStateChanges stateChanges);
	public delegate void SubscriptionObservable(OSSubscriptionStateChanges stateChanges);

	/// <summary>
	/// Raised when the push permission changes; nothing here changes it.
	/// </summary>
	public static event PermissionObservable permissionObserver;

	/// <summary>
	/// Raised when the push subscription changes; without a push service it never does.
	/// </summary>
	public static event SubscriptionObservable subscriptionObserver;

	public static OSInFocusDisplayOption inFocusDisplayType = OSInFocusDisplayOption.InAppAlert;

	private static LOG_LEVEL _logLevel = LOG_LEVEL.INFO;
	private static UnityBuilder _builder;

	public static void SetLogLevel(LOG_LEVEL logLevel, LOG_LEVEL visualLevel)
	{
		_logLevel = logLevel;
	}

	public static UnityBuilder StartInit(string appID, string googleProjectNumber = null)
	{
		_builder = new UnityBuilder(appID);
		return _builder;
	}

	/// <summary>
	/// The device's push state now: the app was initialised, but with no push service the device
	/// has no OneSignal user id or push token and so is not subscribed.
	/// </summary>
	public static OSPermissionSubscriptionState GetPermissionSubscriptionState()
	{
		bool initialised = _builder != null && _builder.Ended;
		return new OSPermissionSubscriptionState
		{
			permissionStatus = new OSPermissionState { hasPrompted = initialised },
			subscriptionStatus = new OSSubscriptionState { userSubscriptionSetting = initialised, userId = null, pushToken = null }
		};
	}

	public class UnityBuilder
	{
		private readonly string _appID;
		private NotificationReceived _notificationReceived;
		private NotificationOpened _notificationOpened;

		internal bool Ended;

		internal UnityBuilder(string appID)
		{
			_appID = appID;
		}

		public UnityBuilder HandleNotificationReceived(NotificationReceived inNotificationReceivedDelegate)
		{
			_notificationReceived = inNotificationReceivedDelegate;
			return this;
		}

		public UnityBuilder HandleNotificationOpened(NotificationOpened inNotificationOpenedDelegate)
		{
			_notificationOpened = inNotificationOpenedDelegate;
			return this;
		}

		public void EndInit()
		{
			Ended = true;
			if (_logLevel >= LOG_LEVEL.INFO)
			{
				UnityEngine.Debug.Log("OneSignal: initialised app " + _appID + "; no push service is available, so no notifications will arrive.");
			}
		}
	}
}

public class OSPermissionState
{
	public bool hasPrompted;
}

public class OSSubscriptionState
{
	public bool userSubscriptionSetting;
	public string userId;
	public string pushToken;

	/// <summary>
	/// Subscribed only with a user id and a push token, and the user's setting on.
	/// </summary>
	public bool subscribed
	{
		get { return userSubscriptionSetting && !string.IsNullOrEmpty(userId) && !string.IsNullOrEmpty(pushToken); }
	}
}

public class OSPermissionSubscriptionState
{
	public OSPermissionState permissionStatus;
	public OSSubscriptionState subscriptionStatus;
}

public class OSPermissionStateChanges
{
}

public class OSSubscriptionStateChanges
{
}

public class OSNotificationPayload
{
	public string body;
}

public class OSNotification
{
	public enum DisplayType
	{
		Notification,
		InAppAlert,
		None
	}

	public DisplayType displayType;
	public OSNotificationPayload payload;
}

public class OSNotificationAction
{
	public string actionID;
}

public class OSNotificationOpenedResult
{
	public OSNotificationAction action;
	public OSNotification notification;
}
