/*
 * A plain one-screen step: tapping it only closes it, with no follow-up action.
 */
namespace SellaRo.Assets.Scripts.Client.Common.TutorialModules
{
    class TutorialFormationUnlockedUseGuide : TutorialOneScreen
    {
    }
}
