/*
 * Pending action that moves a progress bar's value toward a target at Speed units per second,
 * ending once the value is set exactly to the target.
 */
using System.Collections;
using Scripts.Client.UI.BasicControls;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.GamePlay.PendingActions
{
    public class ProgressBarChange : PendingAction
    {
        public float TargetProgress;
        public float Speed;
        public ProgressBar Bar;

        protected override IEnumerator DoThings()
        {
            while (true)
            {
                var deltaTime = Time.deltaTime;
                var currentProgress = Bar.Value;
                // Snaps when the gap fits within this frame's step: value 0.9, target 1, Speed 2
                // and deltaTime 0.1 give a step of 0.2, so the bar lands on 1.
                if (Mathf.Abs(currentProgress - TargetProgress) <= deltaTime * Speed)
                {
                    Bar.Value = TargetProgress;
                    yield break;
                }
                var sign = TargetProgress > currentProgress ? 1f : -1f;
                Bar.Value += sign * deltaTime * Speed;
                yield return null;
            }
        }

    }
}
