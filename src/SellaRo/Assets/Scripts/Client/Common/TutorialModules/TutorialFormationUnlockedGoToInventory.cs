/*
 * On tap, it switches the main screen to sub-panel 1 and then starts the TouchFormation2 step.
 */
using SellaRo.Assets.Scripts.Client.UI.Screens;

namespace SellaRo.Assets.Scripts.Client.Common.TutorialModules
{
    class TutorialFormationUnlockedGoToInventory : TutorialOneScreen
    {
        protected override void OnUserFinished()
        {
            base.OnUserFinished();
            MainScreen.Instance.FocusOnSubPanel(1);
            // The check lets a player who already saw TouchFormation2 reach sub-panel 1 without
            // that step appearing again.
            if (!TutorialManager.Instance.TutorialViewed(
                    TutorialManager.TutorialType.TutorialFormationUnlocked_TouchFormation2))
                TutorialManager.Instance.DisplayTutorial(
                    TutorialManager.TutorialType.TutorialFormationUnlocked_TouchFormation2);
        }
    }
}
