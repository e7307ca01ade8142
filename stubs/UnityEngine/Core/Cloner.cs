// Engine stand-in (replaces the engine's Instantiate): clones a hierarchy and its components' serialized fields, pointing references inside the original into the clone, then wakes the clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

#pragma warning disable SYSLIB0050 // the engine's [Serializable] / [NonSerialized] flags are read

namespace UnityEngine
{
	internal static class Cloner
	{
		internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
		{
			if (ReferenceEquals(original, null) || original.m_Destroyed)
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject sourceGo = original as GameObject;
			Component sourceComp = original as Component;
			if (sourceComp != null) { sourceGo = sourceComp.gameObject; }
			if (sourceGo == null)
			{
				Object copy = (Object)CloneAsset(original);
				copy.name = original.name + "(Clone)";
				return copy;
			}

			Dictionary<Object, Object> map = new Dictionary<Object, Object>(new RefComparer());
			List<GameObject> made = new List<GameObject>();
			GameObject clone;
			List<GameObject> outer = Engine.DeferredWake;
			Engine.DeferredWake = Engine.AssetMode > 0 ? null : made;
			try
			{
				clone = CloneObjects(sourceGo, map);
				clone.name = sourceGo.name + "(Clone)";
				foreach (KeyValuePair<Object, Object> pair in map)
				{
					Component from = pair.Key as Component;
					if (from != null && !(from is Transform)) { CopyFields(from, (Component)pair.Value, map); }
				}
				Transform t = clone.transform;
				if (parent != null) { t.SetParent(parent, worldSpace); }
				if (position.HasValue)
				{
					t.position = position.Value;
					t.rotation = rotation.Value;
				}
			}
			finally
			{
				Engine.DeferredWake = outer;
			}
			if (outer != null) { outer.AddRange(made); }
			else
			{
				Engine.WakeAll(made);
			}
			return sourceComp != null ? map[sourceComp] : clone;
		}

		static GameObject CloneObjects(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(source.name);
			go.m_ActiveSelf = source.m_ActiveSelf;
			go.tag = source.tag;
			go.layer = source.layer;
			map[source] = go;
			foreach (Component c in source.m_Components)
			{
				Component copy;
				if (c is Transform)
				{
					if (c is RectTransform) { go.AddComponent(typeof(RectTransform)); }
					go.transform.CopyLocalFrom((Transform)c);
					copy = go.transform;
				}
				else
				{
					copy = (Component)Activator.CreateInstance(c.GetType(), true);
					Behaviour b = copy as Behaviour;
					if (b != null) { b.m_Enabled = ((Behaviour)c).m_Enabled; }
					go.Attach(copy);
				}
				map[c] = copy;
			}
			foreach (Transform child in source.transform.m_Children)
			{
				GameObject childCopy = CloneObjects(child.gameObject, map);
				childCopy.transform.m_Parent = go.transform;
				go.transform.m_Children.Add(childCopy.transform);
			}
			return go;
		}

		static object CloneAsset(Object original)
		{
			// A memberwise clone, so the copy shares every array, list and class instance that the
			// original's fields point to. Unity's Instantiate copies an object that is not a
			// GameObject or component through serialization, so there each copy gets its own.
			MethodInfo clone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
			Object copy = (Object)clone.Invoke(original, null);
			copy.m_Awoken = false;
			return copy;
		}

		// ---- serialized fields ----

		// Fields the engine serializes: public or [SerializeField], not static, readonly, const or [NonSerialized];
		// on the engine's own components (not their base classes) every such field, as their state is serialized.
		internal static List<FieldInfo> SerializedFields(Type type)
		{
			List<FieldInfo> result;
			if (s_Fields.TryGetValue(type, out result)) { return result; }
			result = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				bool engine = t.Assembly == typeof(Object).Assembly;
				if (engine && (t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || typeof(Transform).IsAssignableFrom(t)))
				{
					continue;
				}
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || (f.Attributes & FieldAttributes.NotSerialized) != 0 || (!engine && !f.IsPublic && !HasAttribute(f, "SerializeField")))
					{
						continue;
					}
					if (IsSerializableType(f.FieldType, 0)) { result.Add(f); }
				}
			}
			s_Fields[type] = result;
			return result;
		}

		static readonly Dictionary<Type, List<FieldInfo>> s_Fields = new Dictionary<Type, List<FieldInfo>>();

		internal static bool HasAttribute(FieldInfo f, string name)
		{
			foreach (object a in f.GetCustomAttributes(true))
			{
				if (a.GetType().Name == name || a.GetType().Name == name + "Attribute") { return true; }
			}
			return false;
		}

		static bool IsSerializableType(Type t, int depth)
		{
			if (depth > 7) { return false; }
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) { return true; }
			if (t.IsArray) { return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), depth + 1); }
			// Unlike Unity, which does not serialize a list or array whose elements are themselves
			// lists or arrays, this check accepts that nesting, because the element check recurses
			// into either kind.
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				return IsSerializableType(t.GetGenericArguments()[0], depth + 1);
			}
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsGenericType || t == typeof(object)) { return false; }
			return (t.Attributes & TypeAttributes.Serializable) != 0 || (t.IsValueType && t.Assembly == typeof(Object).Assembly);
		}

		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in SerializedFields(from.GetType())) { f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map, 0)); }
		}

		static object CopyValue(object value, Type type, Dictionary<Object, Object> map, int depth)
		{
			// A null value stays null here. Unity instead gives a null field of a [Serializable]
			// class type a new default instance when it copies a component.
			if (value == null || depth > 7) { return value; }
			if (value is Object)
			{
				Object mapped;
				return map.TryGetValue((Object)value, out mapped) ? mapped : value;
			}
			Type t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || value is string) { return value; }
			Array array = value as Array;
			if (array != null)
			{
				Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
				{
					copy.SetValue(CopyValue(array.GetValue(i), t.GetElementType(), map, depth + 1), i);
				}
				return copy;
			}
			IList list = value as IList;
			if (list != null && t.IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(t);
				Type element = t.GetGenericArguments()[0];
				foreach (object item in list) { copy.Add(CopyValue(item, element, map, depth + 1)); }
				return copy;
			}
			if (t.IsValueType && t.Assembly == typeof(Object).Assembly) { return value; }
			// A [Serializable] class or struct: a new instance with its serialized fields copied.
			object result = t.IsValueType ? value : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
			ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (!t.IsValueType && ctor != null) { result = ctor.Invoke(null); }
			foreach (FieldInfo f in SerializedFields(t)) { f.SetValue(result, CopyValue(f.GetValue(value), f.FieldType, map, depth + 1)); }
			return result;
		}

		sealed class RefComparer : IEqualityComparer<Object>
		{
			public bool Equals(Object x, Object y) { return ReferenceEquals(x, y); }

			public int GetHashCode(Object obj) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj); }
		}
	}
}
