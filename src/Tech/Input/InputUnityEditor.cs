using UnityEngine;

namespace Tech.Input
{
	/// <summary>
	/// Represents a manager that can check for user input.
	/// </summary>
	public class InputUnityEditor : MonoBehaviour, IInput
	{		

		/// <summary>
		/// Button 0 is the left mouse button; it stands in for the single touch this interface
		/// reports.
		/// </summary>
		public bool IsTouchStart()
		{
			return UnityEngine.Input.GetMouseButtonDown(0);
		}

		public bool IsTouching()
		{
			return UnityEngine.Input.GetMouseButton(0);
		}

		public bool IsTouchRelease()
		{
			return UnityEngine.Input.GetMouseButtonUp(0);
		}

		public Vector3 TouchPosition
		{
			// Pixel coordinates from the bottom-left of the screen, with z always zero, matching
			// touch position conventions.
			get { return UnityEngine.Input.mousePosition; }
		}
	}
}
