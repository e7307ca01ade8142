/*
 * Skip-turn debuff that shares one frozen particle effect among all Frozen buffs on a unit and
 * toggles the HeroCard's FrozenLayer along with it. For the first Frozen, Awake loads the big
 * prefab on bosses and the normal one otherwise, parents it under this buff and turns FrozenLayer
 * on; later ones reuse that effect. OnRemoved destroys the effect and turns FrozenLayer off only
 * when no Frozen is left. SetValue sets only the turn counters.
 */
using Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs;
using SellaRo.Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs.BuffInterfaces;
using Scripts.Client.Common;
using System.Linq;
using Scripts.Client.GamePlay.Battle;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs
{
    [UnitBuff.LinkToUnitBuff(UnitBuff.AvailableBuffTypes.Frozen)]
    public class Frozen : SkipTurnBuff, IFloatArgumentBuff, IActionDebuff
    {
        private const string PrefabPath = "Common/Prefabs/Buffs/Frozen";
        private const string BigPrefabPath = "Common/Prefabs/Buffs/FrozenBig";

        private GameObject _particleEffect;

        #region Awake, Start, OnRemoved
        private void Awake()
        {
            var unit = GetComponentInParent<BattleUnit>();
            var frozenBuffsOnUnit = unit.GetAllBuffs()
                                       .Where(b => b is Frozen)
                                       .ToArray();
            if (frozenBuffsOnUnit.Any())
            {
                // Later Frozen buffs reuse the first effect, so its size stays whatever was picked
                // for the first one.
                _particleEffect = (frozenBuffsOnUnit.First() as Frozen)._particleEffect;
            }
            else
            {
                var particlePrefab = ResourceManager.LoadAsset<GameObject>("GamePlay", unit.IsBoss ? BigPrefabPath : PrefabPath);
                _particleEffect = Instantiate(particlePrefab);
                _particleEffect.transform.SetParent(gameObject.transform);
                _particleEffect.transform.localPosition = InterfaceConstants.BuffOffset;
                // FrozenLayer is switched on only with the first effect, which pairs with the
                // switch-off in OnRemoved when the last Frozen goes.
                GetComponentInParent<HeroCard>().FrozenLayer.SetActive(true);
            }
        }

        private void Start()
        {
            Unit.GetComponent<HeroCard>().DamageTextController.CreateBuffNotification("Frozen");
        }

        public override void OnRemoved()
        {
            var unit = GetComponentInParent<BattleUnit>();
            // Check remaining frozen buffs count. Don't remove the effect if it is still needed
            var frozenBuffsOnUnitCount = unit.GetAllBuffs()
                                            .Count(b => b is Frozen);
            // The shared effect and FrozenLayer are both torn down only when GetAllBuffs reports
            // zero Frozen buffs at this point; otherwise the remaining ones keep them.
            if (frozenBuffsOnUnitCount == 0)
            {
                Destroy(_particleEffect.gameObject);
                GetComponentInParent<HeroCard>().FrozenLayer.SetActive(false);
            }
            _particleEffect = null;
        }

        #endregion

        #region Properties
        protected override string Description
        {
            get { return "This unit is frozen and can't move or attack"; }
        }

        public override string Name
        {
            get
            {
                return "Frozen";
            }
        }

        public override string BuffIconName
        {
            get { return "Frozen"; }
        }

        #endregion

        #region Interface Implementation
        /// <summary>
        /// The float argument is ignored; only the duration matters.
        /// </summary>
        public void SetValue(float value, int lastTurns)
        {
            TurnsLeft = lastTurns;
            LastTurns = lastTurns;
        }
        #endregion
    }
}
