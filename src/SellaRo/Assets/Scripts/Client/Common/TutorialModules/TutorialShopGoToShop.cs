/*
 * On tap, it switches to the shop sub-panel at index 2 and queues the shop introduction step.
 */
using SellaRo.Assets.Scripts.Client.UI.Screens;

namespace SellaRo.Assets.Scripts.Client.Common.TutorialModules
{
    public class TutorialShopGoToShop : TutorialOneScreen
    {
        protected override void OnUserFinished()
        {
            base.OnUserFinished();
            MainScreen.Instance.FocusOnSubPanel(2);
            TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.TutorialShop_Introduction);
        }
    }
}
