/*
 * Shows a debug screen with tabs, where each toggle in Toggles selects the panel at the same index
 * in Panels and the first panel is shown at start. The second toggle is disabled on any frame with
 * no GamePlayContext instance, and closing the screen clears InGameDebugManager's opened flag.
 */
using Assets.Scripts.Client.GamePlay;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using SellaRo.Assets.Scripts.Client.UI.Common;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Common;
using Scripts.Client.GamePlay;
using Scripts.Client.UI.BasicControls;
using SmartLocalization;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
	class InGameDebugScreen : ScreenLogic
	{
		public List<Toggle> Toggles;
		public List<GameObject> Panels;
		public Button ButtonClose;

		#region Engine methods
		private void Start()
		{
			for(int i = 0; i < Toggles.Count; i++)
			{
				// Copies i so each listener captures its own index. The for-loop variable is
				// shared by every lambda and would hold Toggles.Count by the time they run.
				int index = i;
				Toggles[i].onValueChanged.AddListener((bool isOn) => OnToggleValueChanged(index, isOn));
			}

			ButtonClose.onClick.AddListener(OnButtonCloseClicked);

			// Runs the first toggle's listeners directly, so panel 0 is shown and the others are
			// hidden when the screen opens.
			Toggles[0].onValueChanged.Invoke(true);
		}
		#endregion

		#region Callbacks
		private void OnToggleValueChanged(int toggleIndex, bool isOn)
		{
			// Toggle-off events are ignored; only the toggle being switched on changes which panel
			// is visible.
			if (!isOn)
				return;

			for(int i = 0; i < Panels.Count; i++)
			{
				Panels[i].SetActive(i == toggleIndex);
			}
		}

		private void OnButtonCloseClicked()
		{
			ScreenStack.Instance.RemoveScreen(this, ScreenFade.FadeoutTypes.None);
			InGameDebugManager.Instance.DebugScreenOpened = false;
		}
		#endregion

		private void Update()
		{
			if (GamePlayContext.Instance == null)
				Toggles[1].interactable = false;
		}
	}
}
