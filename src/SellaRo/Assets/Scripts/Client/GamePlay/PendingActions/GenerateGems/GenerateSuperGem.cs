/*
 * Waits one frame, then asks the gem board to create a super gem at LogicLocation, passing
 * IsCrossLineExplosion through unchanged.
 */
using System.Collections;
using Scripts.Client.GamePlay;

namespace SellaRo.Assets.Scripts.Client.GamePlay.PendingActions.GenerateGems
{
    public class GenerateSuperGem : PendingAction
    {
        public bool IsCrossLineExplosion;
        public GemLocation LogicLocation;

        protected override IEnumerator DoThings()
        {
            yield return null;

            GamePlayContext.Instance.GemBoard.CreateSuperGem(IsCrossLineExplosion, LogicLocation, 1f, 0f);
        }
    }
}
