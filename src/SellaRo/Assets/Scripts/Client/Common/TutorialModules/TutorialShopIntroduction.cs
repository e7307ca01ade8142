/*
 * On tap, it moves the shop walkthrough on by queueing the step that buys a hero pack.
 */
using SellaRo.Assets.Scripts.Client.UI.Screens;

namespace SellaRo.Assets.Scripts.Client.Common.TutorialModules
{
    public class TutorialShopIntroduction : TutorialOneScreen
    {
        protected override void OnUserFinished()
        {
            base.OnUserFinished();
            TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.TutorialShop_BuyHeroPack);
        }
    }
}
