/*
 * On tap, it fires the upgrade-tier button of the HeroDetailsPopup from the screen stack and
 * queues the ConfirmTierUp step with a 0.5 delay.
 */
using Assets.Scripts.Client.UI.BasicControls;
using Assets.Scripts.Client.UI.Screens;
using Scripts.Client.UI.BasicControls;

namespace SellaRo.Assets.Scripts.Client.Common.TutorialModules
{
    public class TutorialHeroTierUpClickUpgradeTierButton : TutorialOneScreen
    {
        protected override void OnUserFinished()
        {
            base.OnUserFinished();
            var popup = ScreenStack.Instance.GetScreen<HeroDetailsPopup>();
            popup.UpgradeTierButton.onClick.Invoke();
            TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.TutorialHeroTierUp_ConfirmTierUp,
                0.5f);
        }
    }
}
