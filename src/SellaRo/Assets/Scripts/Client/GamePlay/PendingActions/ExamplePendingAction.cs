/*
 * Shows a pending action that waits three seconds, runs a nested five-second WaitForSecondsAction
 * and waits on its Coroutine until it ends, then waits three more seconds, about eleven seconds in
 * all.
 */
using System.Collections;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.GamePlay.PendingActions
{
    public class ExamplePendingAction : PendingAction
    {
        protected override IEnumerator DoThings()
        {
            yield return new WaitForSeconds(3f);

            var pending = PendingAction.CreateNew<WaitForSecondsAction>("Wait for 5 seconds");
            pending.Seconds = 5f;
            yield return pending.Coroutine;

            yield return new WaitForSeconds(3f);
        }
    }
}
