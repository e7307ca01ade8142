// Ads stand-in (replaces Unity Ads, UnityEngine.Advertisements): an ad is ready, and a shown ad plays for AdSeconds (5) of game time, then reports Finished; a test's own call may make ads not ready (Show reports Failed at once) or a shown ad skipped or failed (TestAdsReady, TestShowResult).
using System;
using System.Collections;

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
		// Test hooks, put back by PlayerHost.Reset: whether ads are ready, and what a shown ad reports.
		public static bool TestAdsReady = true;
		public static ShowResult TestShowResult = ShowResult.Finished;

		// Game time a shown ad plays.
		const float AdSeconds = 5f;

		public static bool IsReady(string placementId)
		{
			return TestAdsReady;
		}

		// The ad plays on an object of its own over the scenes, which goes away when it reports.
		public static void Show(string placementId, ShowOptions showOptions)
		{
			if (!IsReady(placementId))
			{
				Debug.LogWarning("Advertisement: placement '" + placementId + "' is not ready");
				Report(showOptions, ShowResult.Failed);
				return;
			}
			GameObject ad = new GameObject("Advertisement " + placementId);
			Object.DontDestroyOnLoad(ad);
			ad.AddComponent<AdPlayer>().StartCoroutine(Play(ad, showOptions, TestShowResult));
		}

		static IEnumerator Play(GameObject ad, ShowOptions showOptions, ShowResult result)
		{
			yield return new WaitForSeconds(AdSeconds);
			Object.Destroy(ad);
			Report(showOptions, result);
		}

		static void Report(ShowOptions showOptions, ShowResult result)
		{
			if (showOptions != null && showOptions.resultCallback != null)
			{
				showOptions.resultCallback(result);
			}
		}

		sealed class AdPlayer : MonoBehaviour { }
	}
}
