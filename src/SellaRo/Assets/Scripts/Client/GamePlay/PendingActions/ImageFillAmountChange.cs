/*
 * Moves an Image's fillAmount toward TargetAmount at Speed per second, snapping to the target once
 * the remaining gap fits in one frame's step.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.GamePlay.PendingActions
{
    public class ImageFillAmountChange : PendingAction
    {
        public float TargetAmount;
        public float Speed;
        public Image TheImage;

        protected override IEnumerator DoThings()
        {
            while (true)
            {
                var deltaTime = Time.deltaTime;
                var currentAmount = TheImage.fillAmount;
                // For example, going from 0.2 to 0.5 at Speed 1 with 0.016 s frames takes about 19
                // frames; with Speed zero it ends only if the fill already equals the target.
                if (Mathf.Abs(currentAmount - TargetAmount) <= deltaTime*Speed)
                {
                    TheImage.fillAmount = TargetAmount;
                    yield break;
                }
                else
                {
                    var direction = TargetAmount > currentAmount ? 1f : -1f;
                    TheImage.fillAmount += direction*deltaTime*Speed;
                    yield return null;
                }
            }
        }
    }
}
