// Engine stand-in (replaces UnityEngine's art assets): blank Sprite, Texture, AudioClip, Material, Shader, AnimationClip and controller placeholders that hold what is set on them; and ScriptableObject.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.m_Awoken = true;
			Engine.Call(so, "Awake");
			Engine.Call(so, "OnEnable");
			return so;
		}
	}

	public class Texture : Object
	{
	}

	public class Texture2D : Texture
	{
		internal Texture2D() { }
	}

	public sealed class Sprite : Object
	{
		internal Sprite() { }
	}

	public sealed class AudioClip : Object
	{
		internal AudioClip() { }

		// A placeholder clip lasts one second.
		public float length { get { return 1f; } }
	}

	public sealed class Shader : Object
	{
		internal Shader() { }

		public static Shader Find(string name)
		{
			Shader s = new Shader();
			s.name = name;
			return s;
		}
	}

	// Holds the values set on it, so that what a script reads back is what it wrote.
	public class Material : Object
	{
		readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();

		internal Material() { shader = Shader.Find("Standard"); }

		public Material(Shader shader) { this.shader = shader; }

		public Material(Material source)
		{
			shader = source.shader;
			foreach (KeyValuePair<string, object> pair in source.m_Values) { m_Values[pair.Key] = pair.Value; }
			name = source.name;
		}

		public Shader shader { get; set; }

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

		public void SetColor(string name, Color value) { m_Values[name] = value; }

		public Color GetColor(string name)
		{
			object v;
			return m_Values.TryGetValue(name, out v) ? (Color)v : Color.white;
		}

		public void SetFloat(string name, float value) { m_Values[name] = value; }
	}

	public sealed class AnimationEvent
	{
		public string functionName = string.Empty;
		public int intParameter;
		public float time;
	}

	// A placeholder clip lasts one second; a view gives a clip its length, what plays it and its events
	// (see Animator.clips). It keeps the events added to it.
	public sealed class AnimationClip : Object
	{
		AnimationEvent[] m_Events = new AnimationEvent[0];
		internal float m_Length = 1f;
		// Played when its animator is enabled (the controller's default state).
		internal bool m_Default;
		// The states and triggers that play it, each with its condition ("PARAM=VALUE") or null.
		internal readonly List<KeyValuePair<string, string>> m_PlayedBy = new List<KeyValuePair<string, string>>();

		public float length { get { return m_Length; } }

		public AnimationEvent[] events { get { return (AnimationEvent[])m_Events.Clone(); } set { m_Events = value == null ? new AnimationEvent[0] : (AnimationEvent[])value.Clone(); } }

		public void AddEvent(AnimationEvent evt)
		{
			List<AnimationEvent> list = new List<AnimationEvent>(m_Events);
			list.Add(evt);
			m_Events = list.ToArray();
		}
	}

	public class RuntimeAnimatorController : Object
	{
		internal readonly List<AnimationClip> m_Clips = new List<AnimationClip>();

		public AnimationClip[] animationClips { get { return m_Clips.ToArray(); } }
	}
}
