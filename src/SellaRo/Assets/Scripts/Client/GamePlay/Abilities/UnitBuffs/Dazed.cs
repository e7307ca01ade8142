/*
 * Skip-turn debuff that keeps one dazed particle effect per unit, shared by stacked Dazed buffs.
 * Awake reuses the effect of a Dazed buff already on the parent BattleUnit or else instantiates
 * the prefab under this buff's object. OnRemoved destroys it only when no Dazed buff remains on
 * the unit. Start shows a Dazed notification, SetValue sets only the turn counters, and
 * SetSortingLayer moves the shared effect's particle renderers to a new layer.
 */
using System;
using System.Linq;
using Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs;
using SellaRo.Assets.Scripts.Client.Audio;
using SellaRo.Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs.BuffInterfaces;
using Scripts.Client.Common;
using Scripts.Client.GamePlay.Battle;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs
{
    [UnitBuff.LinkToUnitBuff(UnitBuff.AvailableBuffTypes.Dazed)]
    public class Dazed : SkipTurnBuff, IFloatArgumentBuff, IActionDebuff
    {
        private const string PrefabPath = "Common/Prefabs/Buffs/Dazed";

        private GameObject _particleEffect;

        #region Awake, Start, OnRemoved
        private void Awake()
        {
            var unit = GetComponentInParent<BattleUnit>();
            var dazedBuffsOnUnit = unit.GetAllBuffs()
                                       .Where(b => b is Dazed)
                                       .ToArray();
            if (dazedBuffsOnUnit.Any())
            {
                // Reuse the effect object of the existing dazed buff
                _particleEffect = (dazedBuffsOnUnit.First() as Dazed)._particleEffect;
            }
            else
            {
                var particlePrefab = ResourceManager.LoadAsset<GameObject>("GamePlay", PrefabPath);
                _particleEffect = Instantiate(particlePrefab);
                // The effect is parented to the first Dazed buff's object, so later Dazed buffs
                // only hold a reference to an object parented elsewhere.
                _particleEffect.transform.SetParent(gameObject.transform);
                _particleEffect.transform.localPosition = InterfaceConstants.BuffOffset;
            }
        }

        private void Start()
        {
            Unit.GetComponent<HeroCard>().DamageTextController.CreateBuffNotification("Dazed");
        }

        public override void OnRemoved()
        {
            var unit = GetComponentInParent<BattleUnit>();
            // Check remaining dazed buffs count. Don't remove the effect if it is still needed
            var dazedBuffsOnUnitCount = unit.GetAllBuffs()
                                            .Count(b => b is Dazed);
            // The effect is destroyed only when GetAllBuffs reports zero Dazed buffs at this
            // point; any other count leaves it for the buffs still sharing it.
            if (dazedBuffsOnUnitCount == 0)
            {
                Destroy(_particleEffect.gameObject);
            }

            // The reference is cleared either way, so SetSortingLayer on this instance does
            // nothing afterwards.
            _particleEffect = null;
        }

        #endregion

        #region Properties
        protected override string Description
        {
            get { return "This unit is dazed and can't move or attack"; }
        }

        public override string Name
        {
            get { return "Dazed"; }
        }

        public override string BuffIconName
        {
            get { return "Dazed"; }
        }

        #endregion

        #region Interface Implementation
        /// <summary>
        /// The float argument is ignored; Dazed has only a duration, no strength.
        /// </summary>
        public void SetValue(float value, int lastTurns)
        {
            TurnsLeft = lastTurns;
            LastTurns = lastTurns;
        }

        public override void SetSortingLayer(string sortingLayerName)
        {
            if (_particleEffect != null)
            {
                var particlesOnThisUnit = _particleEffect.GetComponentsInChildren<ParticleSystem>();
                foreach (var particle in particlesOnThisUnit)
                {
                    var renderer = particle.GetComponent<Renderer>();
                    renderer.sortingLayerName = sortingLayerName;
                }
            }
        }
        #endregion
    }
}
