using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using Scripts.Client.Common;
using Scripts.Client.GamePlay;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.GamePlay.Gems
{
    /// <summary>
    /// Base for special gems. It records whether the gem was swapped and with which gem.
    /// </summary>
    public abstract class SuperGem : Gem
    {
        [HideInInspector]
        public bool Swapped;
        [HideInInspector]
        public Gem SwappedWith;

        public override void Reset()
        {
            base.Reset();
            Swapped = false;
            SwappedWith = null;
        }

        /// <summary>
        /// The start of every super gem burst (Gem.StartBurst), with the bomb's sound.
        /// </summary>
        protected void StartExplosion(GameObject burstPrefab)
        {
            StartBurst(burstPrefab, "BombGemExplosion", 0.5f);
        }

        /// <summary>
        /// Records the affected gems as one burst result of the current cascade, claims them all,
        /// then bursts each one after a delay that grows with its distance from this gem. Ends
        /// when every one of them has burst.
        /// </summary>
        protected IEnumerator BurstAffectedGems(List<Gem> affectedGems, int comboCount)
        {
            if (affectedGems.Count > 0)
            {
                var burstResults = BurstResults.ToBurstResults(affectedGems);
                Board.BurstResultsLists.Last().Add(burstResults);
                GamePlayContext.Instance.FireDamageAccumulatedEvent(Board.BurstResultsLists.Count, burstResults);
            }

            foreach (var gem in affectedGems)
            {
                gem.BeingAffected = true;
            }

            PendingAction wait = PendingAction.CreateEmpty();
            foreach (var gem in affectedGems)
            {
                WaitForSecondsAction delay = PendingAction.CreateNew<WaitForSecondsAction>(string.Empty);
                delay.Seconds = Distance(this, gem) * GemBoardSettings.Instance.ExplosionIntervalPerSlot;
                PendingAction explosionAction = PendingAction.CreateNewWithGenericArg<int>("Burst Gem", gem.Burst, null, comboCount);
                explosionAction.WaitFor(delay);
                wait.WaitFor(explosionAction);
            }

            yield return wait.Coroutine;
        }
    }

}
