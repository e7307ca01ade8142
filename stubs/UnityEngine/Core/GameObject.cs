// Engine stand-in (replaces UnityEngine.GameObject): the scene object with its components, active state, tag, layer and scene.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed partial class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_ActiveSelf = true;
		internal readonly bool m_IsAsset;
		internal bool m_WakeDeferred;
		internal SceneManagement.SceneData m_Scene;
		internal Transform m_Transform;
		string m_Tag = "Untagged";

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, null) { }

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			m_IsAsset = Engine.AssetMode > 0;
			if (!m_IsAsset)
			{
				Engine.Objects.Add(this);
				if (Engine.DeferredWake != null)
				{
					m_WakeDeferred = true;
					Engine.DeferredWake.Add(this);
				}
				m_Scene = SceneManagement.SceneManager.SceneForNewObjects();
			}
			bool rect = components != null && Array.IndexOf(components, typeof(RectTransform)) >= 0;
			m_Transform = rect ? new RectTransform() : new Transform();
			Attach(m_Transform);
			if (components != null)
			{
				foreach (Type t in components)
				{
					if (t != typeof(Transform) && t != typeof(RectTransform)) { AddComponent(t); }
				}
			}
		}

		internal void Attach(Component c)
		{
			c.m_GameObject = this;
			m_Components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && !m_IsAsset) { Engine.Behaviours.Add(mb); }
		}

		public Transform transform { get { return m_Transform; } }

		public GameObject gameObject { get { return this; } }

		public bool activeSelf { get { return m_ActiveSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_Transform; !ReferenceEquals(t, null); t = t.m_Parent)
				{
					if (!t.m_GameObject.m_ActiveSelf) { return false; }
				}
				return !m_Destroyed;
			}
		}

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value || m_Destroyed) { return; }
			bool was = activeInHierarchy;
			m_ActiveSelf = value;
			bool now = activeInHierarchy;
			if (was != now) { Engine.SetHierarchyActive(this, now); }
		}

		/// <summary>
		/// Any string is accepted here. Unity throws a UnityException when the tag is not defined
		/// in its tag list.
		/// </summary>
		public string tag { get { return m_Tag; } set { m_Tag = value; } }

		public bool CompareTag(string tag) { return m_Tag == tag; }

		/// <summary>
		/// Any value is stored here. Unity accepts only layers 0 to 31 and logs an error for
		/// others.
		/// </summary>
		public int layer { get; set; }

		// ---- components ----

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		// [RequireComponent] types come first; Awake and OnEnable run at once on an active object.
		public Component AddComponent(Type componentType)
		{
			if (componentType == typeof(RectTransform) || componentType == typeof(Transform))
			{
				if (componentType == typeof(RectTransform) && !(m_Transform is RectTransform)) { ReplaceTransform(new RectTransform()); }
				return m_Transform;
			}
			if (componentType.IsAbstract || !typeof(Component).IsAssignableFrom(componentType))
			{
				Debug.LogError("AddComponent asking for invalid type " + componentType);
				return null;
			}
			if (HasAttribute(componentType, "DisallowMultipleComponent") && GetComponent(componentType) != null) { return null; }
			foreach (Type required in RequiredComponents(componentType))
			{
				if (GetComponent(required) == null) { AddComponent(required); }
			}
			Component c = (Component)Activator.CreateInstance(componentType, true);
			Attach(c);
			Engine.Activate(c);
			return c;
		}

		void ReplaceTransform(Transform replacement)
		{
			Transform old = m_Transform;
			replacement.m_GameObject = this;
			replacement.m_Parent = old.m_Parent;
			replacement.m_Children.AddRange(old.m_Children);
			foreach (Transform child in old.m_Children) { child.m_Parent = replacement; }
			if (!ReferenceEquals(old.m_Parent, null))
			{
				int i = old.m_Parent.m_Children.IndexOf(old);
				old.m_Parent.m_Children[i] = replacement;
			}
			replacement.CopyLocalFrom(old);
			m_Components[m_Components.IndexOf(old)] = replacement;
			m_Transform = replacement;
			old.m_Destroyed = true;
		}

		internal static bool HasAttribute(Type type, string name)
		{
			foreach (object a in type.GetCustomAttributes(true))
			{
				if (a.GetType().Name == name || a.GetType().Name == name + "Attribute") { return true; }
			}
			return false;
		}

		// The types named by [RequireComponent] on the type and its bases, read by reflection.
		internal static List<Type> RequiredComponents(Type type)
		{
			List<Type> result = new List<Type>();
			foreach (object a in type.GetCustomAttributes(true))
			{
				if (a.GetType().Name != "RequireComponent") { continue; }
				foreach (System.Reflection.FieldInfo f in a.GetType().GetFields())
				{
					Type t = f.GetValue(a) as Type;
					if (t != null && !result.Contains(t)) { result.Add(t); }
				}
			}
			return result;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in m_Components)
			{
				if (c is T) { return (T)(object)c; }
			}
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
			{
				if (type.IsInstanceOfType(c)) { return c; }
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> result = new List<T>();
			foreach (Component c in m_Components)
			{
				if (c is T) { result.Add((T)(object)c); }
			}
			return result.ToArray();
		}

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<Component> found = new List<Component>();
			Collect(this, typeof(T), includeInactive, found);
			return found.ConvertAll(c => (T)(object)c).ToArray();
		}

		// Depth first, this object first; inactive objects only when asked for.
		static void Collect(GameObject go, Type type, bool includeInactive, List<Component> found)
		{
			if (!includeInactive && !go.activeInHierarchy) { return; }
			foreach (Component c in go.m_Components)
			{
				if (type.IsInstanceOfType(c)) { found.Add(c); }
			}
			foreach (Transform child in go.m_Transform.m_Children) { Collect(child.m_GameObject, type, includeInactive, found); }
		}

		/// <summary>
		/// Inactive parents are searched too here. Unity's overload without an includeInactive
		/// argument returns only components on active objects.
		/// </summary>
		public T GetComponentInParent<T>()
		{
			for (Transform t = m_Transform; !ReferenceEquals(t, null); t = t.m_Parent)
			{
				T c = t.m_GameObject.GetComponent<T>();
				if (c != null) { return c; }
			}
			return default(T);
		}

		// ---- messages ----

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }

		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		// Reaches non-public methods of every MonoBehaviour on this object.
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			// The message also reaches the behaviours of an inactive object here. Unity sends no
			// message to an inactive object.
			if (!Deliver(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		static bool Deliver(GameObject go, string methodName, object value, Component only = null)
		{
			bool any = false;
			foreach (Component c in go.m_Components.ToArray())
			{
				if (!(c is MonoBehaviour) || c.m_Destroyed || (only != null && !ReferenceEquals(c, only))) { continue; }
				System.Reflection.MethodInfo m = Engine.FindMethod(c.GetType(), methodName, true);
				if (m != null)
				{
					any = true;
					Engine.Invoke(c, m, value, true);
				}
			}
			return any;
		}

		// ---- finding ----

		// An active object by name, or by path "a/b/c" from a root.
		public static GameObject Find(string name)
		{
			if (name.IndexOf('/') >= 0)
			{
				string path = name.TrimStart('/');
				int slash = path.IndexOf('/');
				string rootName = slash < 0 ? path : path.Substring(0, slash);
				foreach (GameObject go in Engine.Objects)
				{
					if (ReferenceEquals(go.m_Transform.m_Parent, null) && go.name == rootName && go.activeInHierarchy)
					{
						Transform t = slash < 0 ? go.m_Transform : go.m_Transform.Find(path.Substring(slash + 1));
						if (t != null && t.gameObject.activeInHierarchy) { return t.gameObject; }
					}
				}
				return null;
			}
			foreach (GameObject go in Engine.Objects)
			{
				if (go.name == name && go.activeInHierarchy) { return go; }
			}
			return null;
		}

		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }

		public static GameObject FindGameObjectWithTag(string tag)
		{
			GameObject[] all = FindGameObjectsWithTag(tag);
			return all.Length > 0 ? all[0] : null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			// An undefined tag gives an empty array here. Unity throws a UnityException for it.
			return Engine.Objects.FindAll(go => go.m_Tag == tag && go.activeInHierarchy).ToArray();
		}
	}

	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}
}
