/*
 * Shows a popup where the user picks a profile portrait from hero and monster portraits and saves
 * the choice to the server. Start reads the saved portrait id, builds one control per map entry
 * marked as unlocked or in use, and wires the buttons. Picking a control only changes the pending
 * selection and the preview. Confirm sends that selection, and a successful reply updates the user
 * data, notifies listeners and closes the popup.
 */
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.Common.User;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.UI.Controls;
using SellaRo.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.HttpMessages;
using Scripts.Client.Common;
using Scripts.Client.UI.BasicControls;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
	public class SetUserPortraitPopup : ScreenLogic
	{
		public Button ButtonClose;
		public Button ButtonConfirm;
		public Image UserPortrait;
		public GameObject PortraitsParent;

		/// <summary>
		/// Raised with the new id only after the server accepts the change, not when a portrait is
		/// picked locally.
		/// </summary>
		public Action<int> UserPortraitIdChanged;

		/// <summary>
		/// Pending selection shared by the pick handler and Confirm; it starts as the saved id and
		/// can differ from UserData.PortraitId until a successful reply.
		/// </summary>
		private int _userPortraitId;
		private readonly List<UserPortraitControl> _userPortraitControls = new List<UserPortraitControl>();

		private void Start()
		{
			 _userPortraitId = ClientUserDataManager.Instance.UserData.PortraitId;

			ButtonClose.onClick.AddListener(delegate
			{
				ScreenStack.Instance.RemoveScreen(this);
			});

			ButtonConfirm.onClick.AddListener(OnButtonConfirmClicked);

			UserPortrait.overrideSprite = ResourceManager.LoadAsset<Sprite>("HeroesAndMonsters", UserPortraitCommon.GetUserPortraitName(_userPortraitId, "Odin"));

			foreach (KeyValuePair<int, global::Common.Assets.Scripts.Common.Tuple<string, string>> kvp in UserPortraitCommon.UserHeroPortraitMap)
			{
				// A hero portrait is unlocked once the inventory holds any hero whose occupation
				// name equals Item1 of the map entry.
				bool unlocked = ClientUserDataManager.Instance.UserData.InventoryHeroes.FirstOrDefault(h => h.OccupationName == kvp.Value.Item1) != null;
				bool usedByUser = ClientUserDataManager.Instance.UserData.PortraitId == kvp.Key;

				UserPortraitControl pc = ResourceManager.InstantiatePrefab("Menu", "Screens/SetUserPortraitPopup/PortraitControl", PortraitsParent).GetComponent<UserPortraitControl>();

				pc.Setup(kvp.Key, kvp.Value.Item2, unlocked, usedByUser, OnPortraitUsed);

				_userPortraitControls.Add(pc);
			}

			foreach (KeyValuePair<int, global::Common.Assets.Scripts.Common.Tuple<global::Common.Assets.Scripts.Common.GlobalCommon.CampaignRace, string>> kvp in UserPortraitCommon.MonsterPortraitMap)
			{
				// A monster portrait is unlocked when the campaign race compares greater than or
				// equal to the entry's required race, so this relies on the enum's numeric order.
				bool unlocked = ClientUserDataManager.Instance.UserData.Campaign.Race >= kvp.Value.Item1;

				bool usedByUser = ClientUserDataManager.Instance.UserData.PortraitId == kvp.Key;

				UserPortraitControl pc = ResourceManager.InstantiatePrefab("Menu", "Screens/SetUserPortraitPopup/PortraitControl", PortraitsParent).GetComponent<UserPortraitControl>();

				pc.Setup(kvp.Key, kvp.Value.Item2, unlocked, usedByUser, OnPortraitUsed);

				_userPortraitControls.Add(pc);
			}
		}

		private void OnButtonConfirmClicked()
		{
			// When the pending id still equals the saved one, no request is sent and the popup
			// just closes.
			if (_userPortraitId != ClientUserDataManager.Instance.UserData.PortraitId)
			{
				SetUserPortraitMessage message = new SetUserPortraitMessage(
					new SetUserPortraitMessage.RequestData
					{
						PortraitId = _userPortraitId,
						UserId = ClientUserDataManager.Instance.UserData.UserId
					});

				PendingAction pendingAction = HttpMessageManager.SendHttpMessage(message, OnResponseReceived, OnNetworkError);
				// The loading circle is tied to the pending request while the reply is awaited.
				LoadingCircle.Create("Menu", "Common/Controls/LoadingCircle", pendingAction);
			}
			else
			{
				ScreenStack.Instance.RemoveScreen(this);
			}
		}

		private void OnResponseReceived(SetUserPortraitMessage.ResponseData response)
		{
			// On a false result nothing changes and the popup stays open with the pending
			// selection.
			if (response.Result)
			{
				ClientUserDataManager.Instance.UserData.PortraitId = response.NewPortraitId;

				if (UserPortraitIdChanged != null)
				{
					UserPortraitIdChanged(response.NewPortraitId);
				}

				ScreenStack.Instance.RemoveScreen(this);
			}
		}

		private void OnNetworkError(string error, string errorDetails)
		{
			// The popup stays open afterwards, so Confirm can be pressed again.
			ScreenStack.Instance.PopupNoCloseButton("Network Error!", "OK");
		}

		private void OnPortraitUsed(int portraitId)
		{
			// Looks up the control for the previous pending id, not the saved id, so that its
			// in-use mark is cleared.
			UserPortraitControl previousPortrait = _userPortraitControls.FirstOrDefault(pc => pc.UserPortraitId == _userPortraitId);

			if (previousPortrait != null)
			{
				previousPortrait.NotUsing();
			}

			_userPortraitId = portraitId;
			UserPortrait.overrideSprite = ResourceManager.LoadAsset<Sprite>("HeroesAndMonsters", UserPortraitCommon.GetUserPortraitName(portraitId, "Odin"));
		}
	}
}
