/*
 * Screen logic with no members beyond its ScreenLogic base.
 */
using Scripts.Client.UI.BasicControls;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    public class LanguageScreen: ScreenLogic
    {
        
    }
}
