/*
 * A gem that, when it bursts, bursts every other gem in its own row. Burst removes the gem from
 * the board's set and spawns the burst prefab for its element and a shock wave. It then hides
 * itself, configures an explosion sound action and fires the bursting event. Next it collects the
 * row targets, adds them as one burst result to the current cascade, marks them as affected, and
 * schedules each target's own Burst after a delay based on its distance. Once all those bursts
 * finish, the gem returns itself to the pool and clears its flags. A burst outside a human
 * player's turn throws.
 */
using SellaRo.Assets.Scripts.Client.GamePlay;
using SellaRo.Assets.Scripts.Client.GamePlay.Battle;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using Scripts.Client.Common;
using Scripts.Client.GamePlay;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.GamePlay.Gems
{
    public class RowDestroyerGem : Gem
    {
        /// <summary>
        /// Hidden and shown together with the gem by Hide and Show.
        /// </summary>
        public GameObject Canvas;

        private Color _originalMainColor;

        /// <summary>
        /// Virtual, so a subclass can spawn a different shock wave prefab.
        /// </summary>
        protected virtual string ShockWavePrefabPath
        {
            get { return "Common/Prefabs/Gems/RowDestroyerShockWave"; }
        }

        public override string ToString()
        {
            return string.Format("Row Destroyer Gem {2}[{0}, {1}]", LogicLocation.X, LogicLocation.Y, Element);
        }

        /// <summary>
        /// Sets the layer on every child MeshRenderer.
        /// </summary>
        protected override void SetSortingLayer(string sortingLayerName)
        {
            var renderers = GetComponentsInChildren<MeshRenderer>();
            foreach (var renderer in renderers)
            {
                renderer.sortingLayerName = sortingLayerName;
            }
        }

        public override void Hide()
        {
            base.Hide();
            Canvas.SetActive(false);
        }

        public override void Show()
        {
            base.Show();
            Canvas.SetActive(true);
        }

        public override void Reset()
        {
            base.Reset();
        }

        public override IEnumerator Burst(int comboCount)
        {
            Board.Gems.Remove(this);

            // Play explosion particle effect.
            GameObject explosion = Instantiate(Board.GemBurstPrefabMap[Element]);
            explosion.transform.position = transform.position;
            explosion.transform.SetParent(Board.transform, true);

            GameObject shockWave = global::Scripts.Client.Common.ResourceManager.InstantiatePrefab("GamePlay", ShockWavePrefabPath, null, transform.position, Quaternion.identity);
            shockWave.transform.SetParent(Board.transform, true);
            Hide();

            // Play explosion sfx.
            PlaySFX explosionSfx = PendingAction.CreateNew<PlaySFX>("Play explosion sfx", null);
            explosionSfx.ClipName = "BombGemExplosion";
            explosionSfx.VolmeScale = 0.5f;
            explosionSfx.ScaleDownWhenConflict = true;
            GamePlayContext.Instance.FireBurstingGemEvent(this);

            // Set the area of effect of the explosion.
            List<Gem> explodedGems = GetExplosionArea();

            // The current turn's controller must be a human controller, and any other controller
            // makes Burst throw.
            IHumanBattleUnitController playerController = GamePlayContext.Instance.TurnManager.CurrentTurn.Controller as IHumanBattleUnitController;
            if (playerController == null)
            {
                throw new UnityException("The gem should never burst when it's not the player's turn!");
            }

            var burstResults = BurstResults.ToBurstResults(explodedGems);

            // Adds to the last list in BurstResultsLists, which is the current cascade. The event
            // receives the number of lists.
            Board.BurstResultsLists.Last().Add(burstResults);
            GamePlayContext.Instance.FireDamageAccumulatedEvent(Board.BurstResultsLists.Count, burstResults);

            // All targets are marked before any of them bursts. Another row destroyer among them
            // then skips these gems, because GetExplosionArea ignores gems that are BeingAffected.
            foreach (var gem in explodedGems)
            {
                gem.BeingAffected = true;
            }

            PendingAction wait = PendingAction.CreateEmpty(null);
            foreach (var gem in explodedGems)
            {
                var distance = Gem.Distance(this, gem);
                WaitForSecondsAction delay = PendingAction.CreateNew<WaitForSecondsAction>(string.Empty, null);
                // The delay grows with distance from this gem. For example, a distance of 3 with
                // an ExplosionIntervalPerSlot of 0.05 waits 0.15 seconds, so the row bursts
                // outward.
                delay.Seconds = distance * GemBoardSettings.Instance.ExplosionIntervalPerSlot;
                PendingAction explosionAction = PendingAction.CreateNewWithGenericArg<int>("Burst Gem", gem.Burst, null,
                    comboCount);
                explosionAction.WaitFor(delay);
                wait.WaitFor(explosionAction);
            }

            // Waits until every scheduled burst has finished before returning this gem to the pool
            // and resetting its flags.
            yield return wait.Coroutine;
            Board.SendGemToPool(this);
            BeingAffected = false;
            PlayerMoved = false;
        }

        /// <summary>
        /// Walks all columns of this gem's row Y, skipping this gem's own cell, empty cells, and
        /// gems already affected or bursting. On a board with eight columns, at most seven gems are
        /// returned.
        /// </summary>
        protected virtual List<Gem> GetExplosionArea()
        {
            var ret = new List<Gem>();

            for (int x = 0; x < Board.Columns; x++)
            {
                int y = LogicLocation.Y;
                if (x == LogicLocation.X && y == LogicLocation.Y)
                    continue;
                var gem = Board[x, y];
                if (gem == null || gem.BeingAffected || gem.Bursting)
                    continue;
                ret.Add(gem);
            }
            return ret;
        }
    }
}
