/*
 * On tap, it switches to sub-panel 1, where the card selection panel sits, and starts the first
 * hero-card allocation step.
 */
using SellaRo.Assets.Scripts.Client.UI.Screens;

namespace SellaRo.Assets.Scripts.Client.Common.TutorialModules
{
    public class TutorialGoToInventoryScreen : TutorialOneScreen
    {
        protected override void OnUserFinished()
        {
            base.OnUserFinished();
            MainScreen.Instance.FocusOnSubPanel(1);
            TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.TutorialAllocateHeroCardStep1);
        }
    }
}
