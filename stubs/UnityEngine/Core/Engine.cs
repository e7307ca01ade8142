// Engine stand-in (replaces the Unity engine's player loop): the internal runtime that keeps the live objects, calls the message methods, runs the frames and destroys objects at the end of the frame.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Engine
	{
		// Live (scene) GameObjects and MonoBehaviours, in creation order.
		internal static readonly List<GameObject> Objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();

		// >0 while a prefab (asset) is built: objects made then are assets, never woken nor updated.
		internal static int AssetMode;
		// Not null while a scene is built: objects made then wake when the builder returns.
		internal static List<GameObject> DeferredWake;

		static readonly List<KeyValuePair<Object, double>> s_DestroyQueue = new List<KeyValuePair<Object, double>>();
		static readonly Dictionary<(Type, string, bool), MethodInfo> s_Methods = new Dictionary<(Type, string, bool), MethodInfo>();
		internal static readonly List<Exception> Exceptions = new List<Exception>();

		internal static void Clear()
		{
			Objects.Clear();
			Behaviours.Clear();
			s_DestroyQueue.Clear();
			Exceptions.Clear();
			DeferredWake = null;
			AssetMode = 0;
		}

		// ---- message methods ----

		// The method named name, private included, the most derived one only.
		internal static MethodInfo FindMethod(Type type, string name, bool withArg)
		{
			(Type, string, bool) key = (type, name, withArg);
			MethodInfo found;
			if (s_Methods.TryGetValue(key, out found)) { return found; }
			for (Type t = type; t != null && found == null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) { continue; }
					int n = m.GetParameters().Length;
					if (n == 0 || (withArg && n == 1))
					{
						if (found == null || n == 1) { found = m; }
					}
				}
			}
			s_Methods[key] = found;
			return found;
		}

		// Calls a message method; an exception is logged and the frame goes on, as the engine does.
		internal static object Call(Object c, string name)
		{
			MethodInfo m = FindMethod(c.GetType(), name, false);
			return m == null ? null : Invoke(c, m, null, false);
		}

		internal static object Invoke(Object c, MethodInfo m, object arg, bool hasArg)
		{
			try
			{
				object[] args = m.GetParameters().Length == 1 ? new object[] { hasArg ? arg : null } : null;
				return m.Invoke(c, args);
			}
			catch (TargetInvocationException e) { ReportException(e.InnerException ?? e, c); }
			catch (Exception e) { ReportException(e, c); }
			return null;
		}

		internal static void ReportException(Exception e, Object context)
		{
			Exceptions.Add(e);
			Debug.LogException(e, context);
		}

		// ---- activation ----

		internal static bool IsLive(GameObject go) { return !ReferenceEquals(go, null) && !go.m_IsAsset && !go.m_Destroyed && !go.m_WakeDeferred; }

		// Awake (once) then OnEnable, for a component on an object active in the hierarchy.
		internal static void Activate(Component c)
		{
			if (c.m_Destroyed || !IsLive(c.gameObject) || !c.gameObject.activeInHierarchy) { return; }
			if (!c.m_Awoken)
			{
				c.m_Awoken = true;
				Call(c, "Awake");
			}
			Behaviour b = c as Behaviour;
			if (b != null && !c.m_Destroyed && b.m_Enabled && !b.m_EnableCalled && c.gameObject.activeInHierarchy)
			{
				b.m_EnableCalled = true;
				Call(c, "OnEnable");
			}
		}

		internal static void Deactivate(Component c)
		{
			Behaviour b = c as Behaviour;
			if (b != null && b.m_EnableCalled)
			{
				b.m_EnableCalled = false;
				Call(c, "OnDisable");
			}
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null) { Coroutines.StopAll(mb); }
		}

		// Wakes or puts to sleep a hierarchy whose activeInHierarchy changed (parents first).
		internal static void SetHierarchyActive(GameObject go, bool active)
		{
			if (!IsLive(go)) { return; }
			foreach (Component c in go.m_Components.ToArray())
			{
				if (active) { Activate(c); }
				else
				{
					Deactivate(c);
				}
			}
			foreach (Transform child in go.transform.m_Children.ToArray())
			{
				if (child.gameObject.m_ActiveSelf) { SetHierarchyActive(child.gameObject, active); }
			}
		}

		// Wakes objects that were made while a scene was built, or cloned by Instantiate.
		internal static void WakeAll(IList<GameObject> objects)
		{
			foreach (GameObject go in objects) { go.m_WakeDeferred = false; }
			foreach (GameObject go in objects)
			{
				if (!go.m_Destroyed && go.activeInHierarchy)
				{
					foreach (Component c in go.m_Components.ToArray()) { Activate(c); }
				}
			}
		}

		// ---- destruction ----

		internal static void QueueDestroy(Object obj, float delay)
		{
			if (ReferenceEquals(obj, null) || obj.m_Destroyed) { return; }
			double when = Time.s_Time + Math.Max(0f, delay);
			for (int i = 0; i < s_DestroyQueue.Count; i++)
			{
				if (ReferenceEquals(s_DestroyQueue[i].Key, obj))
				{
					if (when < s_DestroyQueue[i].Value) { s_DestroyQueue[i] = new KeyValuePair<Object, double>(obj, when); }
					return;
				}
			}
			s_DestroyQueue.Add(new KeyValuePair<Object, double>(obj, when));
		}

		internal static void FlushDestroys()
		{
			for (int guard = 0; guard < 100; guard++)
			{
				List<Object> due = new List<Object>();
				for (int i = s_DestroyQueue.Count - 1; i >= 0; i--)
				{
					if (s_DestroyQueue[i].Value <= Time.s_Time + 1e-6)
					{
						due.Insert(0, s_DestroyQueue[i].Key);
						s_DestroyQueue.RemoveAt(i);
					}
				}
				if (due.Count == 0) { return; }
				foreach (Object obj in due) { DestroyNow(obj); }
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.m_Destroyed) { return; }
			GameObject go = obj as GameObject;
			Component comp = obj as Component;
			if (go != null)
			{
				if (go.activeInHierarchy) { SetHierarchyActive(go, false); }
				DestroyHierarchy(go);
				Transform parent = go.transform.m_Parent;
				if (!ReferenceEquals(parent, null))
				{
					parent.m_Children.Remove(go.transform);
					go.transform.m_Parent = null;
				}
			}
			else if (comp != null)
			{
				if (comp is Transform)
				{
					DestroyNow(comp.gameObject);
					return;
				}
				Deactivate(comp);
				DestroyComponent(comp);
				comp.gameObject.m_Components.Remove(comp);
			}
			else
			{
				obj.m_Destroyed = true;
			}
		}

		static void DestroyHierarchy(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray()) { DestroyComponent(c); }
			foreach (Transform child in go.transform.m_Children.ToArray()) { DestroyHierarchy(child.gameObject); }
			go.m_Destroyed = true;
			Objects.Remove(go);
		}

		static void DestroyComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				Coroutines.StopAll(mb);
				Invokes.CancelAll(mb);
				if (mb.m_Awoken && !mb.m_DestroyCalled)
				{
					mb.m_DestroyCalled = true;
					Call(mb, "OnDestroy");
				}
				Behaviours.Remove(mb);
			}
			c.m_Destroyed = true;
		}

		// ---- the frame ----

		internal static void Step()
		{
			// What the host's input destroyed between frames goes first, as Unity destroys it at the end of the
			// frame that handled the input: such an object never gets its Start.
			FlushDestroys();
			SceneManagement.SceneManager.ProcessPending();
			Time.Advance();
			RunStarts();
			CallAll("FixedUpdate");
			CallAll("Update");
			Invokes.Run();
			Coroutines.Run(Coroutines.Phase.Normal);
			CallAll("LateUpdate");
			Animator.FlushEvents();
			GUI.BeginFrame();
			CallAll("OnGUI");
			GUI.EndFrame();
			Coroutines.Run(Coroutines.Phase.EndOfFrame);
			FlushDestroys();
			Input.EndFrame();
		}

		static void RunStarts()
		{
			for (int pass = 0; pass < 10; pass++)
			{
				bool any = false;
				foreach (MonoBehaviour mb in Behaviours.ToArray())
				{
					if (!mb.m_Started && mb.m_Awoken && mb.m_EnableCalled && !mb.m_Destroyed)
					{
						mb.m_Started = true;
						any = true;
						System.Collections.IEnumerator routine = Call(mb, "Start") as System.Collections.IEnumerator;
						if (routine != null && !mb.m_Destroyed) { mb.StartCoroutine(routine); }
					}
				}
				if (!any) { return; }
			}
		}

		static void CallAll(string message)
		{
			foreach (MonoBehaviour mb in Behaviours.ToArray())
			{
				if (mb.m_Started && mb.m_EnableCalled && !mb.m_Destroyed)
				{
					MethodInfo m = FindMethod(mb.GetType(), message, false);
					if (m != null) { Invoke(mb, m, null, false); }
				}
			}
		}

		// Sends a message to every live behaviour (OnApplicationPause, OnApplicationQuit...).
		internal static void Broadcast(string message, object arg, bool hasArg)
		{
			foreach (MonoBehaviour mb in Behaviours.ToArray())
			{
				if (mb.m_Awoken && !mb.m_Destroyed)
				{
					MethodInfo m = FindMethod(mb.GetType(), message, hasArg);
					if (m != null) { Invoke(mb, m, arg, hasArg); }
				}
			}
		}
	}

	// Invoke timers, in game time.
	internal static class Invokes
	{
		sealed class Entry
		{
			public MonoBehaviour Owner;
			public string Method;
			public double Time;
		}

		static readonly List<Entry> s_Entries = new List<Entry>();

		internal static void Clear() { s_Entries.Clear(); }

		internal static void Add(MonoBehaviour owner, string method, float delay)
		{
			s_Entries.Add(new Entry { Owner = owner, Method = method, Time = UnityEngine.Time.s_Time + delay });
		}

		internal static void CancelAll(MonoBehaviour owner) { s_Entries.RemoveAll(e => ReferenceEquals(e.Owner, owner)); }

		internal static void Run()
		{
			foreach (Entry e in s_Entries.ToArray())
			{
				if (e.Time > UnityEngine.Time.s_Time + 1e-6 || !s_Entries.Remove(e)) { continue; }
				if (!e.Owner.m_Destroyed && e.Owner.gameObject.activeInHierarchy)
				{
					MethodInfo m = Engine.FindMethod(e.Owner.GetType(), e.Method, false);
					if (m != null) { Engine.Invoke(e.Owner, m, null, false); }
				}
			}
		}
	}
}
