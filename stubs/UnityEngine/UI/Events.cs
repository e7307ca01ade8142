// Engine stand-in (replaces UnityEngine.Events): UnityEvent and UnityAction; the persistent calls a prefab's view sets, then the runtime listeners in the order they were added.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	// A call set in the editor (here, by a view): a method without arguments of the target.
	[Serializable]
	internal class PersistentCall
	{
		public Object Target;
		public string MethodName;

		internal void Invoke()
		{
			if (Target != null)
			{
				Target.GetType().GetMethod(MethodName, Type.EmptyTypes).Invoke(Target, null);
			}
		}
	}

	[Serializable]
	public abstract class UnityEventBase
	{
		// Copied with the event when its object is cloned, the target pointing into the clone.
		[SerializeField]
		internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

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
			m_PersistentCalls.ForEach(c => c.Invoke());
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
			m_PersistentCalls.ForEach(c => c.Invoke());
			foreach (Delegate call in GetCalls())
			{
				((UnityAction<T0>)call)(arg0);
			}
		}
	}
}
