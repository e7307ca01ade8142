using UnityEngine;

namespace Tech.Input
{
	/// <summary>
	/// A source of the player's single touch (or the mouse standing in for it).
	/// </summary>
	public interface IInput
	{
		bool IsTouchStart();

		bool IsTouching();

		Vector3 TouchPosition { get; }
	}
}
