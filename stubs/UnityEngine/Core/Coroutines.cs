// Engine stand-in (replaces UnityEngine's coroutine scheduler and yield instructions): Coroutine, WaitForSeconds, WaitForEndOfFrame, CustomYieldInstruction, AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;

		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	// A coroutine waits on it while keepWaiting is true (it is an IEnumerator, as in the engine).
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current { get { return null; } }

		public bool MoveNext() { return keepWaiting; }

		public virtual void Reset() { }
	}

	// Base of the engine's asynchronous requests; isDone is computed by each kind of request.
	public class AsyncOperation : YieldInstruction
	{
		/// <summary>
		/// Unity's AsyncOperation also has a completed event, allowSceneActivation and priority.
		/// This stub has only isDone and progress.
		/// </summary>
		internal Func<bool> m_IsDone;
		internal Func<float> m_Progress;

		public bool isDone { get { return m_IsDone == null || m_IsDone(); } }

		public float progress { get { return m_Progress != null ? m_Progress() : (isDone ? 1f : 0f); } }

		// Done at the first frame after the current one.
		internal void CompleteNextFrame()
		{
			int frame = Time.frameCount;
			m_IsDone = () => Time.frameCount > frame;
		}
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal bool m_Done;
		internal Coroutines.Phase m_Phase;
		internal Func<bool> m_Ready;
		internal readonly List<Coroutine> m_Waiters = new List<Coroutine>();

		internal Coroutine() { }
	}

	// The scheduler: a coroutine runs at once up to its first yield, then resumes in the phase its yield asks for.
	internal static class Coroutines
	{
		internal enum Phase
		{
			Normal,
			EndOfFrame,
			Waiting
		}

		static readonly List<Coroutine> s_All = new List<Coroutine>();

		internal static void Clear() { s_All.Clear(); }

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine co = new Coroutine { m_Owner = owner };
			co.m_Stack.Push(routine);
			s_All.Add(co);
			Resume(co);
			return co;
		}

		static void Resume(Coroutine co)
		{
			while (!co.m_Done)
			{
				if (co.m_Stack.Count == 0)
				{
					Finish(co, true);
					return;
				}
				IEnumerator top = co.m_Stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Engine.ReportException(e, co.m_Owner);
					Finish(co, false);
					return;
				}
				if (co.m_Done) { return; }
				if (!moved)
				{
					co.m_Stack.Pop();
					continue;
				}
				object y = top.Current;
				CustomYieldInstruction custom = y as CustomYieldInstruction;
				if (custom != null)
				{
					if (!custom.keepWaiting) { continue; }
					co.m_Phase = Phase.Normal;
					co.m_Ready = () => !custom.keepWaiting;
					return;
				}
				IEnumerator nested = y as IEnumerator;
				if (nested != null)
				{
					co.m_Stack.Push(nested);
					continue;
				}
				Wait(co, y);
				return;
			}
		}

		static void WaitNextFrame(Coroutine co)
		{
			int frame = Time.frameCount;
			co.m_Phase = Phase.Normal;
			co.m_Ready = () => Time.frameCount > frame;
		}

		static void Wait(Coroutine co, object y)
		{
			WaitForSeconds seconds = y as WaitForSeconds;
			Coroutine other = y as Coroutine;
			AsyncOperation async = y as AsyncOperation;
			if (seconds != null)
			{
				double end = Time.s_Time + seconds.m_Seconds;
				co.m_Phase = Phase.Normal;
				co.m_Ready = () => Time.s_Time >= end - 1e-6;
			}
			else if (y is WaitForEndOfFrame)
			{
				int frame = Time.frameCount;
				bool inEndPhase = s_RunningPhase == Phase.EndOfFrame;
				co.m_Phase = Phase.EndOfFrame;
				co.m_Ready = () => !inEndPhase || Time.frameCount > frame;
			}
			else if (other != null && !other.m_Done)
			{
				co.m_Phase = Phase.Waiting;
				co.m_Ready = null;
				other.m_Waiters.Add(co);
			}
			else if (async != null)
			{
				co.m_Phase = Phase.Normal;
				co.m_Ready = () => async.isDone;
			}
			else
			{
				WaitNextFrame(co);
			}
		}

		static Phase s_RunningPhase = Phase.Waiting;

		internal static void Run(Phase phase)
		{
			s_RunningPhase = phase;
			foreach (Coroutine co in s_All.ToArray())
			{
				if (co.m_Done || co.m_Phase != phase) { continue; }
				bool ready;
				try
				{
					ready = co.m_Ready == null || co.m_Ready();
				}
				catch (Exception e)
				{
					Engine.ReportException(e, co.m_Owner);
					Finish(co, false);
					continue;
				}
				if (ready)
				{
					co.m_Ready = null;
					Resume(co);
				}
			}
			s_RunningPhase = Phase.Waiting;
		}

		// A coroutine that waited on this one resumes at once when it ends, next frame when it was stopped.
		static void Finish(Coroutine co, bool completed)
		{
			if (co.m_Done) { return; }
			co.m_Done = true;
			co.m_Stack.Clear();
			s_All.Remove(co);
			Coroutine[] waiters = co.m_Waiters.ToArray();
			co.m_Waiters.Clear();
			foreach (Coroutine w in waiters)
			{
				if (w.m_Done) { continue; }
				if (completed && w.m_Owner != null && !w.m_Owner.m_Destroyed) { Resume(w); }
				else
				{
					WaitNextFrame(w);
				}
			}
		}

		internal static void Stop(MonoBehaviour owner, Coroutine routine)
		{
			if (routine != null && ReferenceEquals(routine.m_Owner, owner)) { Finish(routine, false); }
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (Coroutine co in s_All.ToArray())
			{
				if (ReferenceEquals(co.m_Owner, owner)) { Finish(co, false); }
			}
		}
	}
}
