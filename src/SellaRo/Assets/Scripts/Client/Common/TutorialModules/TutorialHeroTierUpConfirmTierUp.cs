/*
 * Hides its canvas group when it starts and shows it again half a second later; otherwise it works
 * as a plain one-screen step.
 */
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.Common.TutorialModules
{
    public class TutorialHeroTierUpConfirmTierUp : TutorialOneScreen
    {
        [SerializeField]
        private CanvasGroup _parent;

        protected override void Start()
        {
            base.Start();
            _parent.alpha = 0;
            // Invoke finds Display by name, so renaming Display without this string stops the
            // reveal.
            Invoke("Display", 0.5f);
        }

        private void Display()
        {
            _parent.alpha = 1;
        }

        protected override void OnUserFinished()
        {
            base.OnUserFinished();
        }
    }
}
