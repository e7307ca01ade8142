// Ads stand-in (replaces Unity Ads, UnityEngine.Advertisements): no ad is ready unless a test sets Advertisement.TestAdsReady.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult
	{
		Failed,
		Skipped,
		Finished
	}

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
		public string gamerSid { get; set; }
	}

	public static class Advertisement
	{
		// Test hooks, cleared by PlayerHost.Reset: whether ads are ready, and what a shown ad reports.
		public static bool TestAdsReady;
		public static ShowResult TestShowResult = ShowResult.Finished;

		public static bool IsReady(string placementId)
		{
			return TestAdsReady;
		}

		public static void Show(string placementId, ShowOptions showOptions)
		{
			ShowResult result = IsReady(placementId) ? TestShowResult : ShowResult.Failed;
			if (result == ShowResult.Failed)
			{
				Debug.LogWarning("Advertisement: placement '" + placementId + "' is not ready");
			}
			if (showOptions != null && showOptions.resultCallback != null)
			{
				showOptions.resultCallback(result);
			}
		}
	}
}
