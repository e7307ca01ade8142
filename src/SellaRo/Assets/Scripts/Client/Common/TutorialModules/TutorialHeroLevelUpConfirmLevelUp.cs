/*
 * On tap, it presses the level-up button of the HeroLevelUpPopup and sets a static flag on
 * HeroLevelUpFinishScreen instead of queueing a next step itself.
 */
using SellaRo.Assets.Scripts.Client.UI.Screens;
using Scripts.Client.UI.BasicControls;

namespace SellaRo.Assets.Scripts.Client.Common.TutorialModules
{
    class TutorialHeroLevelUpConfirmLevelUp : TutorialOneScreen
    {
        protected override void OnUserFinished()
        {
            base.OnUserFinished();
            var popup = ScreenStack.Instance.GetScreen<HeroLevelUpPopup>();
            popup.ButtonLevelUp.onClick.Invoke();
            HeroLevelUpFinishScreen.ShowTutorialAfterClose = true;
        }
    }
}
