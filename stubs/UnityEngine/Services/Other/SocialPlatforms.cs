// Social stand-in (replaces UnityEngine.Social and UnityEngine.SocialPlatforms): with no platform service, sign-in fails and lists are empty.
using System;

namespace UnityEngine.SocialPlatforms
{
	public enum UserState
	{
		Online,
		OnlineAndAway,
		OnlineAndBusy,
		Offline,
		Playing
	}

	public interface IUserProfile
	{
		string userName { get; }
		string id { get; }
		UserState state { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		void Authenticate(Action<bool> callback);
	}

	public interface IAchievement
	{
	}

	public interface IScore
	{
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
	}

	// The default platform: no service to sign in to.
	public class Local : ISocialPlatform
	{
		private readonly LocalUser m_LocalUser = new LocalUser();

		public ILocalUser localUser { get { return m_LocalUser; } }

		private class LocalUser : ILocalUser
		{
			public string userName { get { return string.Empty; } }
			public string id { get { return string.Empty; } }
			public UserState state { get { return UserState.Offline; } }

			/// <summary>
			/// Always reports false, while Unity's Local platform signs in a made-up local user and
			/// reports true.
			/// </summary>
			public void Authenticate(Action<bool> callback)
			{
				if (callback != null)
				{
					callback(false);
				}
			}
		}
	}
}

namespace UnityEngine
{
	using UnityEngine.SocialPlatforms;

	public static class Social
	{
		private static ISocialPlatform s_Active;

		public static ISocialPlatform Active
		{
			get
			{
				if (s_Active == null)
				{
					s_Active = new Local();
				}
				return s_Active;
			}
			set { s_Active = value; }
		}
	}
}
