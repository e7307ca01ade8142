/*
 * Exercises the Tech.Flow coroutine types. Start builds a Barrier holding two timed coroutines and
 * a third coroutine set to resume after that barrier. Update steps every transient once per frame.
 * The log lines show the order in which each piece starts, continues and ends.
 */
using System.Collections;
using UnityEngine;
using Tech.Flow;

namespace Client.Tests
{
	public class TransientTest : MonoBehaviour 
	{
		void Start()
		{
			TestBarrier();
		}

		void Update()
		{
			// Advances all Tech.Flow transients once per frame.
			Transient.StepAll();
		}

		private void TestBarrier()
		{
			Barrier barrier = new Barrier("Barrier");
			// Both timed coroutines join the barrier through its += operator. Coro is then tied to
			// the barrier with ResumeAfter.
			barrier += new Coroutine("Barrier 3 Seconds", Barrier3Seconds);
			barrier += new Coroutine("Barrier 5 Seconds", Barrier5Seconds);

			Coroutine coro = new Coroutine("Coro", Coro);
			coro.ResumeAfter(barrier);
		}

		private void TestCoroutines()
		{
			Coroutine coro1 = new Coroutine("Coroutine 1", Coro1);

			// Each lifecycle event of the coroutine logs a line, so its state changes show up in
			// the console.
			coro1.OnDeleted += (t) => Debug.Log("Coroutine 1 deleted.");
			coro1.OnResumed += (t) => Debug.Log("Coroutine 1 resumed.");
			coro1.OnStopped += (t) => Debug.Log("Coroutine 1 stopped.");
			coro1.OnSuspended += (t) => Debug.Log("Coroutine 1 suspended.");
		}

		IEnumerator Barrier3Seconds()
		{
			Debug.Log("Barrier 3 seconds starts");

			// The yielded float is the pause that the log text describes as seconds.
			yield return 3f;

			Debug.Log("Barrier 3 seconds ends");
		}

		IEnumerator Barrier5Seconds()
		{
			Debug.Log("Barrier 5 seconds starts");

			yield return 5f;

			Debug.Log("Barrier 5 seconds ends");
		}

		IEnumerator Coro()
		{
			Debug.Log("Coro starts");

			yield return null;

			Debug.Log("Coro ends");
		}

		IEnumerator Coro1()
		{
			Debug.Log("Coroutine 1 starts");

			Coroutine coro2 = new Coroutine("Coroutine 2", Coro2);
			
			coro2.OnDeleted += (t) => Debug.Log("Coroutine 2 deleted.");
			coro2.OnResumed += (t) => Debug.Log("Coroutine 2 resumed.");
			coro2.OnStopped += (t) => Debug.Log("Coroutine 2 stopped.");
			coro2.OnSuspended += (t) => Debug.Log("Coroutine 2 suspended.");

			// Yields another Coroutine. The log lines that follow mark where Coroutine 1 continues
			// after it.
			yield return coro2;

			Debug.Log("Coroutine 1 continues");

			yield return null;

			Debug.Log("Coroutine 1 ends");
		}

		IEnumerator Coro2()
		{
			Debug.Log("Coroutine 2 Starts");

			yield return null;

			Debug.Log("Coroutine 2 continues");

			yield return 5f;

			Debug.Log("Coroutine 2 ends");
		}
	}
}
