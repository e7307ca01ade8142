/*
 * A popup with a second button. The button pressed decides the event raised after fade-out. The
 * extra button raises ExtraButtonClicked, and the normal close raises the base Close event, never
 * both.
 */
using System;
using Scripts.Client.UI.BasicControls;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    [ScreenLogic.AssetBundleAttribute("UICommon")]
    class PopupOneExtraButton : Popup
    {
        public string ExtraButtonText;
        public Button ExtraButton;
        public TMP_Text TheButtonTextBox;

        public event Action ExtraButtonClicked;

        /// <summary>
        /// Set before removal so that OnAfterFadeout can tell which button closed the popup.
        /// </summary>
        private bool _extraButtonClicked;

        protected override void Start()
        {
            // The base Start fills the title, contents and close button first.
            base.Start();

            TheButtonTextBox.text = ExtraButtonText;
            ExtraButton.onClick.AddListener(OnExtraButtonClicked);
        }

        private void OnExtraButtonClicked()
        {
            _extraButtonClicked = true;
            ScreenStack.Instance.RemoveScreen(this, ScreenFade.FadeoutTypes.None);
        }

        /// <summary>
        /// Replaces the base behaviour, which would always raise Close.
        /// </summary>
        protected override void OnAfterFadeout()
        {
            if (_extraButtonClicked)
            {
                if (ExtraButtonClicked != null)
                {
                    ExtraButtonClicked();
                }
            }
            else
            {
                OnClose();
            }
        }
    }
}
