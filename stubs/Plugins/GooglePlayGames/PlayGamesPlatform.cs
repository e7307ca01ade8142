// Plug-in stand-in (replaces Google Play Games for Unity): Activate makes it Social.Active, but there is no Play Games service here, so sign-in fails unless a test has signed an account in (TestAccountId).
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform
	{
		private static PlayGamesPlatform _instance;

		/// <summary>
		/// Not part of the plug-in: the account id a test signs in with; while it is empty, every
		/// sign-in fails.
		/// </summary>
		public static string TestAccountId = string.Empty;

		private readonly PlayGamesLocalUser _localUser = new PlayGamesLocalUser();

		public static PlayGamesPlatform Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new PlayGamesPlatform();
				}
				return _instance;
			}
		}

		public static PlayGamesPlatform Activate()
		{
			Social.Active = Instance;
			return Instance;
		}

		public ILocalUser localUser
		{
			get { return _localUser; }
		}

		public bool IsAuthenticated()
		{
			return _localUser.Authenticated;
		}

		public void SignOut()
		{
			_localUser.Authenticated = false;
		}

		private class PlayGamesLocalUser : ILocalUser
		{
			internal bool Authenticated;
			private string _id = string.Empty;

			public string userName { get { return Authenticated ? "Player" : string.Empty; } }
			public string id { get { return Authenticated ? _id : string.Empty; } }
			public UserState state { get { return Authenticated ? UserState.Online : UserState.Offline; } }

			/// <summary>
			/// Signs in as the test's account; with none, no Play Games service answers and the
			/// sign-in fails.
			/// </summary>
			public void Authenticate(Action<bool> callback)
			{
				_id = TestAccountId;
				Authenticated = !string.IsNullOrEmpty(_id);
				if (!Authenticated)
				{
					Debug.Log("PlayGamesPlatform: sign-in failed, no Google Play Games service is available.");
				}
				if (callback != null)
				{
					callback(Authenticated);
				}
			}
		}
	}
}
