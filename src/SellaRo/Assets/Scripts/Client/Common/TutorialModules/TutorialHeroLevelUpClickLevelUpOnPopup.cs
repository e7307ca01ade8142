/*
 * On tap, it fires the level-up button of the HeroDetailsPopup found through the screen stack and
 * asks for the ConfirmLevelUp step with a 0.5 delay.
 */
using Assets.Scripts.Client.UI.BasicControls;
using Assets.Scripts.Client.UI.Screens;
using Scripts.Client.UI.BasicControls;

namespace SellaRo.Assets.Scripts.Client.Common.TutorialModules
{
    class TutorialHeroLevelUpClickLevelUpOnPopup : TutorialOneScreen
    {
        protected override void OnUserFinished()
        {
            base.OnUserFinished();
            var popup = ScreenStack.Instance.GetScreen<HeroDetailsPopup>();
            popup.LevelUpButton.onClick.Invoke();
            TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.TutorialHeroLevelUp_ConfirmLevelUp,
                0.5f);
        }
    }
}
