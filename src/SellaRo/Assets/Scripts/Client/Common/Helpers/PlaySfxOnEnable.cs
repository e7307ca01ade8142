/*
 * Plays the named sound through the shared SFX player every time the object or component is
 * enabled, not only the first time.
 */
using SellaRo.Assets.Scripts.Client.Audio;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.Common.Helpers
{
    class PlaySfxOnEnable : MonoBehaviour
    {
        public string ClipName;
        public float VolumeScale = 1f;
        public bool ScaleDownVolumeWhenConflict;

        void OnEnable()
        {
            SFXPlayer.Instance.PlayOneShot(ClipName, VolumeScale, ScaleDownVolumeWhenConflict);
        }
    }
}
