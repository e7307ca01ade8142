/*
 * On tap, it selects the second battle formation toggle on the card selection panel in sub-panel
 * 1, then shows the Formation2 step.
 */
using SellaRo.Assets.Scripts.Client.UI.Controls;
using SellaRo.Assets.Scripts.Client.UI.Screens;

namespace SellaRo.Assets.Scripts.Client.Common.TutorialModules
{
    class TutorialFormationUnlockedTouchFormation2 : TutorialOneScreen
    {
        protected override void OnUserFinished()
        {
            base.OnUserFinished();
            var cardSelectionPanel = MainScreen.Instance.GetSubPanel<CardSelectionPanel>(1);
            cardSelectionPanel.BattleFormationToggles[1].isOn = true;
            // The explicit Invoke makes listeners run even when the toggle was already on, because
            // setting isOn to its current value raises no event.
            cardSelectionPanel.BattleFormationToggles[1].onValueChanged.Invoke(true);
            TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.TutorialFormationUnlocked_Formation2);
        }
    }
}
