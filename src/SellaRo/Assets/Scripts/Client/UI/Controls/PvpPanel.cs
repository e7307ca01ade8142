/*
 * A main-screen sub-panel for PvP whose focus-gained and focus-lost hooks do nothing.
 */
using static SellaRo.Assets.Scripts.Client.UI.Screens.MainScreen;

namespace SellaRo.Assets.Scripts.Client.UI.Controls
{
    public class PvpPanel : SubPanel
    {
        public override void GettingFocus()
        {
        }

        public override void LostFocus()
        {
        }
    }
}
