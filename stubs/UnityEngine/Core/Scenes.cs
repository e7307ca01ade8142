// Engine stand-in (replaces UnityEngine.SceneManagement): scenes built by the host's registered builders, loaded single or additive, synchronously (done at the start of the next frame) or asynchronously.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single = 0,
		Additive = 1
	}

	internal sealed class SceneData
	{
		internal string Name;
		internal bool Loaded;
	}

	public struct Scene
	{
		internal readonly SceneData m_Data;

		internal Scene(SceneData data) { m_Data = data; }

		public string name { get { return m_Data == null ? null : m_Data.Name; } }

		public static bool operator ==(Scene a, Scene b) { return a.m_Data == b.m_Data; }

		public static bool operator !=(Scene a, Scene b) { return a.m_Data != b.m_Data; }

		public override bool Equals(object other) { return other is Scene && ((Scene)other).m_Data == m_Data; }

		public override int GetHashCode() { return m_Data == null ? 0 : m_Data.GetHashCode(); }
	}

	public static class SceneManager
	{
		sealed class PendingLoad
		{
			internal string Name;
			internal LoadSceneMode Mode;
			internal AsyncOperation Operation;
			internal SceneData Unload;
			internal bool Done;
		}

		// Registered by the host: name -> builder, in build-index order.
		internal static readonly List<KeyValuePair<string, Action>> Registry = new List<KeyValuePair<string, Action>>();
		static readonly List<SceneData> s_Loaded = new List<SceneData>();
		static readonly List<PendingLoad> s_Pending = new List<PendingLoad>();
		static readonly SceneData s_DontDestroy = new SceneData { Name = "DontDestroyOnLoad", Loaded = true };
		static SceneData s_Active;
		static SceneData s_Building;

		internal static void Clear()
		{
			Registry.Clear();
			s_Loaded.Clear();
			s_Pending.Clear();
			s_Active = null;
			s_Building = null;
		}

		internal static SceneData SceneForNewObjects()
		{
			if (s_Building != null) { return s_Building; }
			if (s_Active == null)
			{
				s_Active = new SceneData { Name = "Untitled", Loaded = true };
				s_Loaded.Add(s_Active);
			}
			return s_Active;
		}

		internal static void MoveToDontDestroy(GameObject root) { root.m_Scene = s_DontDestroy; }

		public static int sceneCount { get { return s_Loaded.Count; } }

		public static Scene GetSceneAt(int index) { return new Scene(s_Loaded[index]); }

		public static Scene GetActiveScene() { return new Scene(SceneForNewObjects()); }

		// Done at the start of the next frame, before Start and Update.
		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

		public static void LoadScene(string sceneName, LoadSceneMode mode) { Queue(sceneName, mode); }

		public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			PendingLoad load = Queue(sceneName, mode);
			if (load == null) { return null; }
			load.Operation = new AsyncOperation();
			load.Operation.m_IsDone = () => load.Done;
			load.Operation.m_Progress = () => load.Done ? 1f : 0.9f;
			return load.Operation;
		}

		// Done at the start of the next frame.
		public static AsyncOperation UnloadSceneAsync(Scene scene)
		{
			SceneData data = scene.m_Data;
			// Unloading the only loaded scene goes ahead here, unlike Unity, which refuses to
			// unload the last loaded scene, logs an error and returns null.
			if (data == null || !data.Loaded) { return null; }
			AsyncOperation op = new AsyncOperation();
			s_Pending.Add(new PendingLoad { Unload = data, Operation = op });
			op.m_IsDone = () => !data.Loaded;
			return op;
		}

		static int IndexOf(string sceneName) { return Registry.FindIndex(r => string.Equals(r.Key, sceneName, StringComparison.OrdinalIgnoreCase)); }

		static PendingLoad Queue(string sceneName, LoadSceneMode mode)
		{
			if (IndexOf(sceneName) < 0)
			{
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
				return null;
			}
			PendingLoad load = new PendingLoad { Name = sceneName, Mode = mode };
			s_Pending.Add(load);
			return load;
		}

		internal static void ProcessPending()
		{
			foreach (PendingLoad load in s_Pending.ToArray())
			{
				s_Pending.Remove(load);
				if (load.Unload != null)
				{
					if (load.Unload.Loaded) { Unload(load.Unload); }
				}
				else
				{
					Load(load.Name, load.Mode);
				}
				load.Done = true;
			}
		}

		// Single: every object but those kept by DontDestroyOnLoad goes; the builder then makes the scene's objects, which wake together.
		internal static void Load(string sceneName, LoadSceneMode mode)
		{
			int index = IndexOf(sceneName);
			if (mode == LoadSceneMode.Single)
			{
				foreach (SceneData s in s_Loaded.ToArray()) { Unload(s); }
			}
			SceneData data = new SceneData { Name = Registry[index].Key, Loaded = true };
			s_Loaded.Add(data);
			if (mode == LoadSceneMode.Single || s_Active == null) { s_Active = data; }
			Build(data, Registry[index].Value);
		}

		static void Build(SceneData data, Action builder)
		{
			List<GameObject> made = new List<GameObject>();
			List<GameObject> outer = Engine.DeferredWake;
			SceneData outerScene = s_Building;
			Engine.DeferredWake = made;
			s_Building = data;
			try
			{
				if (builder != null) { builder(); }
			}
			catch (Exception e) { Engine.ReportException(e, null); }
			finally
			{
				Engine.DeferredWake = outer;
				s_Building = outerScene;
			}
			Engine.WakeAll(made);
		}

		static void Unload(SceneData data)
		{
			foreach (GameObject go in Engine.Objects.ToArray())
			{
				if (ReferenceEquals(go.m_Transform.m_Parent, null) && go.m_Scene == data) { Engine.DestroyNow(go); }
			}
			data.Loaded = false;
			s_Loaded.Remove(data);
			if (s_Active == data) { s_Active = s_Loaded.Count > 0 ? s_Loaded[0] : null; }
		}
	}
}
