using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Scripts.Client.Common;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Scripts.Client.UI.BasicControls
{
	/// <summary>
	/// The screens shown one over another, the last pushed on top. The stack itself lives across
	/// scenes; a screen belongs to the scene that was active when it was pushed, so a scene change
	/// takes it away, and the stack forgets screens that are gone.
	/// </summary>
	public class ScreenStack : MonoBehaviour
	{
		/// <summary>
		/// The overlay put under a screen pushed over others, from the Resources folder.
		/// </summary>
		private const string BlackOverlayPath = "BlackOverlay/Screen";

		/// <summary>
		/// A screen at depth n of the stack draws in the sorting layer "Screen" + n.
		/// </summary>
		private const string SortingLayerPrefix = "Screen";

		public static ScreenStack Instance { get; private set; }

		/// <summary>
		/// The camera the screens' canvases draw with; the main camera when none is set.
		/// </summary>
		public Camera MainCamera;

		private readonly List<ScreenLogic> _screens = new List<ScreenLogic>();

		void Awake()
		{
			if (Instance != null && Instance != this)
			{
				// A scene loaded again brings its own stack: the running one stays, and takes this
				// one's camera when its own has gone with an earlier scene.
				if (Instance.MainCamera == null)
				{
					Instance.MainCamera = MainCamera;
				}
				Destroy(gameObject);
				return;
			}

			Instance = this;
			DontDestroyOnLoad(gameObject);
		}

		void OnDestroy()
		{
			if (Instance == this)
			{
				Instance = null;
			}
		}

		/// <summary>
		/// Puts a copy of the screen's prefab (in its [ScreenLogic.AssetBundle] bundle, else in
		/// Resources; path by default "&lt;type name&gt;/Screen") on top and ends when it has faded in.
		/// init runs before its Start. Over other screens it gets a black overlay (touching it closes
		/// the screen if closeWhenOverlayTouched), unless keepPreviousScreens is false: a whole screen
		/// that covers them without one, and they stay on the stack under it (after an ad's rewards
		/// the main screen is still there); keepPreviousUnityScenes false unloads the scenes other
		/// than the active one.
		/// </summary>
		public IEnumerator PushScreenNew<T>(string path = null, Action<T> init = null,
			ScreenFade.FadeinTypes fadeinType = ScreenFade.FadeinTypes.Scale, bool keepPreviousScreens = true,
			bool closeWhenOverlayTouched = false, bool keepPreviousUnityScenes = true) where T : ScreenLogic
		{
			if (string.IsNullOrEmpty(path))
			{
				path = typeof(T).Name + "/Screen";
			}

			string assetBundleName = AssetBundleOf(typeof(T));
			T prefab = ResourceManager.LoadAsset<T>(assetBundleName, path);
			if (prefab == null)
			{
				Debug.LogError(string.Format("Screen {0} not found in {1}.", path, assetBundleName));
				yield break;
			}

			RemoveGoneScreens();
			List<ScreenLogic> previousScreens = new List<ScreenLogic>(_screens);

			T screenLogic = Instantiate(prefab);
			Screen screen = screenLogic.GetComponent<Screen>();
			EnsureCanvas(screen.gameObject);

			bool fadedIn = false;
			screen.FadeinType = fadeinType;
			// Start passes this to the fade-in action, so it is set before Start.
			screen.OnAfterFadein = action => fadedIn = true;

			screen.BlackOverlay = keepPreviousScreens && previousScreens.Count > 0
				? CreateBlackOverlay(screenLogic, closeWhenOverlayTouched)
				: null;
			_screens.Add(screenLogic);
			SetSortingLayer(screenLogic, screen, SortingLayerPrefix + (_screens.Count - 1));

			if (init != null)
			{
				init(screenLogic);
			}

			if (!keepPreviousUnityScenes)
			{
				UnloadOtherScenes();
			}

			while (!fadedIn && screenLogic != null)
			{
				yield return null;
			}
		}

		/// <summary>
		/// Takes the screen off the stack and fades it out; it is destroyed when the fade ends. A
		/// screen no longer on the stack is left alone.
		/// </summary>
		public Coroutine RemoveScreen(ScreenLogic screenLogic, ScreenFade.FadeoutTypes fadeoutType = ScreenFade.FadeoutTypes.Scale)
		{
			if (screenLogic == null || !_screens.Remove(screenLogic))
			{
				return null;
			}

			return screenLogic.GetComponent<Screen>().Fadeout(fadeoutType);
		}

		/// <summary>
		/// The topmost screen of the type on the stack, or null.
		/// </summary>
		public T GetScreen<T>() where T : ScreenLogic
		{
			RemoveGoneScreens();
			for (int i = _screens.Count - 1; i >= 0; i--)
			{
				T screenLogic = _screens[i] as T;
				if (screenLogic != null)
				{
					return screenLogic;
				}
			}

			return null;
		}

		/// <summary>
		/// A message with one button, closeText, over the current screens. onClose runs once the
		/// popup has closed, onAfterFadein once it is shown; init sets it up before its Start.
		/// </summary>
		public Coroutine PopupNoCloseButton(string contents, string closeText, Action onClose = null,
			Action<Popup> init = null, Action onAfterFadein = null)
		{
			return StartCoroutine(PushScreenNew<Popup>(null, popup =>
			{
				SetupPopup(popup, contents, closeText, onClose, onAfterFadein);
				if (init != null)
				{
					init(popup);
				}
			}, ScreenFade.FadeinTypes.ClassicPopup));
		}

		/// <summary>
		/// A message with two buttons: closeText ends in onClose, extraButtonText in
		/// onExtraButtonClicked.
		/// </summary>
		public Coroutine PopupExtraButton(string contents, string closeText, string extraButtonText,
			Action onClose = null, Action onExtraButtonClicked = null, Action<Popup> init = null)
		{
			return StartCoroutine(PushScreenNew<PopupOneExtraButton>(null, popup =>
			{
				SetupPopup(popup, contents, closeText, onClose, null);
				popup.ExtraButtonText = extraButtonText;
				if (onExtraButtonClicked != null)
				{
					popup.ExtraButtonClicked += onExtraButtonClicked;
				}
				if (init != null)
				{
					init(popup);
				}
			}, ScreenFade.FadeinTypes.ClassicPopup));
		}

		private static void SetupPopup(Popup popup, string contents, string closeText, Action onClose, Action onAfterFadein)
		{
			popup.Contents = contents;
			popup.CloseText = closeText;
			if (onClose != null)
			{
				popup.Close += onClose;
			}
			if (onAfterFadein != null)
			{
				popup.AfterFadein += onAfterFadein;
			}
		}

		private static string AssetBundleOf(Type screenType)
		{
			var attribute = (ScreenLogic.AssetBundleAttribute) Attribute.GetCustomAttribute(screenType, typeof(ScreenLogic.AssetBundleAttribute));
			return attribute != null ? attribute.Name : ResourceManager.ResourcesFolderName;
		}

		private Camera ScreenCamera
		{
			get { return MainCamera != null ? MainCamera : Camera.main; }
		}

		private void RemoveGoneScreens()
		{
			_screens.RemoveAll(s => s == null);
		}

		private BlackOverlay CreateBlackOverlay(ScreenLogic screenLogic, bool closeWhenTouched)
		{
			BlackOverlay prefab = ResourceManager.LoadAsset<BlackOverlay>(ResourceManager.ResourcesFolderName, BlackOverlayPath);
			if (prefab == null)
			{
				Debug.LogError("Black overlay " + BlackOverlayPath + " not found in the Resources folder.");
				return null;
			}

			BlackOverlay overlay = Instantiate(prefab);
			EnsureCanvas(overlay.gameObject);
			if (closeWhenTouched)
			{
				overlay.Touched = () => RemoveScreen(screenLogic);
			}
			return overlay;
		}

		/// <summary>
		/// The screen and its overlay draw in the layer with the stack's camera; the overlay just
		/// below the screen's lowest canvas.
		/// </summary>
		private void SetSortingLayer(ScreenLogic screenLogic, Screen screen, string sortingLayerName)
		{
			screenLogic.SetSortingLayerName(sortingLayerName, ScreenCamera);

			if (screen.BlackOverlay != null)
			{
				Canvas overlayCanvas = screen.BlackOverlay.GetComponent<Canvas>();
				overlayCanvas.worldCamera = ScreenCamera;
				overlayCanvas.sortingLayerName = sortingLayerName;
				overlayCanvas.sortingOrder = screen.GetComponentsInChildren<Canvas>().Min(c => c.sortingOrder) - 1;
			}
		}

		/// <summary>
		/// A screen draws through the canvas on its root, which the sorting above and
		/// Screen.SortingLayerName read; a prefab without one gets it here.
		/// </summary>
		private static void EnsureCanvas(GameObject screenObject)
		{
			if (screenObject.GetComponent<Canvas>() == null)
			{
				screenObject.AddComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;
			}
		}

		private static void UnloadOtherScenes()
		{
			Scene activeScene = SceneManager.GetActiveScene();
			for (int i = SceneManager.sceneCount - 1; i >= 0; i--)
			{
				Scene scene = SceneManager.GetSceneAt(i);
				if (scene != activeScene)
				{
					SceneManager.UnloadSceneAsync(scene);
				}
			}
		}
	}
}
