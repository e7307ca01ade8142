// Plug-in stand-in (replaces the Facebook SDK for Unity): Init completes, but there is no Facebook app here, so sign-in answers with an error and every call that needs a signed-in user fails through its callback.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod
	{
		GET,
		POST,
		DELETE
	}

	public static class FB
	{
		private static bool _isInitialized;

		public static bool IsInitialized
		{
			get { return _isInitialized; }
		}

		/// <summary>
		/// Nobody is ever signed in: there is no access token.
		/// </summary>
		public static bool IsLoggedIn
		{
			get { return AccessToken.CurrentAccessToken != null; }
		}

		/// <summary>
		/// Here Init only sets the flag, at once, while the Facebook SDK initialises
		/// asynchronously.
		/// </summary>
		public static void Init()
		{
			_isInitialized = true;
		}

		/// <summary>
		/// In this stub, sign-in opens no dialog and always answers with an error result, unlike
		/// the Facebook SDK, which shows the login dialog.
		/// </summary>
		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			string asked = permissions == null ? "" : string.Join(", ", permissions);
			Answer(callback, new FacebookResult(
				_isInitialized
					? "Facebook sign-in is not available (asked for: " + asked + ")."
					: "FB.Init has not been called."));
		}

		public static void LogOut()
		{
			AccessToken.CurrentAccessToken = null;
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
		{
			Answer(callback, new FacebookResult(NotSignedIn(method + " " + query)));
		}

		public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
		{
			Answer(callback, new FacebookResult(NotSignedIn("share " + contentURL)));
		}

		public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
		{
			Answer(callback, new FacebookResult(NotSignedIn("app request \"" + message + "\"")));
		}

		private static string NotSignedIn(string what)
		{
			return "Facebook: " + what + " needs a signed-in user, and nobody is signed in.";
		}

		internal static void Answer<T>(FacebookDelegate<T> callback, T result) where T : IResult
		{
			if (callback != null)
			{
				callback(result);
			}
		}

		public static class Mobile
		{
			public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl = null, FacebookDelegate<IAppInviteResult> callback = null)
			{
				Answer(callback, new FacebookResult(NotSignedIn("app invite " + appLinkUrl)));
			}
		}
	}

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }

		public string TokenString { get; private set; }
		public string UserId { get; private set; }
	}
}
