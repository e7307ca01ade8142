// Engine stand-in host API (not part of Unity): what the player and the tests use to register scenes, run frames, feed input and read the scene as text.
using System;
using System.Collections.Generic;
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

		// Debug.isDebugBuild.
		public static bool DebugBuild = true;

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

		// Destroys everything, forgets scenes, prefab builders, loaded assets and time; PlayerPrefs reload from their file.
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
			Animator.ResetEvents();
			GUI.Reset();
			Assets.Clear();
			PrefabBuilders.Clear();
			PlayerPrefs.Reload();
			OpenedUrls.Clear();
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

		// ---- text view ----

		// The loaded scenes (and the objects kept by DontDestroyOnLoad) as a tree of active objects,
		// each with the texts its UI components show.
		public static string DumpActiveScene()
		{
			StringBuilder sb = new StringBuilder();
			List<SceneManagement.SceneData> scenes = new List<SceneManagement.SceneData>();
			foreach (GameObject go in Engine.Objects)
			{
				if (ReferenceEquals(go.m_Transform.m_Parent, null) && go.m_Scene != null && !scenes.Contains(go.m_Scene)) { scenes.Add(go.m_Scene); }
			}
			foreach (SceneManagement.SceneData scene in scenes)
			{
				sb.Append("Scene ").Append(scene.Name).Append('\n');
				foreach (GameObject go in Engine.Objects)
				{
					if (ReferenceEquals(go.m_Transform.m_Parent, null) && go.m_Scene == scene) { Dump(go, 1, sb); }
				}
			}
			// What OnGUI draws over the scene: its buttons, by label.
			foreach (string label in GUI.s_Drawn) { sb.Append("GUI button \"").Append(label).Append("\"\n"); }
			return sb.ToString();
		}

		static void Dump(GameObject go, int depth, StringBuilder sb)
		{
			if (!go.activeInHierarchy || go.m_WakeDeferred) { return; }
			sb.Append(' ', depth * 2).Append(go.name);
			foreach (Component c in go.m_Components)
			{
				IHostText text = c as IHostText;
				Behaviour b = c as Behaviour;
				if (text != null && (b == null || b.enabled) && !string.IsNullOrEmpty(text.HostText))
				{
					sb.Append(" \"").Append(text.HostText.Replace("\n", "\\n")).Append('"');
				}
			}
			sb.Append('\n');
			foreach (Transform child in go.m_Transform.m_Children) { Dump(child.m_GameObject, depth + 1, sb); }
		}
	}
}
