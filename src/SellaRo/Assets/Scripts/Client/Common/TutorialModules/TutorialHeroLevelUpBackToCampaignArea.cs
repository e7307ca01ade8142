/*
 * On tap, it returns to the campaign sub-panel at index 0 and asks for the StartNextFight step
 * with a 0.1 delay argument.
 */
using SellaRo.Assets.Scripts.Client.UI.Screens;

namespace SellaRo.Assets.Scripts.Client.Common.TutorialModules
{
    class TutorialHeroLevelUpBackToCampaignArea : TutorialOneScreen
    {
        protected override void OnUserFinished()
        {
            base.OnUserFinished();
            MainScreen.Instance.FocusOnSubPanel(0);
            TutorialManager.Instance.DisplayTutorial(
                TutorialManager.TutorialType.TutorialHeroLevelUp_StartNextFight, 0.1f);
        }
    }
}
