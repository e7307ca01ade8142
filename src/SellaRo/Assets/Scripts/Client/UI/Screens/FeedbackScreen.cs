/*
 * Feedback form whose unsent text lives in a static draft, so it survives closing and reopening
 * the screen. Close saves the draft, Clear empties both the field and the draft, and Submit sends
 * the text with the user id while a loading circle is shown.
 */
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.Common.User;
using Common.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Common.HttpMessages;
using Scripts.Client.UI.BasicControls;
using TMPro;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    public class FeedbackScreen : ScreenLogic
    {
        /// <summary>
        /// Static, so the draft is shared by every instance of this screen for as long as the app
        /// runs.
        /// </summary>
        private static string DraftContent = string.Empty;

        public TMP_InputField TextInput;
        public Button ButtonSubmit;
        public Button ButtonClose;
        public Button ButtonClearAllText;
        public int CharacterLimit = 450;

        private void Start()
        {
            ButtonSubmit.onClick.AddListener(OnButtonSubmitClicked);
            ButtonClose.onClick.AddListener(OnButtonCloseClicked);
            ButtonClearAllText.onClick.AddListener(OnButtonClearAllTextClicked);

            TextInput.text = DraftContent; // keep the last uncomplete draft
            TextInput.Select();
            // The limit is applied after the draft is restored.
            TextInput.characterLimit = CharacterLimit;
        }

        private void OnButtonClearAllTextClicked()
        {
            TextInput.text = string.Empty;
            DraftContent = string.Empty;
        }

        private void OnButtonCloseClicked()
        {
            DraftContent = TextInput.text;
            ScreenStack.Instance.RemoveScreen(this);
        }

        private void OnButtonSubmitClicked()
        {
            var message = new SubmitUserFeedbackMessage(new SubmitUserFeedbackMessage.RequestData
            {
                Content = TextInput.text,
                UserId = ClientUserDataManager.Instance.UserData.UserId,
            });

            // On success a thank-you popup appears, and the screen closes only when its OK is
            // pressed. On error the message is shown and the screen stays open.
            var action = HttpMessageManager.SendHttpMessage(message,
                (SubmitUserFeedbackMessage.ResponseData response) =>
                {
                    ScreenStack.Instance.PopupNoCloseButton("Thank you very much for submitting feedback!", "OK",
                        () => ScreenStack.Instance.RemoveScreen(this));
                }, (error, errorDetails) => { ScreenStack.Instance.PopupNoCloseButton(error, "OK"); });

            LoadingCircle.Create("Menu", "Common/Controls/LoadingCircle", action);
        }
    }
}
