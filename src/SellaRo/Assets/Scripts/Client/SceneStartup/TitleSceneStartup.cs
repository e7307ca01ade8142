/*
 * Startup for the title scene. On its first run in the process it initializes the client version,
 * pushes the startup screen and destroys its own object. On later loads it either pushes the
 * startup screen in relogin mode, or cleans up resources, pushes the main screen and switches to
 * menu music. After any of these paths it sets IsDone. Awake also makes sure a language manager
 * exists and survives scene loads.
 */
using System.Collections;
using Assets.Scripts.Client.Audio;
using SellaRo.Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using Scripts.Client.Common;
using Scripts.Client.UI.BasicControls;
using SmartLocalization;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.SceneStartup
{
	public class TitleSceneStartup : SceneStartup
	{
		public static bool Relogin = false;

		/// <summary>
		/// Static, so after the first run it stays false for every later title scene load in the
		/// same run.
		/// </summary>
		private static bool _firstTime = true;

		public TitleSceneStartup()
		{
		}

		private new void Awake()
		{
			// The engine calls only this most derived Awake, so it runs the base one that sets Instance.
			base.Awake();
			if (!LanguageManager.HasInstance)
			{
				LanguageManager lm = LanguageManager.Instance;
				LanguageManager.SetDontDestroyOnLoad();
			}

		}

		private IEnumerator Start()
		{
			if (_firstTime)
			{
				ClientVersion.Initialize();
				yield return StartCoroutine(
					ScreenStack.Instance.PushScreenNew<StartupScreen>("Screens/StartupScreen/Screen", null,
						ScreenFade.FadeinTypes.None, false, true, true));
				_firstTime = false;
				Destroy(gameObject);
			}
			else
			{
				if (Relogin)
				{
					yield return PendingAction.CreateNew("Relogin", DoRelogin).Coroutine;

					// Cleared so that the next title load takes the normal startup path.
					Relogin = false;
				}
				else
				{
					yield return PendingAction.CreateNew("Start up not first time", DoStartup).Coroutine;
				}
			}

			IsDone = true;
		}

		private IEnumerator DoStartup()
		{
			ResourceManager.CleanUp();
			yield return
				StartCoroutine(ScreenStack.Instance.PushScreenNew<MainScreen>("Screens/MainScreen/Screen", null,
					ScreenFade.FadeinTypes.None, false, false, false));

			MusicTrackPlayer.Instance.FadeoutAll(1);
			MusicTrackPlayer.Instance.FadeinMusic(MusicTrackPlayer.MusicGroup.Menu, "Dark Side", 1, true, null);
		}

		private IEnumerator DoRelogin()
		{
			ResourceManager.CleanUp();

			yield return
				StartCoroutine(
					ScreenStack.Instance.PushScreenNew<StartupScreen>("Screens/StartupScreen/Screen",
						delegate(StartupScreen screen)
						{
							// The callback receives the new screen and sets its NeedLoadAssets to
							// false and its Relogin to true.
							screen.NeedLoadAssets = false;
							screen.Relogin = true;
						}, ScreenFade.FadeinTypes.None, false, true, true));
		}

		public override PendingAction DoThings()
		{
			return PendingAction.CreateNew("Do start up", DoStartup);
		}
	}
}
