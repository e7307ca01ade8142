// Engine stand-in (replaces UnityEngine.Animator): a placeholder controller holding the clips its view names; a state or trigger plays its clip over game time and the clip's events fire at their times.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		// Animators with a clip playing.
		static readonly List<Animator> s_Playing = new List<Animator>();

		readonly Dictionary<string, object> m_Parameters = new Dictionary<string, object>();
		// Triggers set while a clip plays: each moves on to its clip when the one before ends.
		readonly List<string> m_Waiting = new List<string>();
		[NonSerialized] AnimationClip m_Clip;
		[NonSerialized] float m_Time;
		[NonSerialized] bool m_Evaluated;

		public float speed { get; set; } = 1f;

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }

		// Set by a view (not part of Unity): the controller's clips, items separated by commas, each
		// "NAME LENGTH [default] [on STATE [if PARAM=VALUE]]... [fires METHOD [at SECONDS]]...": a clip is
		// played by its own name, by each state or trigger after "on" (when the parameter has that value),
		// and when the animator is enabled if it is the default; "fires" gives the events the clip calls on
		// the animator's object (at its end unless "at" says when).
		internal string[] clips
		{
			set
			{
				RuntimeAnimatorController controller = new RuntimeAnimatorController();
				foreach (string item in value)
				{
					string[] w = item.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
					AnimationClip clip = new AnimationClip();
					clip.name = w[0];
					clip.m_Length = float.Parse(w[1], CultureInfo.InvariantCulture);
					for (int i = 2; i < w.Length; i++)
					{
						bool more = i + 3 < w.Length;
						if (w[i] == "default") { clip.m_Default = true; }
						else if (w[i] == "on" && i + 1 < w.Length)
						{
							string condition = more && w[i + 2] == "if" ? w[i + 3] : null;
							clip.m_PlayedBy.Add(new KeyValuePair<string, string>(w[i + 1], condition));
							i += condition != null ? 3 : 1;
						}
						else if (w[i] == "fires" && i + 1 < w.Length)
						{
							bool at = more && w[i + 2] == "at";
							clip.AddEvent(new AnimationEvent { functionName = w[i + 1], time = at ? float.Parse(w[i + 3], CultureInfo.InvariantCulture) : clip.m_Length });
							i += at ? 3 : 1;
						}
						else
						{
							throw new FormatException("clip \"" + item + "\": " + w[i] + " is not default, on NAME or fires NAME");
						}
					}
					controller.m_Clips.Add(clip);
				}
				runtimeAnimatorController = controller;
			}
		}

		public static int StringToHash(string name)
		{
			unchecked
			{
				int hash = (int)2166136261;
				foreach (char c in name ?? string.Empty) { hash = (hash ^ c) * 16777619; }
				return hash;
			}
		}

		// The method a screen's fade clip calls at its end, for a state or trigger that no clip of the
		// controller plays: a name with "Fadein" gives "AfterFadein", one with "Fadeout" "AfterFadeout".
		internal static string EventFor(string name)
		{
			if (name.IndexOf("fadein", StringComparison.OrdinalIgnoreCase) >= 0) { return "AfterFadein"; }
			if (name.IndexOf("fadeout", StringComparison.OrdinalIgnoreCase) >= 0) { return "AfterFadeout"; }
			return null;
		}

		internal static void ResetEvents()
		{
			s_Playing.Clear();
		}

		// Once a frame, after LateUpdate: each enabled animator's clip moves on by the frame's game time
		// and the events it passes go by SendMessage to the animator's object, in the order of their times.
		internal static void FlushEvents()
		{
			foreach (Animator a in s_Playing.ToArray())
			{
				if (a == null || a.m_Clip == null) { s_Playing.Remove(a); }
				else if (a.isActiveAndEnabled) { a.Advance(); }
			}
		}

		void Advance()
		{
			AnimationClip clip = m_Clip;
			float from = m_Time;
			bool first = !m_Evaluated;
			if (!first) { m_Time += Time.deltaTime * speed; }
			m_Evaluated = true;
			foreach (AnimationEvent e in clip.events.OrderBy(e => e.time))
			{
				if ((first ? e.time >= from : e.time > from) && e.time <= m_Time)
				{
					gameObject.SendMessage(e.functionName, e.intParameter, SendMessageOptions.DontRequireReceiver);
					if (m_Clip != clip || m_Destroyed) { return; }
				}
			}
			if (m_Time < clip.length) { return; }
			m_Clip = null;
			while (m_Clip == null && m_Waiting.Count > 0)
			{
				AnimationClip next = ClipFor(m_Waiting[0]);
				m_Waiting.RemoveAt(0);
				if (next != null) { Enter(next); }
			}
		}

		// The clip a state or trigger plays: one the controller plays by that name (its condition met), else
		// the clip of that name, else a blank one for a screen fade's event, else none.
		AnimationClip ClipFor(string name)
		{
			List<AnimationClip> all = runtimeAnimatorController != null ? runtimeAnimatorController.m_Clips : new List<AnimationClip>();
			AnimationClip clip = all.FirstOrDefault(c => c.m_PlayedBy.Any(on => on.Key == name && Holds(on.Value)))
				?? all.FirstOrDefault(c => c.name == name);
			string method = EventFor(name);
			if (clip == null && method != null)
			{
				clip = new AnimationClip();
				clip.name = name;
				clip.m_Length = 0f;
				clip.AddEvent(new AnimationEvent { functionName = method });
			}
			return clip;
		}

		bool Holds(string condition)
		{
			if (condition == null) { return true; }
			int eq = condition.IndexOf('=');
			object value;
			return eq > 0 && m_Parameters.TryGetValue(condition.Substring(0, eq), out value)
				&& string.Equals(Convert.ToString(value, CultureInfo.InvariantCulture), condition.Substring(eq + 1), StringComparison.OrdinalIgnoreCase);
		}

		void Enter(AnimationClip clip)
		{
			m_Clip = clip;
			m_Time = 0f;
			m_Evaluated = false;
			if (!s_Playing.Contains(this)) { s_Playing.Add(this); }
		}

		// Enabling starts over from the default clip, as Unity does.
		void OnEnable()
		{
			AnimationClip clip = runtimeAnimatorController != null ? runtimeAnimatorController.m_Clips.FirstOrDefault(c => c.m_Default) : null;
			if (clip != null)
			{
				m_Waiting.Clear();
				Enter(clip);
			}
		}

		// Plays the state's clip from its start; a state with none changes nothing.
		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			AnimationClip clip = ClipFor(stateName);
			if (clip != null) { Enter(clip); }
		}

		// Moves to the trigger's clip at once, or when the clip playing ends.
		public void SetTrigger(string name)
		{
			m_Parameters[name] = true;
			AnimationClip clip = ClipFor(name);
			if (clip == null) { return; }
			if (m_Clip == null) { Enter(clip); }
			else { m_Waiting.Add(name); }
		}

		public void SetBool(string name, bool value) { m_Parameters[name] = value; }

		public void SetInteger(string name, int value) { m_Parameters[name] = value; }

		// The controller's states: its clips' names and the names that play them.
		public bool HasState(int layerIndex, int stateID)
		{
			return runtimeAnimatorController != null
				&& runtimeAnimatorController.m_Clips.Any(c => StringToHash(c.name) == stateID || c.m_PlayedBy.Any(on => StringToHash(on.Key) == stateID));
		}
	}
}
