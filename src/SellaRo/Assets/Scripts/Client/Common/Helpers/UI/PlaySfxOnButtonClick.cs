/*
 * Plays a sound effect, ButtonClick by default, at the chosen volume whenever the Button on this
 * object or below it is clicked.
 */
using SellaRo.Assets.Scripts.Client.Audio;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.Common.Helpers.UI
{    
    public class PlaySfxOnButtonClick : MonoBehaviour
    {
        [Range(0f, 1f)]
        public float Volume = 1f;

        public string SfxToPlay = "ButtonClick";

        void Awake()
        {
            // Only one Button is hooked: the first found on this object or its active children.
            // With none, nothing is played.
            var button = GetComponentInChildren<Button>();
            if (button != null)
            {
                button.onClick.AddListener(this.PlaySfx);
            }
        }

        private void PlaySfx()
        {
            if (!string.IsNullOrEmpty(this.SfxToPlay))
            {
                SFXPlayer.Instance.PlayOneShot(this.SfxToPlay, Volume);
            }
        }
    }
}
