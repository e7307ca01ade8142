/*
 * Turns the inspector-assigned SlideToggle on at start, to check its IsOn setter.
 */
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.Tests
{
	public class TestSlideToggle : MonoBehaviour 
	{
		public SlideToggle Toggle;

		void Start()
		{
			Toggle.IsOn = true;
		}
	}
}
