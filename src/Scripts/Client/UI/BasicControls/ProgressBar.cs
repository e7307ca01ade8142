/*
 * Exposes the Slider on the same GameObject as Value; the Slider is fetched in Awake, so Value is
 * usable only after that.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.Client.UI.BasicControls
{
	public class ProgressBar : MonoBehaviour
	{
		private Slider _slider;

        void Start()
        {        
        }

		// Called when the script is first loaded
		void Awake()
		{
			_slider = GetComponent<Slider>();
		}

		public float Value { get{ return _slider.value; } set{ _slider.value = value; } }
	}
}
