// Engine stand-in (replaces UnityEngine.Events): UnityEvent and UnityAction; runtime listeners are called in the order they were added.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public abstract class UnityEventBase
	{
		// Runtime listeners are not serialized: a cloned event starts with none, as in Unity.
		[NonSerialized]
		private List<Delegate> m_Calls;

		protected void AddCall(Delegate call)
		{
			if (m_Calls == null)
			{
				m_Calls = new List<Delegate>();
			}
			m_Calls.Add(call);
		}

		// A copy, so listeners added while the event runs take effect on the next Invoke.
		protected Delegate[] GetCalls()
		{
			return m_Calls == null ? new Delegate[0] : m_Calls.ToArray();
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { AddCall(call); }

		public void Invoke()
		{
			foreach (Delegate call in GetCalls())
			{
				((UnityAction)call)();
			}
		}
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { AddCall(call); }

		public void Invoke(T0 arg0)
		{
			foreach (Delegate call in GetCalls())
			{
				((UnityAction<T0>)call)(arg0);
			}
		}
	}
}
