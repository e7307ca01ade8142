/*
 * Buttons switch Screen.sleepTimeout between the device's system setting and never sleeping.
 */
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.Tests
{
	public class TestSleepTimeout : MonoBehaviour 
	{
		void OnGUI()
		{
			if(GUILayout.Button("Set timeout to system value"))
			{
				Screen.sleepTimeout = SleepTimeout.SystemSetting;
			}
			if(GUILayout.Button("Set timeout to never"))
			{
				Screen.sleepTimeout = SleepTimeout.NeverSleep;
			}
		}
	}
}
