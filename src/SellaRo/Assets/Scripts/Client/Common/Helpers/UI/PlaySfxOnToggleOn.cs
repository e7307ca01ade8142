/*
 * Plays a sound effect when the Toggle on this same object is switched on, and switching it off
 * stays silent.
 */
using SellaRo.Assets.Scripts.Client.Audio;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.Common.Helpers.UI
{    
    class PlaySfxOnToggleOn : MonoBehaviour
    {
        [Range(0f, 1f)]
        public float Volume = 1f;

        public string SfxToPlay = "ButtonClick";

        void Awake()
        {
            var toggle = GetComponent<Toggle>();
            if (toggle != null)
            {
                toggle.onValueChanged.AddListener(this.PlaySfx);
            }
        }

        private void PlaySfx(bool isOn)
        {
            // A null or empty SfxToPlay turns the sound off.
            if (isOn && !string.IsNullOrEmpty(this.SfxToPlay))
            {
                SFXPlayer.Instance.PlayOneShot(this.SfxToPlay, Volume);
            }
        }
    }
}
