/*
 * Pending action that plays one named sound effect through the shared SFX player, optionally after
 * a delay.
 */
using System.Collections;
using SellaRo.Assets.Scripts.Client.Audio;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.GamePlay.PendingActions
{
    public class PlaySFX : PendingAction
    {
        public string ClipName;
        public float DelaySeconds;
        public bool ScaleDownWhenConflict;
        public float VolmeScale = 1f;

        protected override IEnumerator DoThings()
        {
            // A zero or negative delay skips the wait; a positive one waits in scaled game time
            // through WaitForSeconds.
            if (DelaySeconds > 0)
            {
                yield return new WaitForSeconds(DelaySeconds);
            }
            SFXPlayer.Instance.PlayOneShot(ClipName, VolmeScale, ScaleDownWhenConflict);
        }
    }
}
