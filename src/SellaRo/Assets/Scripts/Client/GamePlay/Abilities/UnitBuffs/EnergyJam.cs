/*
 * Debuff against energy charge that shares one jam particle effect among all EnergyJam buffs on a
 * unit. Awake reuses an existing EnergyJam's effect or instantiates a new one under this buff's
 * object at the buff offset, choosing the big prefab for boss units. OnRemoved destroys it only
 * once no EnergyJam remains. Start shows an Energy Jam notification, SetValue sets only the turn
 * counters, and SetSortingLayer moves the shared effect's particle renderers to another layer.
 */
using System.Linq;
using Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs;
using SellaRo.Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs.BuffInterfaces;
using Scripts.Client.Common;
using Scripts.Client.GamePlay.Battle;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs
{
    [UnitBuff.LinkToUnitBuff(UnitBuff.AvailableBuffTypes.EnergyJam)]
    class EnergyJam : UnitBuff, IFloatArgumentBuff, IEnergyDebuff
    {
        private const string EffectPrefabPath = "Common/Prefabs/Buffs/EnergyJam";
        private const string EffectBigPrefabPath = "Common/Prefabs/Buffs/EnergyJamBig";
        private GameObject _energyJamEffect;

        #region Awake, Start, OnRemoved
        private void Awake()
        {
            var unit = GetComponentInParent<BattleUnit>();
            var energyJamBuffsOnUnit = unit.GetAllBuffs()
                                          .Where(b => b is EnergyJam)
                                          .ToArray();
            if (energyJamBuffsOnUnit.Any())
            {
                // Later jams borrow the first jam's effect, so the effect keeps the size chosen
                // when the first jam was added.
                _energyJamEffect = (energyJamBuffsOnUnit.First() as EnergyJam)._energyJamEffect;
            }
            else
            {
                GameObject particlePrefab;
                // Boss units get the big variant, and the size is fixed only at creation of the
                // shared effect.
                if (unit.IsBoss)
                {
                    particlePrefab = ResourceManager.LoadAsset<GameObject>("GamePlay", EffectBigPrefabPath);
                }
                else
                {
                    particlePrefab = ResourceManager.LoadAsset<GameObject>("GamePlay", EffectPrefabPath);
                }
                _energyJamEffect = Instantiate(particlePrefab);
                _energyJamEffect.transform.SetParent(gameObject.transform);
                _energyJamEffect.transform.localPosition = InterfaceConstants.BuffOffset;
            }
        }

        private void Start()
        {
            Unit.GetComponent<HeroCard>().DamageTextController.CreateBuffNotification("Energy Jam");
        }

        public override void OnRemoved()
        {
            var unit = GetComponentInParent<BattleUnit>();
            // Check remaining EnergyJam buffs count. Don't remove the effect if it is still needed
            var energyJamBuffsOnUnitCount = unit.GetAllBuffs()
                                                 .Count(b => b is EnergyJam);
            // The shared effect is destroyed only when GetAllBuffs reports no EnergyJam left at
            // this point, so stacked jams keep it alive until the last one goes.
            if (energyJamBuffsOnUnitCount == 0)
            {
                Destroy(_energyJamEffect.gameObject);
            }

            // Cleared either way, so later sorting-layer calls on this instance do nothing.
            _energyJamEffect = null;
        }

        #endregion

        #region Properties
        protected override string Description
        {
            get { return "Can't get energy charge"; }
        }

        public override string Name
        {
            get { return "Energy Jam"; }
        }

        public override string BuffIconName
        {
            get { return "EnergyJam"; }
        }
        #endregion

        #region Interface Implementation
        public void SetValue(float value, int lastTurns)
        {
            TurnsLeft = lastTurns;
            LastTurns = lastTurns;
        }

        /// <summary>
        /// Because the effect object is shared, changing the layer from any jam instance changes it
        /// for all of them.
        /// </summary>
        public override void SetSortingLayer(string sortingLayerName)
        {
            if (_energyJamEffect != null)
            {
                var particlesOnThisUnit = _energyJamEffect.GetComponentsInChildren<ParticleSystem>();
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
