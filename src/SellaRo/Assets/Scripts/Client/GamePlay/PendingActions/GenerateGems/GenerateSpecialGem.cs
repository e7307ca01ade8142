/*
 * Waits one frame, then asks the gem board to create a special gem of Element at LogicLocation,
 * passing IsColumnDestroyer through unchanged.
 */
using System.Collections;
using Common.Assets.Scripts.Common;
using Scripts.Client.GamePlay;

namespace SellaRo.Assets.Scripts.Client.GamePlay.PendingActions.GenerateGems
{
    public class GenerateSpecialGem : PendingAction
    {
        public bool IsColumnDestroyer;
        public GlobalCommon.GemElement Element;
        public GemLocation LogicLocation;

        protected override IEnumerator DoThings()
        {
            yield return null;

            GamePlayContext.Instance.GemBoard.CreateSpecialGem(IsColumnDestroyer, Element, LogicLocation, 1f,
                0f);
        }
    }
}
