// Engine stand-in host API (not part of Unity): what the player and the tests use to register scenes, run frames, feed input and read the scene as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	// UI text components implement it so that DumpActiveScene shows the texts on screen.
	internal interface IHostText
	{
		string HostText { get; }
	}

	public static class PlayerHost
	{
		// Game time a frame advances (times Time.timeScale).
		public static float FrameStep = 1f / 30f;

		// How long (real milliseconds) a poll of an unfinished WWW may wait for the answer, so that
		// simulated frames don't outrun a real HTTP exchange.
		public static int HttpWaitMilliseconds = 50;

		// Whether Debug.Log* print to the console (Application.logMessageReceived is raised either way).
		public static bool LogToConsole = true;

		// Debug.isDebugBuild: false in a release build (the default), true in a development build.
		public static bool DebugBuild;

		// Application.persistentDataPath (PlayerPrefs.txt is kept there); setting it reloads PlayerPrefs.
		public static string PersistentDataPath { get { return Application.persistentDataPath; } set { Application.persistentDataPath = value; } }

		static string s_ResourcesRoot;
		static string s_BundlesRoot;

		// Folders read by Resources and AssetBundle; by default src/Resources and src/Bundles of the repository.
		public static string ResourcesRoot { get { return s_ResourcesRoot ?? (s_ResourcesRoot = Path.Combine(RepoSrc(), "Resources")); } set { s_ResourcesRoot = value; Assets.Clear(); } }

		public static string BundlesRoot { get { return s_BundlesRoot ?? (s_BundlesRoot = Path.Combine(RepoSrc(), "Bundles")); } set { s_BundlesRoot = value; Assets.Clear(); } }

		// Extension point: asset path ("Prefabs/X" for Resources, "<bundle>/<asset>" for bundles) -> a builder
		// of the prefab's objects (they are made as assets, not woken). A prefab missing here is a placeholder.
		public static readonly Dictionary<string, Func<GameObject>> PrefabBuilders = new Dictionary<string, Func<GameObject>>(StringComparer.OrdinalIgnoreCase);

		// Exceptions thrown by scripts called by the engine (also logged, as the engine does).
		public static IList<Exception> Exceptions { get { return Engine.Exceptions; } }

		public static readonly List<string> OpenedUrls = new List<string>();

		static string RepoSrc()
		{
			for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
			{
				if (File.Exists(Path.Combine(d.FullName, "src", "Assembly-CSharp.csproj"))) { return Path.Combine(d.FullName, "src"); }
			}
			return Path.Combine(AppContext.BaseDirectory, "src");
		}

		// Destroys everything, forgets scenes, prefab builders, loaded assets and time; PlayerPrefs reload from their
		// file; the billing test store and the ads are cleared; the build is a release build again.
		public static void Reset()
		{
			foreach (GameObject go in Engine.Objects.ToArray())
			{
				if (ReferenceEquals(go.m_Transform.m_Parent, null)) { Engine.DestroyNow(go); }
			}
			Engine.Clear();
			Coroutines.Clear();
			Invokes.Clear();
			SceneManagement.SceneManager.Clear();
			Time.Reset();
			Input.Reset();
			EventSystems.EventSystem.Reset();
			UI.InputFieldBase.s_Focused = null;
			Animator.ResetEvents();
			GUI.Reset();
			Assets.Clear();
			PrefabBuilders.Clear();
			PlayerPrefs.Reload();
			OpenedUrls.Clear();
			Purchasing.UnityPurchasing.TestStore = new Purchasing.TestStore();
			DebugBuild = false;
			Advertisements.Advertisement.TestAdsReady = true;
			Advertisements.Advertisement.TestShowResult = Advertisements.ShowResult.Finished;
		}

		public static void RegisterScene(string name, Action build)
		{
			SceneManagement.SceneManager.Registry.RemoveAll(r => r.Key == name);
			SceneManagement.SceneManager.Registry.Add(new KeyValuePair<string, Action>(name, build));
		}

		// One frame: pending scene loads, Start, FixedUpdate, Update, Invoke, coroutines, LateUpdate,
		// animation events, end-of-frame coroutines, then the destruction of what Destroy was given.
		public static void Step() { Engine.Step(); }

		public static void RunFrames(int n)
		{
			for (int i = 0; i < n; i++)
			{
				Step();
			}
		}

		// Runs frames until the condition holds (checked before each frame); false if maxFrames passed first.
		public static bool RunUntil(Func<bool> condition, int maxFrames)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (condition()) { return true; }
				Step();
			}
			return condition();
		}

		// The player quits: PlayerPrefs are written to their file, as Unity does.
		public static void Quit() { PlayerPrefs.Save(); }

		// The app goes to the background (true) or comes back (false).
		public static void Pause(bool paused)
		{
			Engine.Broadcast("OnApplicationPause", paused, true);
			Engine.Broadcast("OnApplicationFocus", !paused, true);
		}

		// ---- input ----

		public static void SetMousePosition(Vector3 position) { Input.s_MousePosition = position; }

		public static void PressMouse(int button) { Input.Press(Input.MouseKey(button)); }

		public static void ReleaseMouse(int button) { Input.Release(Input.MouseKey(button)); }

		public static void PressKey(KeyCode key) { Input.Press(key); }

		public static void ReleaseKey(KeyCode key) { Input.Release(key); }

		// The labels of the GUI buttons (GUI.Button, GUILayout.Button) that OnGUI drew in the last frame.
		public static IList<string> GuiButtonLabels { get { return GUI.s_Drawn.AsReadOnly(); } }

		// Presses the GUI button drawn in the last frame with this label: the next frame's OnGUI gets
		// true from it. False (and nothing pressed) when no such button was drawn.
		public static bool PressGuiButton(string label)
		{
			if (!GUI.s_Drawn.Contains(label)) { return false; }
			GUI.s_Pressed = label;
			return true;
		}

		// How many frames a drag takes from the finger's first move to its lift.
		public static int DragFrames = 6;

		// A finger down and up on the active object the path names (see FindObject), a frame apart, the
		// press, release and click going through the event system; then a frame. With no such object, the GUI button
		// drawn with that label is pressed, and a frame runs. False if there is neither, or if a touch can't reach the
		// object (see Touchable).
		public static bool Tap(string path)
		{
			GameObject target = FindObject(path);
			if (target == null)
			{
				if (!PressGuiButton(path)) { return false; }
				Step();
				return true;
			}
			if (!Touchable(target)) { return false; }
			Vector3 point = ScreenPoint(target);
			FingerDown(target, point);
			Step();
			FingerUp(target, point);
			Step();
			return true;
		}

		// A finger down on the first object's screen point (or at "X,Y" in pixels, with no object under it),
		// moved over DragFrames frames to the second, then lifted. False if either is not there or can't be touched.
		public static bool Drag(string from, string to)
		{
			GameObject fromObject, toObject;
			Vector3 start, end;
			if (!Aim(from, out fromObject, out start) || !Aim(to, out toObject, out end)) { return false; }
			FingerDown(fromObject, start);
			Step();
			for (int i = 1; i <= DragFrames; i++)
			{
				Vector3 point = Vector3.Lerp(start, end, (float)i / DragFrames);
				Input.s_MousePosition = point;
				EventSystems.EventSystem.Move(point);
				Step();
			}
			FingerUp(toObject, end);
			Step();
			return true;
		}

		// A key (a KeyCode name; Escape is the device's back button) down for a frame, then up for one.
		// Backspace deletes the last character of the input field a tap selected, as the device's keyboard does.
		public static bool Key(string name)
		{
			KeyCode key;
			if (!Enum.TryParse(name, true, out key) || !Enum.IsDefined(typeof(KeyCode), key) || char.IsDigit(name[0])) { return false; }
			PressKey(key);
			UI.InputFieldBase field = UI.InputFieldBase.s_Focused;
			if (key == KeyCode.Backspace && field != null && field.isActiveAndEnabled && field.text.Length > 0)
			{
				Edit(field, field.text.Substring(0, field.text.Length - 1));
			}
			Step();
			ReleaseKey(key);
			Step();
			return true;
		}

		// The device's keyboard types text into the input field a tap selected; false when none is active.
		public static bool Type(string text)
		{
			UI.InputFieldBase field = UI.InputFieldBase.s_Focused;
			if (field == null || !field.isActiveAndEnabled) { return false; }
			Edit(field, field.text + text);
			Step();
			return true;
		}

		// The keyboard's edit of the field's text; what its listeners throw is reported, as the engine does.
		static void Edit(UI.InputFieldBase field, string text)
		{
			try
			{
				field.text = text;
			}
			catch (Exception e)
			{
				Engine.ReportException(e, field);
			}
		}

		static void FingerDown(GameObject target, Vector3 point)
		{
			Input.s_MousePosition = point;
			Input.Press(Input.MouseKey(0));
			EventSystems.EventSystem.Press(target, point);
		}

		static void FingerUp(GameObject target, Vector3 point)
		{
			Input.s_MousePosition = point;
			Input.Release(Input.MouseKey(0));
			EventSystems.EventSystem.Release(target, point);
		}

		static bool Aim(string spec, out GameObject target, out Vector3 point)
		{
			string[] xy = spec.Split(',');
			float x, y;
			if (xy.Length == 2 && float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
				&& float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
			{
				target = null;
				point = new Vector3(x, y, 0f);
				return true;
			}
			target = FindObject(spec);
			point = target == null ? Vector3.zero : ScreenPoint(target);
			return target != null && Touchable(target);
		}

		// Whether a touch reaches the object: the event system skips what a CanvasGroup with blocksRaycasts or
		// interactable off covers.
		public static bool Touchable(GameObject go) { return EventSystems.EventSystem.Touchable(go); }

		// The active object a path names: names joined by '/', each a child of the one before, the first
		// anywhere in the scene dump's order; "NAME:N" takes the N-th (from 1) of the objects that fit so far.
		public static GameObject FindObject(string path)
		{
			List<GameObject> found = new List<GameObject>();
			string[] parts = path.Split('/');
			for (int i = 0; i < parts.Length; i++)
			{
				string name = parts[i];
				int n = 0;
				int colon = name.LastIndexOf(':');
				if (colon > 0 && int.TryParse(name.Substring(colon + 1), NumberStyles.Integer, CultureInfo.InvariantCulture, out n)) { name = name.Substring(0, colon); }
				List<GameObject> next = new List<GameObject>();
				IEnumerable<GameObject> candidates = i == 0 ? ActiveObjects() : ChildrenOf(found);
				foreach (GameObject go in candidates)
				{
					if (go.name == name) { next.Add(go); }
				}
				if (n > 0) { next = n <= next.Count ? new List<GameObject> { next[n - 1] } : new List<GameObject>(); }
				found = next;
			}
			return found.Count > 0 ? found[0] : null;
		}

		static IEnumerable<GameObject> ChildrenOf(List<GameObject> parents)
		{
			foreach (GameObject parent in parents)
			{
				foreach (Transform child in parent.m_Transform.m_Children)
				{
					if (Shown(child.m_GameObject)) { yield return child.m_GameObject; }
				}
			}
		}

		// The shown objects, depth first, in the order DumpActiveScene lists them.
		static IEnumerable<GameObject> ActiveObjects()
		{
			List<GameObject> stack = new List<GameObject>(Roots());
			stack.Reverse();
			while (stack.Count > 0)
			{
				GameObject go = stack[stack.Count - 1];
				stack.RemoveAt(stack.Count - 1);
				if (!Shown(go)) { continue; }
				yield return go;
				for (int i = go.m_Transform.m_Children.Count - 1; i >= 0; i--) { stack.Add(go.m_Transform.m_Children[i].m_GameObject); }
			}
		}

		static bool Shown(GameObject go) { return go.activeInHierarchy && !go.m_WakeDeferred; }

		// Where the object is on the screen, in pixels from the bottom left: the middle of a UI object's
		// rectangle (an overlay canvas fills the screen around its own position), or a world object's
		// position as its camera (the canvas's, else the world's) sees it.
		public static Vector3 ScreenPoint(GameObject go)
		{
			Transform t = go.transform;
			RectTransform rt = t as RectTransform;
			Vector3 world = rt == null ? t.position : rt.TransformPoint(new Vector3(rt.rect.x + rt.rect.width / 2f, rt.rect.y + rt.rect.height / 2f, 0f));
			Canvas canvas = null;
			for (Transform p = t; p != null; p = p.parent)
			{
				Canvas c = p.GetComponent<Canvas>();
				if (c != null) { canvas = c; }
			}
			Camera camera = canvas == null ? WorldCamera() : canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : canvas.worldCamera;
			if (camera == null)
			{
				Vector3 local = canvas == null ? world : canvas.transform.InverseTransformPoint(world);
				return new Vector3(Screen.width / 2f + local.x, Screen.height / 2f + local.y, 0f);
			}
			return camera.WorldToScreenPoint(world);
		}

		// The camera that draws the world: the main one, else (in a scene with no camera tagged MainCamera,
		// such as the gameplay scene) the first enabled one.
		static Camera WorldCamera()
		{
			if (Camera.main != null) { return Camera.main; }
			foreach (GameObject go in ActiveObjects())
			{
				Camera c = go.GetComponent<Camera>();
				if (c != null && c.enabled) { return c; }
			}
			return null;
		}

		// ---- text view ----

		// The loaded scenes (and the objects kept by DontDestroyOnLoad) as a tree of active objects,
		// each with the texts its UI components show.
		public static string DumpActiveScene()
		{
			StringBuilder sb = new StringBuilder();
			SceneManagement.SceneData scene = null;
			foreach (GameObject go in Roots())
			{
				if (go.m_Scene != scene)
				{
					scene = go.m_Scene;
					sb.Append("Scene ").Append(scene.Name).Append('\n');
				}
				Dump(go, 1, sb);
			}
			// What OnGUI draws over the scene: its buttons, by label.
			foreach (string label in GUI.s_Drawn) { sb.Append("GUI button \"").Append(label).Append("\"\n"); }
			return sb.ToString();
		}

		// The root objects of the loaded scenes, scene by scene.
		static List<GameObject> Roots()
		{
			List<SceneManagement.SceneData> scenes = new List<SceneManagement.SceneData>();
			foreach (GameObject go in Engine.Objects)
			{
				if (ReferenceEquals(go.m_Transform.m_Parent, null) && go.m_Scene != null && !scenes.Contains(go.m_Scene)) { scenes.Add(go.m_Scene); }
			}
			List<GameObject> roots = new List<GameObject>();
			foreach (SceneManagement.SceneData scene in scenes)
			{
				foreach (GameObject go in Engine.Objects)
				{
					if (ReferenceEquals(go.m_Transform.m_Parent, null) && go.m_Scene == scene) { roots.Add(go); }
				}
			}
			return roots;
		}

		static void Dump(GameObject go, int depth, StringBuilder sb)
		{
			if (!Shown(go)) { return; }
			sb.Append(' ', depth * 2).Append(go.name);
			bool drawnByCamera = false;
			foreach (Component c in go.m_Components)
			{
				UI.Image image = c as UI.Image;
				SpriteRenderer spriteRenderer = c as SpriteRenderer;
				Sprite sprite = image != null && image.enabled ? image.overrideSprite : spriteRenderer != null && spriteRenderer.enabled ? spriteRenderer.sprite : null;
				if (sprite != null && !string.IsNullOrEmpty(sprite.name)) { sb.Append(" sprite=").Append(sprite.name); }
				Renderer renderer = c as Renderer;
				drawnByCamera |= renderer != null && renderer.enabled && go.GetComponentInParent<Canvas>() == null && WorldCamera() != null;
				UI.Toggle toggle = c as UI.Toggle;
				if (toggle != null) { sb.Append(toggle.isOn ? " [on]" : " [off]"); }
				UI.Button button = c as UI.Button;
				if (button != null && !button.IsInteractable()) { sb.Append(" [disabled]"); }
				IHostText text = c as IHostText;
				Behaviour b = c as Behaviour;
				if (text != null && (b == null || b.enabled) && !string.IsNullOrEmpty(text.HostText))
				{
					sb.Append(" \"").Append(text.HostText.Replace("\n", "\\n")).Append('"');
				}
			}
			if (drawnByCamera)
			{
				Vector3 p = ScreenPoint(go);
				sb.Append(" @").Append(Mathf.RoundToInt(p.x)).Append(',').Append(Mathf.RoundToInt(p.y));
			}
			sb.Append('\n');
			foreach (Transform child in go.m_Transform.m_Children) { Dump(child.m_GameObject, depth + 1, sb); }
		}
	}
}
