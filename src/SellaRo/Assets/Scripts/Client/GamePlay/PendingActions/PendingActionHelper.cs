/// <summary>
/// This is designed for other easy way to use PendingActions
/// </summary>

using System.Collections;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.GamePlay.PendingActions
{
    /// <summary>
    /// Lets code yield on a pending action it did not create; the helper object removes itself once
    /// the action finishes.
    /// </summary>
    public class PendingActionHelper : MonoBehaviour
    {
        public PendingAction WaitingFor;
        // This is a helper method that wait for a pending action to complete
        // then destroy itself.
        public IEnumerator DoWaitFor(PendingAction action)
        {
            WaitingFor = action;
            bool wait = true;
            // The handler is added with +=, so the action's own OnFinished callback is kept.
            action.OnFinished += (PendingAction p) => { wait = false; };
            while (wait)
            {
                yield return null;
            }
            
            // Destroy when complete
            Destroy(gameObject);
        }
    }

}
