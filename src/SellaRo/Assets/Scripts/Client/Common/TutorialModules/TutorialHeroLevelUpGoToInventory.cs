/*
 * On tap, it switches to sub-panel 1 and starts the ClickOnCard step of the hero level-up
 * walkthrough, but only if that step was not viewed before.
 */
using SellaRo.Assets.Scripts.Client.UI.Screens;

namespace SellaRo.Assets.Scripts.Client.Common.TutorialModules
{
    public class TutorialHeroLevelUpGoToInventory : TutorialOneScreen
    {
        protected override void OnUserFinished()
        {
            base.OnUserFinished();
            MainScreen.Instance.FocusOnSubPanel(1);
            if (!TutorialManager.Instance.TutorialViewed(
                    TutorialManager.TutorialType.TutorialHeroLevelUp_ClickOnCard))
                TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.TutorialHeroLevelUp_ClickOnCard);
        }
    }
}
