using System;
using Assets.Scripts.Client.Common;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.BasicControls
{
	/// <summary>
	/// An on/off switch: a tap on its touch area flips it, and its handle slides to the side of
	/// the new state.
	/// </summary>
	public class SlideToggle : MonoBehaviour
	{
		[SerializeField]
		private Button TouchArea;

		public RectTransform Handle;
		public Vector2 HandleOffPosition;
		public Vector2 HandleOnPosition;
		public float SlideDuration = 0.15f;

		[SerializeField]
		private bool _isOn;

		/// <summary>
		/// Raised with the new state each time it changes.
		/// </summary>
		public event Action<bool> OnValueChanged;

		public bool IsOn
		{
			get { return _isOn; }
			set
			{
				if (_isOn == value)
				{
					return;
				}
				_isOn = value;
				SlideHandle();
				if (OnValueChanged != null)
				{
					OnValueChanged(_isOn);
				}
			}
		}

		void Awake()
		{
			if (Handle != null)
			{
				Handle.anchoredPosition = _isOn ? HandleOnPosition : HandleOffPosition;
			}
		}

		void Start()
		{
			TouchArea.onClick.AddListener(OnTouched);
		}

		void OnTouched()
		{
			IsOn = !IsOn;
		}

		private void SlideHandle()
		{
			if (Handle == null)
			{
				return;
			}
			var from = Handle.anchoredPosition;
			var to = _isOn ? HandleOnPosition : HandleOffPosition;
			// Inactive, the handle is placed at once, since a tween would not run.
			if (!gameObject.activeInHierarchy || SlideDuration <= 0)
			{
				Handle.anchoredPosition = to;
				return;
			}
			ITweenHelper.ValueTo(gameObject, 0f, 1f, SlideDuration, iTween.LoopType.none, iTween.EaseType.easeOutQuad,
				t => Handle.anchoredPosition = Vector2.Lerp(from, to, t),
				() => Handle.anchoredPosition = to);
		}
	}
}
