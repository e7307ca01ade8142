/*
 * Confirms an invite reward: the first OK press fires the inventory-refreshed event and closes the
 * screen.
 */
using Assets.Scripts.Client.Common.User;
using Scripts.Client.UI.BasicControls;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    public class FacebookInviteRewardScreen : ScreenLogic
    {
        public Button ButtonOk;

        private bool _clicked;

        private void Start()
        {
            ButtonOk.onClick.AddListener(OnButtonOkClicked);
        }

        private void OnButtonOkClicked()
        {
            // Guards against repeated presses before the screen is removed, so the refresh event
            // fires only once.
            if (_clicked)
            {
                return;
            }
            _clicked = true;

            // Reload screen.
            ClientUserDataManager.Instance.FireUserInventoryDataRefreshedEvent();
            ScreenStack.Instance.RemoveScreen(this);
        }
    }
}
