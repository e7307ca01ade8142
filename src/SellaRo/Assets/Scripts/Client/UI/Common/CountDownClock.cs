using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Common
{
    /// <summary>
    /// A turn clock: shows the seconds left as a number and as the filled part of a dial, full at
    /// the total and empty at 0.
    /// </summary>
    public class CountDownClock : MonoBehaviour
    {
        public TMP_Text SecondsText;
        public Image Dial;

        private int _totalSecondsLeft;

        /// <summary>
        /// The length of the count-down; setting it shows the clock full.
        /// </summary>
        public int TotalSecondsLeft
        {
            get { return _totalSecondsLeft; }
            set
            {
                _totalSecondsLeft = Mathf.Max(0, value);
                SetCurrentSecondsLeft(_totalSecondsLeft);
            }
        }

        /// <summary>
        /// Shows the seconds left, kept between 0 and the total.
        /// </summary>
        public void SetCurrentSecondsLeft(int secondsLeft)
        {
            int shown = Mathf.Clamp(secondsLeft, 0, _totalSecondsLeft);
            if (SecondsText != null)
            {
                SecondsText.text = shown.ToString();
            }
            if (Dial != null)
            {
                Dial.fillAmount = _totalSecondsLeft > 0 ? (float)shown / _totalSecondsLeft : 0f;
            }
        }
    }
}
