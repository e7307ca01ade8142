/*
 * Shows an offer popup whose close button dismisses it and whose get button dismisses it and then
 * sends the player to the main screen's shop sub-panel with the hero card pack toggle switched on.
 */
using UnityEngine;
using System.Security.Cryptography.X509Certificates;
using UnityEngine.UI;
using SellaRo.Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Client.Common.User;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using Scripts.Client.UI.BasicControls;
using SmartLocalization;
using SellaRo.Assets.Scripts.Client.UI.Controls;
using TMPro;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    public class SpecialOfferScreen : ScreenLogic
    {
        [SerializeField]
        private Button _buttonClose;
        [SerializeField]
        private Button _buttonGet;
        [SerializeField]
        private Image _heroPortrait;
        [SerializeField]
        private TMP_Text _description;
       
        private void Start()
        {
            // Closing removes the screen with no fade and leaves the main screen as it was.
            _buttonClose.onClick.AddListener(() => ScreenStack.Instance.RemoveScreen(this, ScreenFade.FadeoutTypes.None));
            _buttonGet.onClick.AddListener(OnButtonGetClicked);
        }

        private void OnButtonGetClicked()
        {
            ScreenStack.Instance.RemoveScreen(this, ScreenFade.FadeoutTypes.None);
            // Sub-panel index 2 is used both to set the toggle and to focus the panel, so both
            // calls must refer to the same shop panel.
            MainScreen.Instance.GetSubPanel<OnlineShopPanel>(2).HeroCardPackToggle.isOn = true;
            MainScreen.Instance.FocusOnSubPanel(2);
        }
    }
}
