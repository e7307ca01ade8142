/*
 * A Screen subclass with a full-area button that raises the Touched action when clicked. SetAlpha
 * fades the Overlay image through SetImageAlpha.
 */
using System;
using SellaRo.Assets.Scripts.Common;
using Scripts.Client.UI.BasicControls;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.BasicControls
{
	public class BlackOverlay : global::Scripts.Client.UI.BasicControls.Screen
	{
		[SerializeField]
		private Button TouchArea;

		public Action Touched;

		public Image Overlay;

		void Start()
		{
			TouchArea.onClick.AddListener(OnTouched);
		}

		void OnTouched()
		{
			// Touched is a plain delegate field, so it is null when nobody has subscribed.
			if (Touched != null)
				Touched();
		}

		public void SetAlpha(float alpha)
		{
			Overlay.SetImageAlpha(alpha);
		}
	}
}
