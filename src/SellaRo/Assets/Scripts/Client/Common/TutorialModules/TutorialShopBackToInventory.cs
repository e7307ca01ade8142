/*
 * On tap, it only switches the main screen back to sub-panel 1 and chains no further step.
 */
using SellaRo.Assets.Scripts.Client.UI.Screens;

namespace SellaRo.Assets.Scripts.Client.Common.TutorialModules
{
    class TutorialShopBackToInventory : TutorialOneScreen
    {
        protected override void OnUserFinished()
        {
            base.OnUserFinished();
            MainScreen.Instance.FocusOnSubPanel(1);
        }
    }
}
