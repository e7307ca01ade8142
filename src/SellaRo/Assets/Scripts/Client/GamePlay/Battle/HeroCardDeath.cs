/*
 * Plays a hero card's death as a pending action: after a short pause it hides the card, spawns a
 * particle effect at the card's battle start position, and waits out that effect's duration.
 */
using SellaRo.Assets.Scripts.Client.GamePlay.Abilities;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using Scripts.Client.GamePlay.Battle;
using System.Collections;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.GamePlay.Battle
{
    public class HeroCardDeath : PendingAction
    {
        public GameObject ParticleSystemPrefab;
        public HeroCard Card;

        private const float ShortDelay = 0.2f;

        protected override IEnumerator DoThings()
        {
            yield return new WaitForSeconds(ShortDelay);

            Card.SetCanvasVisible(false);
            Card.SetVisible(false);

            GameObject particles = GameObject.Instantiate(ParticleSystemPrefab,
                Card.GetComponent<BattleUnit>().StartPosition,
                Quaternion.identity);

            // Duration comes from the first SpecialEffectArguments on the spawned object or its
            // children, so the coroutine ends only after that stated length.
            float deathDuration = particles.GetComponentInChildren<SpecialEffectArguments>().Duration;

            yield return new WaitForSeconds(deathDuration);
        }
    }

}
