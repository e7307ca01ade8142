/*
 * On tap, it simulates a click on the hero item in inventory slot 0 of the card selection panel
 * and queues the step aimed at that card's level-up button.
 */
using SellaRo.Assets.Scripts.Client.UI.Controls;
using SellaRo.Assets.Scripts.Client.UI.Screens;

namespace SellaRo.Assets.Scripts.Client.Common.TutorialModules
{
    public class TutorialHeroLevelUpClickOnCard : TutorialOneScreen
    {
        protected override void OnUserFinished()
        {
            base.OnUserFinished();
            var cardSelectionPanel = MainScreen.Instance.GetSubPanel<CardSelectionPanel>(1);
            cardSelectionPanel.InventoryPanel.Slots[0].ItemHero.OnClicked();
            TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.TutorialHeroLevelUp_ClickLevelUpOnCard);
        }
    }
}
