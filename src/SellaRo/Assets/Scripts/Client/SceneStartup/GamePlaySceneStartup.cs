/*
 * Startup for the gameplay scene: on Start it fades out all music over one second and fades in the
 * gameplay track, while the pending action it returns runs a startup step that does nothing.
 */
using System.Collections;
using Assets.Scripts.Client.Audio;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.SceneStartup
{
	public class GamePlaySceneStartup : SceneStartup
	{
		public GamePlaySceneStartup()
		{
		}

		private IEnumerator DoStartup()
		{
			yield break;
		}
		private void Start()
		{
			Debug.LogWarning(string.Empty);

			MusicTrackPlayer.Instance.FadeoutAll(1);
			MusicTrackPlayer.Instance.FadeinMusic(MusicTrackPlayer.MusicGroup.GamePlay, "Army of Death", 1);
		}

		public override PendingAction DoThings()
		{
			return PendingAction.CreateNew("Do start up", DoStartup);
		}
	}
}
