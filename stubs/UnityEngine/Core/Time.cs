// Engine stand-in (replaces UnityEngine.Time): simulated time; each frame advances it by a fixed step times timeScale.
namespace UnityEngine
{
	public static class Time
	{
		internal static double s_Time;
		static float s_DeltaTime = 1f / 30f;
		static float s_TimeScale = 1f;
		static int s_FrameCount;

		internal static void Reset()
		{
			s_Time = 0;
			s_TimeScale = 1f;
			s_FrameCount = 0;
			s_DeltaTime = PlayerHost.FrameStep;
		}

		internal static void Advance()
		{
			s_FrameCount++;
			s_DeltaTime = PlayerHost.FrameStep * s_TimeScale;
			s_Time += s_DeltaTime;
		}

		public static float time { get { return (float)s_Time; } }

		public static float deltaTime { get { return s_DeltaTime; } }

		public static float timeScale { get { return s_TimeScale; } set { s_TimeScale = value < 0f ? 0f : value; } }

		public static int frameCount { get { return s_FrameCount; } }

		/// <summary>
		/// This is read-only here and always equals the frame step, while Unity lets scripts set
		/// fixedDeltaTime.
		/// </summary>
		public static float fixedDeltaTime { get { return PlayerHost.FrameStep; } }
	}
}
