/*
 * On tap, it closes the HeroDetailsPopup by invoking its close button, then asks for the
 * BackToCampaignArea step with a 0.1 delay.
 */
using Assets.Scripts.Client.UI.BasicControls;
using Assets.Scripts.Client.UI.Screens;
using Scripts.Client.UI.BasicControls;

namespace SellaRo.Assets.Scripts.Client.Common.TutorialModules
{
    class TutorialHeroLevelUpClosePopup : TutorialOneScreen
    {
        protected override void OnUserFinished()
        {
            base.OnUserFinished();
            var popup = ScreenStack.Instance.GetScreen<HeroDetailsPopup>();
            popup.ButtonClose.onClick.Invoke();

            TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.TutorialHeroLevelUp_BackToCampaignArea,
                0.1f);
        }
    }
}
