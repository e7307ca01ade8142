/*
 * Plays a gem's burst: spawns the explosion prefab from the GamePlay bundle at the gem's position,
 * hides the gem and raises the bursting-gem event. The gem object is destroyed only after Duration
 * seconds, so it still exists while listeners and the effect run.
 */
using System.Collections;
using Scripts.Client.Common;
using Scripts.Client.GamePlay;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.GamePlay.PendingActions
{
    public class GemBurst : PendingAction
    {
        public string ExplosionPrefabPath;
        public float Duration;
        public Gem Gem;

        protected override IEnumerator DoThings()
        {
            var explosionPrefab = ResourceManager.LoadAsset<Object>("GamePlay", this.ExplosionPrefabPath);
            var explosion = (GameObject)GameObject.Instantiate(explosionPrefab);

            explosion.transform.position = this.Gem.transform.position;

            this.Gem.Hide();

            GamePlayContext.Instance.FireBurstingGemEvent(Gem);

            yield return new WaitForSeconds(Duration);

            GameObject.Destroy(this.Gem.gameObject);
        }
    }
}
