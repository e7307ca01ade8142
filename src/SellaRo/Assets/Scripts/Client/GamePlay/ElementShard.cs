/*
 * A board object that listens for gems bursting and reacts when one bursts at its own Column and
 * Row. It then plays a sound, records DeadEnemyIndex in the shared context, raises the
 * shard-captured event and destroys itself. The subscription made in Start is removed in
 * OnDestroy, which also covers destruction for any other reason.
 */
using static Common.Assets.Scripts.Common.GlobalCommon;
using SellaRo.Assets.Scripts.Client.Audio;
using Scripts.Client.GamePlay;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.GamePlay
{
    public class ElementShard : MonoBehaviour
    {
        public int Column;
        public int Row;
        public GemElement Element;
        public int DeadEnemyIndex;

        private void Start()
        {
            Debug.LogWarning("Element shard is created! " + Element + " " + DeadEnemyIndex);
            GamePlayContext.Instance.BurstingGem += OnBurstingGem;
        }

        /// <summary>
        /// The gem's LogicLocation X is compared with Column and its Y with Row. Gems at any other
        /// cell are ignored.
        /// </summary>
        private void OnBurstingGem(Gem gem)
        {
            if (gem.LogicLocation.X != Column
                || gem.LogicLocation.Y != Row)
            {
                return;
            }
            SFXPlayer.Instance.PlayOneShot(SFXPlayer.SfxGroup.UI, "GetShard");
            GamePlayContext.Instance.BurstedElementShards.Add(DeadEnemyIndex);
            GamePlayContext.Instance.FireElementShardCapturedEvent(Element, Column, Row);
            Destroy(gameObject);
        }

        private void OnDestroy()
        {
            // Checked because the context may already be gone when this object is destroyed, for
            // example during teardown. Unsubscribing from a null instance would throw.
            if (GamePlayContext.Instance != null)
            {
                GamePlayContext.Instance.BurstingGem -= OnBurstingGem;
            }
        }
    }
}
