/*
 * On tap, it presses the info button of the hero item in inventory slot 0 of the card selection
 * panel, then requests the ClickLevelUpOnPopup step with a 0.5 delay.
 */
using SellaRo.Assets.Scripts.Client.UI.Controls;
using SellaRo.Assets.Scripts.Client.UI.Screens;

namespace SellaRo.Assets.Scripts.Client.Common.TutorialModules
{
    class TutorialHeroLevelUpClickLevelUpOnCard : TutorialOneScreen
    {
        protected override void OnUserFinished()
        {
            base.OnUserFinished();
            var cardSelectionPanel = MainScreen.Instance.GetSubPanel<CardSelectionPanel>(1);
            cardSelectionPanel.InventoryPanel.Slots[0].ItemHero.OnButtonInfoClicked();
            TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.TutorialHeroLevelUp_ClickLevelUpOnPopup,
                0.5f);
        }
    }
}
