// Player host: what each scene of the build holds, as the scene files would give it.
using System;
using System.Linq;
using Assets.Scripts.Client.Audio;
using Assets.Scripts.Client.Common.User;
using Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.Audio;
using SellaRo.Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Client.Common.App42Cloud;
using SellaRo.Assets.Scripts.Client.Common.Helpers;
using SellaRo.Assets.Scripts.Client.Common.User;
using SellaRo.Assets.Scripts.Client.FacebookUtils;
using SellaRo.Assets.Scripts.Client.SceneStartup;
using SellaRo.Assets.Scripts.Client.UI;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using SellaRo.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.PlayerStats;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	public static class Scenes
	{
		public const string TitleScene = "TitleScene";
		public const string LoadingScene = "LoadingScene";
		public const string GamePlayScene = "GamePlay";

		/// <summary>
		/// Registers the scenes of the build, in build order.
		/// </summary>
		public static void Register()
		{
			PlayerHost.RegisterScene(TitleScene, BuildTitleScene);
			PlayerHost.RegisterScene(LoadingScene, BuildLoadingScene);
			PlayerHost.RegisterScene(GamePlayScene, BuildGamePlayScene);
		}

		/// <summary>
		/// The camera and one root object per manager; the managers keep themselves across scene
		/// loads, so a later load of the scene leaves the first ones in place.
		/// </summary>
		static void BuildTitleScene()
		{
			GameObject cameraObject = new GameObject("Main Camera");
			cameraObject.tag = "MainCamera";
			Camera camera = cameraObject.AddComponent<Camera>();

			new GameObject("TitleSceneStartup").AddComponent<TitleSceneStartup>();

			ScreenStack screenStack = new GameObject("ScreenStack").AddComponent<ScreenStack>();
			screenStack.MainCamera = camera;

			new GameObject("InGameDebugManager").AddComponent<InGameDebugManager>();
			new GameObject("SFXPlayer").AddComponent<SFXPlayer>();
			new GameObject("MusicTrackPlayer").AddComponent<MusicTrackPlayer>();
			new GameObject("ClientUserDataManager").AddComponent<ClientUserDataManager>();
			new GameObject("App42ClientManager").AddComponent<App42ClientManager>();
			BuildDialogueManager();
			new GameObject("TutorialManager").AddComponent<TutorialManager>();
			new GameObject("UserStaminaManager").AddComponent<UserStaminaManager>();
			// The frame-rate display it switches sits on the same object, off until the debug panel turns it on.
			GameObject playerStats = new GameObject("PlayerStatsManager");
			playerStats.AddComponent<FpsDisplay>().enabled = false;
			playerStats.AddComponent<PlayerStatsManager>();
			new GameObject("UserFreeGiftManager").AddComponent<UserFreeGiftManager>();
			new GameObject("UserDailyCampaignManager").AddComponent<UserDailyCampaignManager>();
			// The Android player's Facebook manager (MyFacebookManager.Instance) and the push notifications.
			new GameObject("FacebookManager").AddComponent<MyFacebookManagerAndroid>();
			new GameObject("PushNotificationManager").AddComponent<PushNotificationManager>();
			BuildSideBars();
		}

		/// <summary>
		/// The dialogue panel: a portrait, the speaker's name, the text and a touch area over it all.
		/// </summary>
		static void BuildDialogueManager()
		{
			GameObject root = new GameObject("DialogueManager", typeof(RectTransform), typeof(Canvas));
			root.AddComponent<VIDE_Assign>();
			// Plays its "Fadein" and "Fadeout" triggers as a dialogue starts and ends.
			root.AddComponent<Animator>();
			DialogueManager manager = root.AddComponent<DialogueManager>();
			manager.Portrait = Child(root, "Portrait").AddComponent<Image>();
			manager.HeroNameText = Child(root, "HeroName").AddComponent<TMP_Text>();
			manager.Contents = Child(root, "Contents").AddComponent<TMP_Text>();
			manager.TouchArea = Child(root, "TouchArea").AddComponent<Button>();
		}

		/// <summary>
		/// The two bars that fill the sides of a screen wider than the game's.
		/// </summary>
		static void BuildSideBars()
		{
			GameObject root = new GameObject("SideBars", typeof(RectTransform), typeof(Canvas));
			Child(root, "LeftBar").AddComponent<Image>();
			Child(root, "RightBar").AddComponent<Image>();
			// The class is internal to the game's assembly, as in the scene file it is named by type.
			root.AddComponent(typeof(TitleSceneStartup).Assembly.GetType("SellaRo.Assets.Scripts.Client.UI.SideBars", true));
		}

		/// <summary>
		/// The screen shown between scenes: a turning circle and a tip.
		/// </summary>
		static void BuildLoadingScene()
		{
			GameObject root = new GameObject("LoadingScreenParent", typeof(RectTransform), typeof(Canvas));
			LoadingScene loadingScene = root.AddComponent<LoadingScene>();
			loadingScene.InnerCircleRotatingSpeed = 1f;
			loadingScene.OuterCircleRotatingSpeed = 0.5f;
			loadingScene.RotatingCircle = Child(root, "RotatingCircle").AddComponent<Image>();
			LoadingScreen loadingScreen = root.AddComponent<LoadingScreen>();
			loadingScreen.TipsTextBox = Child(root, "Tips").AddComponent<TMP_Text>();
		}

		/// <summary>
		/// The campaign fight's scene, loaded out of its bundle Levels/GamePlay: a camera looking down on
		/// the gem board (which lies in the x/z plane), the UI camera, the environment, the startup, and
		/// the bundle's GamePlay prefab with the battle's context and the gem board.
		/// </summary>
		static void BuildGamePlayScene()
		{
			GameObject gamePlayCamera = new GameObject("GamePlayCamera");
			gamePlayCamera.tag = "GamePlayCamera";
			Camera camera = gamePlayCamera.AddComponent<Camera>();
			camera.orthographic = true;
			camera.orthographicSize = 10f;
			gamePlayCamera.transform.position = new Vector3(0, 20, 0);
			gamePlayCamera.transform.rotation = Quaternion.Euler(90, 0, 0);

			GameObject uiCamera = new GameObject("UICamera");
			uiCamera.tag = "UICamera";
			uiCamera.AddComponent<Camera>();

			new GameObject("Environment");
			new GameObject("GamePlaySceneStartup").AddComponent<GamePlaySceneStartup>();

			AssetBundle level = AssetBundle.GetAllLoadedAssetBundles().First(b => b.name == "levels/gameplay");
			UnityEngine.Object.Instantiate(level.LoadAsset<GameObject>("GamePlay")).name = "GamePlay";
		}

		static GameObject Child(GameObject parent, string name)
		{
			GameObject child = new GameObject(name, typeof(RectTransform));
			child.transform.SetParent(parent.transform, false);
			return child;
		}
	}
}
