/*
 * A popup screen whose only behavior is removing itself from the screen stack when OK is clicked.
 */
using Scripts.Client.UI.BasicControls;
using UnityEngine.UI;
using Scripts.Client.UI.BasicControls;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    public class AllLevelsFinishedPopup : ScreenLogic
    {
        public Button ButtonOk;

        private void Start()
        {
            ButtonOk.onClick.AddListener(() => ScreenStack.Instance.RemoveScreen(this));
        }
    }
}
