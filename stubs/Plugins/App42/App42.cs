// Plug-in stand-in (replaces the App42 cloud SDK): the services are built, but the stand-in knows no App42 app, so every call fails through the callback's OnException with an App42Exception (not authorized).
using System;
using System.Collections.Generic;

namespace com.shephertz.app42.paas.sdk.csharp
{
	public interface App42CallBack
	{
		void OnSuccess(object response);
		void OnException(Exception ex);
	}

	public class App42Exception : Exception
	{
		private readonly int _appErrorCode;

		public App42Exception(string detailMessage, int appErrorCode)
			: base(detailMessage)
		{
			_appErrorCode = appErrorCode;
		}

		public int GetAppErrorCode()
		{
			return _appErrorCode;
		}
	}

	public static class App42Log
	{
		private static bool _debug;

		public static void SetDebug(bool debug)
		{
			_debug = debug;
		}

		internal static void Write(string message)
		{
			if (_debug)
			{
				UnityEngine.Debug.Log(message);
			}
		}
	}

	public class ServiceAPI
	{
		private readonly string _apiKey;
		private readonly string _secretKey;

		/// <summary>
		/// The secret key is stored but never used in this stub, while the App42 SDK signs each
		/// request with it.
		/// </summary>
		public ServiceAPI(string apiKey, string secretKey)
		{
			_apiKey = apiKey;
			_secretKey = secretKey;
		}

		public user.UserService BuildUserService()
		{
			return new user.UserService(_apiKey);
		}

		public game.ScoreBoardService BuildScoreBoardService()
		{
			return new game.ScoreBoardService(_apiKey);
		}

		public pushNotification.PushNotificationService BuildPushNotificationService()
		{
			return new pushNotification.PushNotificationService(_apiKey);
		}
	}

	/// <summary>
	/// What every service shares: a call is answered at once with the App42 "not authorized"
	/// error (App42 code 1401).
	/// </summary>
	public abstract class App42Service
	{
		private const int UnauthorizedAppCode = 1401;

		private readonly string _apiKey;

		protected App42Service(string apiKey)
		{
			_apiKey = apiKey;
		}

		/// <summary>
		/// Every service call in this stub ends here and reports failure at once through
		/// OnException, and OnSuccess is never called; the App42 SDK sends the request to the App42
		/// server and answers with its result. With a null callback, nothing is reported.
		/// </summary>
		protected void Fail(App42CallBack callBack, string operation)
		{
			string message = "App42 " + GetType().Name + "." + operation + ": client is not authorized (no App42 app has the API key \"" + _apiKey + "\").";
			App42Log.Write(message);
			if (callBack != null)
			{
				callBack.OnException(new App42Exception(message, UnauthorizedAppCode));
			}
		}
	}
}

namespace com.shephertz.app42.paas.sdk.csharp.user
{
	public class User
	{
		public string userName;
		public Profile profile;

		public Profile GetProfile()
		{
			return profile;
		}

		public class Profile
		{
			public string firstName;
			public string mobile;

			public string GetFirstName()
			{
				return firstName;
			}

			public void SetFirstName(string value)
			{
				firstName = value;
			}

			public string GetMobile()
			{
				return mobile;
			}

			public void SetMobile(string value)
			{
				mobile = value;
			}
		}
	}

	public class UserService : App42Service
	{
		internal UserService(string apiKey) : base(apiKey)
		{
		}

		public void Authenticate(string userName, string password, App42CallBack callBack)
		{
			Fail(callBack, "Authenticate(" + userName + ")");
		}

		public void GetUsersByGroup(IList<string> users, App42CallBack callBack)
		{
			Fail(callBack, "GetUsersByGroup(" + (users == null ? 0 : users.Count) + " users)");
		}
	}
}

namespace com.shephertz.app42.paas.sdk.csharp.game
{
	public class Game
	{
		public IList<Score> scoreList = new List<Score>();

		public class Score
		{
			public string userName;
			public string rank;
			public double value;

			public string GetUserName()
			{
				return userName;
			}

			public double GetValue()
			{
				return value;
			}
		}
	}

	public class ScoreBoardService : App42Service
	{
		internal ScoreBoardService(string apiKey) : base(apiKey)
		{
		}

		public void GetTopNRankers(string gameName, int max, App42CallBack callBack)
		{
			Fail(callBack, "GetTopNRankers(" + gameName + ", " + max + ")");
		}

		public void GetUserRanking(string gameName, string userName, App42CallBack callBack)
		{
			Fail(callBack, "GetUserRanking(" + gameName + ", " + userName + ")");
		}
	}
}

namespace com.shephertz.app42.paas.sdk.csharp.pushNotification
{
	public class PushNotification
	{
	}

	public class PushNotificationService : App42Service
	{
		internal PushNotificationService(string apiKey) : base(apiKey)
		{
		}

		public void SendPushMessageToUser(string userName, string message, App42CallBack callBack)
		{
			Fail(callBack, "SendPushMessageToUser(" + userName + ")");
		}
	}
}
