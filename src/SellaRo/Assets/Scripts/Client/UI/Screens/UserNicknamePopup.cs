/*
 * Asks the user for a nickname and sends it to the server with SetUserNicknameMessage. On success
 * it copies the name into the local user data, raises Finished and closes the popup. Start wires
 * both buttons and caps the input length, and OnAfterFadein puts focus in the field.
 */
using System;
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.Common.User;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.User;
using Scripts.Client.UI.BasicControls;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    public class UserNicknamePopup : ScreenLogic
    {
        public TMP_InputField InputField;
        public Button ButtonOk;
        public Button ButtonClose;
        /// <summary>
        /// Raised only after a successful server response, just before the popup is removed.
        /// </summary>
        public event Action Finished;

        void Start()
        {
            ButtonOk.onClick.AddListener(OnButtonOkClicked);
            ButtonClose.onClick.AddListener(() => ScreenStack.Instance.RemoveScreen(this));
            // Caps typed nickname length at MaxNicknameLength (15) characters in the field.
            InputField.characterLimit = global::Common.Assets.Scripts.Common.GlobalCommon.MaxNicknameLength;
        }

        private void OnButtonOkClicked()
        {
            UserData userData = ClientUserDataManager.Instance.UserData;
            SetUserNicknameMessage setUserNicknameMessage = new SetUserNicknameMessage(new SetUserNicknameMessage.RequestData
            {
                UserId = userData.UserId,
                Nickname = InputField.text
            });

            // Only a response handler is passed here; LoadingCircle tracks the pending request
            // until it completes.
            PendingAction pendingAction = HttpMessageManager.SendHttpMessage(setUserNicknameMessage, response =>
            {
                if (!response.Result)
                {
                    Debug.LogError(response.ErrorMessage);
                    return;
                }
                else
                {
                    // The field's text is read again when the response arrives, not taken from the
                    // request that was sent.
                    ClientUserDataManager.Instance.UserData.PlayerNickname = InputField.text;
                }

                // Finished fires only once the server has accepted the name; on failure the popup
                // stays open.
                if (Finished != null) Finished();
                ScreenStack.Instance.RemoveScreen(this);
            });


            LoadingCircle.Create("Menu", "Common/Controls/LoadingCircle", pendingAction);
        }

        /// <summary>
        /// Focus is set after the fade-in so the caret is active once the popup is visible.
        /// </summary>
        protected override void OnAfterFadein()
        {
            base.OnAfterFadein();
            InputField.Select();
            InputField.ActivateInputField();
        }
    }
}
