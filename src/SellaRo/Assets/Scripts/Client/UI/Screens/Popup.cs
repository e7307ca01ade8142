/*
 * A generic popup that shows an optional title, a message and a close button. It raises
 * AfterFadein when it has faded in and Close once it has faded out after closing. Title, Contents
 * and CloseText are read only in Start, so callers must set them before Start runs.
 */
using System;
using Scripts.Client.UI.BasicControls;
using SmartLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    [ScreenLogic.AssetBundleAttribute("UICommon")]
    public class Popup : ScreenLogic
    {
        public TMP_Text TitleTextBox;
        public TMP_Text ContentTextBox;
        public Button ButtonClose;
        public TMP_Text ButtonCloseText;

        /// <summary>
        /// An empty or null title hides the title box altogether.
        /// </summary>
        public string Title = string.Empty;
        public string Contents = "Contents";
        public string CloseText = "OK";

        public event Action Close;
        public event Action AfterFadein;

        /// <summary>
        /// Blocks repeat clicks so RemoveScreen is requested only once.
        /// </summary>
        private bool _closing = false;

        protected virtual void Start()
        {
            if (string.IsNullOrEmpty(this.Title))
            {
                this.TitleTextBox.gameObject.SetActive(false);
            }
            else
            {
                this.TitleTextBox.gameObject.SetActive(true);
                this.TitleTextBox.text = this.Title;
            }

            this.ContentTextBox.text = this.Contents;

            // The close button's label is optional in the prefab, so a missing text box is
            // skipped.
            if (this.ButtonCloseText != null)
            {
                this.ButtonCloseText.text = this.CloseText;
            }

            ButtonClose.onClick.AddListener(OnCloseClicked);
        }

        private void OnCloseClicked()
        {
            if (_closing)
            {
                return;
            }

            _closing = true;
            ScreenStack.Instance.RemoveScreen(this, ScreenFade.FadeoutTypes.None);
        }

        protected override void OnAfterFadein()
        {
            if (AfterFadein != null)
            {
                AfterFadein();
            }
        }

        /// <summary>
        /// Close waits until the fade-out finishes. Subclasses override this to raise a different
        /// event.
        /// </summary>
        protected override void OnAfterFadeout()
        {
            OnClose();
        }

        protected virtual void OnClose()
        {
            if (Close != null)
            {
                Close();
            }
        }
    }
}
