// Engine stand-in (replaces UnityEngine.Animator): a placeholder controller whose state changes finish at once and, at the end of the frame, fire the animation event the real clip would.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		static readonly List<KeyValuePair<Animator, string>> s_Pending = new List<KeyValuePair<Animator, string>>();

		readonly Dictionary<string, object> m_Parameters = new Dictionary<string, object>();
		readonly HashSet<int> m_States = new HashSet<int>();
		int m_State;

		public float speed { get; set; } = 1f;

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }

		public static int StringToHash(string name)
		{
			unchecked
			{
				int hash = (int)2166136261;
				foreach (char c in name ?? string.Empty) { hash = (hash ^ c) * 16777619; }
				return hash;
			}
		}

		// The method the real clip of that state would call at its end, or null: a name with "Fadein"
		// gives "AfterFadein" and one with "Fadeout" gives "AfterFadeout" (screen fades).
		internal static string EventFor(string name)
		{
			if (name.IndexOf("fadein", StringComparison.OrdinalIgnoreCase) >= 0) { return "AfterFadein"; }
			if (name.IndexOf("fadeout", StringComparison.OrdinalIgnoreCase) >= 0) { return "AfterFadeout"; }
			return null;
		}

		internal static void ResetEvents()
		{
			s_Pending.Clear();
		}

		// At the end of the frame, each change's event goes by SendMessage to an enabled animator's object.
		internal static void FlushEvents()
		{
			while (s_Pending.Count > 0)
			{
				KeyValuePair<Animator, string>[] due = s_Pending.ToArray();
				s_Pending.Clear();
				foreach (KeyValuePair<Animator, string> pair in due)
				{
					Animator a = pair.Key;
					if (a != null && a.isActiveAndEnabled) { a.gameObject.SendMessage(pair.Value, SendMessageOptions.DontRequireReceiver); }
				}
			}
		}

		void Change(string name)
		{
			m_State = StringToHash(name);
			m_States.Add(m_State);
			string method = EventFor(name);
			if (method != null) { s_Pending.Add(new KeyValuePair<Animator, string>(this, method)); }
		}

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { Change(stateName); }

		public void SetTrigger(string name)
		{
			m_Parameters[name] = true;
			Change(name);
		}

		public void SetBool(string name, bool value) { m_Parameters[name] = value; }

		public void SetInteger(string name, int value) { m_Parameters[name] = value; }

		// Known states are those played so far.
		public bool HasState(int layerIndex, int stateID) { return m_States.Contains(stateID); }
	}
}
