// Analytics stand-in (replaces Unity Analytics, UnityEngine.Analytics): events are kept in a list in memory.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult
	{
		Ok,
		NotInitialized,
		AnalyticsDisabled,
		TooManyItems,
		SizeLimitReached,
		TooManyRequests,
		InvalidData,
		UnsupportedPlatform
	}

	public static class Analytics
	{
		public class Event
		{
			public string Name;
			public Dictionary<string, object> Data;
		}

		public static readonly List<Event> Events = new List<Event>();

		/// <summary>
		/// Any named event returns Ok, while Unity can also report item, size and request limits.
		/// </summary>
		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			if (string.IsNullOrEmpty(customEventName))
			{
				return AnalyticsResult.InvalidData;
			}
			Events.Add(new Event
			{
				Name = customEventName,
				Data = eventData == null ? new Dictionary<string, object>() : new Dictionary<string, object>(eventData)
			});
			return AnalyticsResult.Ok;
		}
	}
}
