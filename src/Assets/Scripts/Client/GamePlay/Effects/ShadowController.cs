using UnityEngine;

namespace Assets.Scripts.Client.GamePlay.Effects
{
	/// <summary>
	/// The shadow of a hero card. It lives outside the card's canvas, so the card can hide its
	/// canvas and shadow separately, and it keeps the offset it started with from the card, so it
	/// follows the card's moves.
	/// </summary>
	public class ShadowController : MonoBehaviour
	{
		/// <summary>
		/// The card casting this shadow; with none, the shadow stays where it is.
		/// </summary>
		public Transform Target;

		private Vector3 _offset;

		void Start()
		{
			if (Target != null)
			{
				_offset = transform.position - Target.position;
			}
		}

		void LateUpdate()
		{
			if (Target != null)
			{
				transform.position = Target.position + _offset;
			}
		}
	}
}
