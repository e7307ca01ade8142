/*
 * A popup asking the user to rate the app. Back just closes it. Rate sends a rating message, opens
 * the store page and closes the popup right away. RatedUs is set only when the server's response
 * arrives.
 */
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.Common.User;
using Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Common.HttpMessages;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
	public class RateAppPopup : ScreenLogic
	{
		public Button ButtonBack;
		public Button ButtonRateApp;

		private void Start()
		{
			this.ButtonBack.onClick.AddListener(
				() => { ScreenStack.Instance.RemoveScreen(this); }
			);

			this.ButtonRateApp.onClick.AddListener(OnRateAppClicked);
		}

		private void OnRateAppClicked()
		{
			// The message is sent first, and the store page opens and the popup closes without
			// waiting for the response.
			HttpMessageManager.SendHttpMessage(new RateTheAppMessage(new RateTheAppMessage.RequestData { UserId = ClientUserDataManager.Instance.UserData.UserId }), OnRateAppFinished);

            Application.OpenURL("http://play.google.com/store/apps/details?id=net.example.puzzlegame");
            ScreenStack.Instance.RemoveScreen(this);
		}

		private void OnRateAppFinished(RateTheAppMessage.ResponseData response)
		{
			// Runs only on a response, and it may run after this popup has already been removed.
			ClientUserDataManager.Instance.UserData.RatedUs = true;
		}
	}
}
