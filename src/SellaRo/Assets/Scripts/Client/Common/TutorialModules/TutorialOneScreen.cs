/*
 * Single-screen tutorial module. One tap on TouchArea sets _finished, and the coroutine returned
 * by Run waits for that flag each frame, then calls OnUserFinished and destroys the GameObject.
 */
using System.Collections;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.Common.TutorialModules
{
    public class TutorialOneScreen : TutorialModule
    {
        public Button TouchArea;

        private bool _finished = false;

        public override PendingAction Run()
        {
            return PendingAction.CreateNew("Tutorial One Screen", DoThings);
        }

        /// <summary>
        /// Subclasses that override Start must call base.Start, or the tap never ends the step.
        /// </summary>
        protected virtual void Start()
        {
            _finished = false;
            TouchArea.onClick.AddListener(delegate { _finished = true; });
        }

        private IEnumerator DoThings()
        {
            while (!_finished)
                yield return null;
            OnUserFinished();
            Destroy(gameObject);
        }

        protected virtual void OnUserFinished()
        {
        }
    }
}
