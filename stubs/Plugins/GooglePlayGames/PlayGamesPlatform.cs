// Plug-in stand-in (replaces Google Play Games for Unity): Activate makes it Social.Active, but there is no Play Games service here, so sign-in always fails.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform
	{
		private static PlayGamesPlatform _instance;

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

		private class PlayGamesLocalUser : ILocalUser
		{
			private bool _authenticated;

			public string userName { get { return _authenticated ? "Player" : string.Empty; } }
			public string id { get { return string.Empty; } }
			public UserState state { get { return _authenticated ? UserState.Online : UserState.Offline; } }

			/// <summary>
			/// No Play Games service answers, so the sign-in fails.
			/// </summary>
			public void Authenticate(Action<bool> callback)
			{
				_authenticated = false;
				Debug.Log("PlayGamesPlatform: sign-in failed, no Google Play Games service is available.");
				if (callback != null)
				{
					callback(_authenticated);
				}
			}
		}
	}
}
