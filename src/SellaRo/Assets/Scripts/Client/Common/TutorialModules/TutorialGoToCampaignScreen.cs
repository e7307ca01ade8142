/*
 * On tap, it switches the main screen to the campaign sub-panel at index 0 and queues the step
 * that starts a campaign fight.
 */
using SellaRo.Assets.Scripts.Client.UI.Screens;

namespace SellaRo.Assets.Scripts.Client.Common.TutorialModules
{
    class TutorialGoToCampaignScreen : TutorialOneScreen
    {
        protected override void OnUserFinished()
        {
            base.OnUserFinished();
            MainScreen.Instance.FocusOnSubPanel(0);
            TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.TutorialStartCampaignFight);
        }
    }
}
