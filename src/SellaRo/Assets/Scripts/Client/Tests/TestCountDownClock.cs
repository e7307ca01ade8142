/*
 * Test for CountDownClock: Awake sets it to 15 seconds, and each press of A starts a countdown
 * that sets the seconds left once per second.
 */
using System.Collections;
using SellaRo.Assets.Scripts.Client.UI.Common;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.Tests
{
	public class TestCountDownClock : MonoBehaviour
	{
		public CountDownClock Clock;

		private const int TotalSeconds = 15;

		public TestCountDownClock()
		{
			
		}
		
		private void Update () {
		    if (Input.GetKeyDown(KeyCode.A))
		    {
		        StartCoroutine(CountDown(TotalSeconds));
		    }
		}

		private void Awake()
		{
			Clock.TotalSecondsLeft = TotalSeconds;
		}

		private IEnumerator CountDown(int totalSeconds)
		{
			// Counts from 15 down to 0 inclusive, which makes 16 updates.
			for (var i = totalSeconds; i >= 0;i--)
			{
				Clock.SetCurrentSecondsLeft(i);
				yield return new WaitForSeconds(1);
			}
		}
	}
}
