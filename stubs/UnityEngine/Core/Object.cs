// Engine stand-in (replaces UnityEngine.Object): the base of every engine object, with the engine's "fake null", Destroy, Instantiate and DontDestroyOnLoad.
using System;

namespace UnityEngine
{
	public partial class Object
	{
		static int s_NextId;
		readonly int m_InstanceID = ++s_NextId;
		string m_Name = string.Empty;
		internal bool m_Destroyed;
		internal bool m_Awoken;

		public string name { get { return GetName(); } set { SetName(value); } }

		internal virtual string GetName() { return m_Name; }

		internal virtual void SetName(string value) { m_Name = value ?? string.Empty; }

		public override string ToString() { return m_Destroyed ? "null" : name + " (" + GetType().FullName + ")"; }

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (o == null && other != null && !(other is Object)) { return false; }
			return this == o;
		}

		public override int GetHashCode() { return m_InstanceID; }

		// A destroyed object compares equal to null, its fields stay readable.
		public static bool operator ==(Object x, Object y)
		{
			bool xNull = ReferenceEquals(x, null) || x.m_Destroyed;
			bool yNull = ReferenceEquals(y, null) || y.m_Destroyed;
			if (xNull || yNull) { return xNull && yNull; }
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) { return !(x == y); }

		// Destroyed at the end of the frame (or after t seconds of game time); repeating it is harmless.
		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		public static void Destroy(Object obj, float t) { Engine.QueueDestroy(obj, t); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			Component c = target as Component;
			if (c != null) { go = c.gameObject; }
			// The root of the hierarchy is moved here, even when the target is a child. Unity
			// moves only a root object, and for a child it logs a warning and keeps nothing.
			if (go != null && !go.m_Destroyed && !go.m_IsAsset) { SceneManagement.SceneManager.MoveToDontDestroy(go.transform.root.gameObject); }
		}

		public static Object Instantiate(Object original) { return Cloner.Instantiate(original, null, false, null, null); }

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Cloner.Instantiate(original, null, false, null, null);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)Cloner.Instantiate(original, parent, false, null, null);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Cloner.Instantiate(original, null, true, position, rotation);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
		{
			return (T)Cloner.Instantiate(original, parent, true, position, rotation);
		}
	}
}
