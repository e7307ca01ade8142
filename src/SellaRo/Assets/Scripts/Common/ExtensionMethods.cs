using System;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace SellaRo.Assets.Scripts.Common
{
	public static class ExtensionMethods
	{
		/// <summary>
		/// Destroys every child of the object, at the end of the frame as Destroy does.
		/// </summary>
		public static void DestroyAllChildren(this GameObject gameObject)
		{
			foreach (Transform child in gameObject.transform)
			{
				Object.Destroy(child.gameObject);
			}
		}

		/// <summary>
		/// Midnight at the start of the same day, of the same kind (UTC or local).
		/// </summary>
		public static DateTime StartOfDay(this DateTime dateTime)
		{
			return dateTime.Date;
		}

		/// <summary>
		/// The rect's pivot in viewport space: 0 to 1 from the bottom left to the top right of the
		/// camera's view. With no camera (an overlay canvas) the world position is taken as screen
		/// pixels.
		/// </summary>
		public static Vector3 ToViewPosition(this RectTransform rectTransform, Camera camera)
		{
			return WorldToViewport(rectTransform.position, camera);
		}

		/// <summary>
		/// True when the rect and the view do not overlap at all on screen; a rect touching the
		/// view's edge counts as inside.
		/// </summary>
		public static bool OutSideOfView(this RectTransform rectTransform, RectTransform view, Camera camera)
		{
			Vector2 min, max, viewMin, viewMax;
			GetViewportBounds(rectTransform, camera, out min, out max);
			GetViewportBounds(view, camera, out viewMin, out viewMax);
			return max.x < viewMin.x || min.x > viewMax.x || max.y < viewMin.y || min.y > viewMax.y;
		}

		/// <summary>
		/// The clip of that name in the animator's controller, or null when there is none.
		/// </summary>
		public static AnimationClip GetAnimationClipByName(this Animator animator, string clipName)
		{
			if (animator.runtimeAnimatorController == null)
			{
				return null;
			}
			return animator.runtimeAnimatorController.animationClips.FirstOrDefault(c => c.name == clipName);
		}

		/// <summary>
		/// The ranks a reward tier covers, e.g. "1st" or "4th - 10th".
		/// </summary>
		public static string ToString(this LeaderboardRewards.LeaderboardRewardTier rewardTier)
		{
			switch (rewardTier)
			{
				case LeaderboardRewards.LeaderboardRewardTier.Rank1:
					return "1st";
				case LeaderboardRewards.LeaderboardRewardTier.Rank2:
					return "2nd";
				case LeaderboardRewards.LeaderboardRewardTier.Rank3:
					return "3rd";
				case LeaderboardRewards.LeaderboardRewardTier.Rank4To10:
					return "4th - 10th";
				case LeaderboardRewards.LeaderboardRewardTier.Rank11To20:
					return "11th - 20th";
				case LeaderboardRewards.LeaderboardRewardTier.Rank21To50:
					return "21st - 50th";
				default:
					throw new ArgumentOutOfRangeException("rewardTier");
			}
		}

		private static Vector3 WorldToViewport(Vector3 worldPosition, Camera camera)
		{
			if (camera != null)
			{
				return camera.WorldToViewportPoint(worldPosition);
			}
			float width = Screen.width > 0 ? Screen.width : 1;
			float height = Screen.height > 0 ? Screen.height : 1;
			return new Vector3(worldPosition.x / width, worldPosition.y / height, 0f);
		}

		private static void GetViewportBounds(RectTransform rectTransform, Camera camera, out Vector2 min, out Vector2 max)
		{
			var corners = new Vector3[4];
			rectTransform.GetWorldCorners(corners);
			min = new Vector2(float.MaxValue, float.MaxValue);
			max = new Vector2(float.MinValue, float.MinValue);
			foreach (var corner in corners)
			{
				Vector3 point = WorldToViewport(corner, camera);
				min = new Vector2(Mathf.Min(min.x, point.x), Mathf.Min(min.y, point.y));
				max = new Vector2(Mathf.Max(max.x, point.x), Mathf.Max(max.y, point.y));
			}
		}
	}
}
