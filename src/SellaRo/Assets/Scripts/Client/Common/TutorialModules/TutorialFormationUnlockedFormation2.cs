/*
 * After the player taps this screen, it queues the TouchFormation3 step, which continues the
 * unlocked-formation walkthrough.
 */
using SellaRo.Assets.Scripts.Client.UI.Screens;

namespace SellaRo.Assets.Scripts.Client.Common.TutorialModules
{
    class TutorialFormationUnlockedFormation2 : TutorialOneScreen
    {
        protected override void OnUserFinished()
        {
            base.OnUserFinished();
            TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.TutorialFormationUnlocked_TouchFormation3);
        }
    }
}
