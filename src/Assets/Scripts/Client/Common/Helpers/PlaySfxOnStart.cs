/*
 * Plays the named sound effect through the shared SFX player once, when the object starts,
 * optionally after DelaySecond seconds.
 */
using System.Collections;
using SellaRo.Assets.Scripts.Client.Audio;
using UnityEngine;

namespace Assets.Scripts.Client.Common.Helpers
{
    public class PlaySfxOnStart : MonoBehaviour
    {
        public string ClipName;
        public float VolumeScale = 1f;
        public float DelaySecond;
        public bool ScaleDownVolumeWhenConflict;


        IEnumerator Start()
        {
            // A delay of zero or less plays the sound in the same frame Start runs, without
            // yielding.
            if (DelaySecond > 0)
            {
                yield return new WaitForSeconds(DelaySecond);
            }

            SFXPlayer.Instance.PlayOneShot(ClipName, VolumeScale, ScaleDownVolumeWhenConflict);
        }
    }
}
