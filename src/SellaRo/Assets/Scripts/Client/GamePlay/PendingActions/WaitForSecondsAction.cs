/*
 * Pending action that only waits Seconds of scaled game time, three by default, before finishing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.GamePlay.PendingActions
{
    public class WaitForSecondsAction : PendingAction
    {
        public float Seconds = 3.0f;
        
        protected override IEnumerator DoThings()
        {
            yield return new WaitForSeconds(Seconds);
        }

    }
}
