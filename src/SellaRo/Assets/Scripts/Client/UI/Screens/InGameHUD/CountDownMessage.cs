/*
 * A countdown label that queues a "Clock" sound as a pending action on Start and lets callers set
 * the shown number and its colour.
 */
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Screens.InGameHUD
{
    public class CountDownMessage : MonoBehaviour
    {
        public Text TimeText;

        private void Start()
        {
            var sfx = PendingAction.CreateNew<PlaySFX>("Clock Count Down");
            sfx.ClipName = "Clock";
        }

        public void SetValue(int value)
        {
            this.TimeText.text = value.ToString();
        }

        public void SetColor(Color color)
        {
            TimeText.color = color;
        }
    }
}
