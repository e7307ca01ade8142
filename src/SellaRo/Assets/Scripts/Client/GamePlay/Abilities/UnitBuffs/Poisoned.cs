/*
 * Wood damage-over-time debuff that spreads a total damage amount over its turns as an integer
 * per-turn amount. Every Poisoned buff on a unit shares one particle effect and the HeroCard's
 * PoisonedLayer. When Awake finds another Poisoned among the unit's buffs, it reuses that buff's
 * effect reference. Otherwise it creates the effect and turns the layer on. OnRemoved destroys the
 * effect and hides the layer only when GetAllBuffs reports no Poisoned left; in every case it
 * drops this instance's reference.
 */
namespace SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs
{
    using System.Linq;

    using global::Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs;

    using global::Scripts.Client.Common;
    using global::Scripts.Client.GamePlay.Battle;

    using global::Common.Assets.Scripts.Common;

    using UnityEngine;

    using SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs.BuffInterfaces;
    using SellaRo.Assets.Scripts.Client.Common;

    using GemElement = global::Common.Assets.Scripts.Common.GlobalCommon.GemElement;

    [UnitBuff.LinkToUnitBuff(UnitBuff.AvailableBuffTypes.Poisoned)] public class Poisoned : UnitBuff, 
                                                                         IInflictDamageEachTurnBeforeActionBuff,
                                                                         IFloatArgumentBuff,
                                                                         IDamageDebuff
    {
        private const string EffectPrefabPath = "Common/Prefabs/Buffs/Poisoned";

        /// <summary>
        /// May point to an effect created by another Poisoned buff on the same unit.
        /// </summary>
        private GameObject _effect;

        /// <summary>
        /// Per-turn damage, computed once in SetValue.
        /// </summary>
        private int _damageEachTurn;

        public override void OnRemoved()
        {
            var unit = GetComponentInParent<BattleUnit>();
            // The shared effect and layer are torn down only when no Poisoned buff remains.
            // Otherwise another poison still uses them.
            if (unit.GetAllBuffs().Count(b => b is Poisoned) == 0)
            {
                
                GetComponentInParent<HeroCard>().PoisonedLayer.SetActive(false);

                Destroy(_effect.gameObject);
            }
            // Cleared in both branches, so this instance no longer references the shared effect.
            _effect = null;
        }

        protected override string Description
        {
            get
            {
                // With DamageEachTurn 3 this reads "Dealt 3 Wood damage each turn before action."
                return string.Format("Dealt {0} Wood damage each turn before action.", DamageEachTurn);
            }
        }

        public override string BuffIconName
        {
            get
            {
                return "Poisoned";
            }
        }

        public override string Name
        {
            get
            {
                return "Poisoned";
            }
        }

        public int DamageEachTurn
        {
            get
            {
                return _damageEachTurn;
            }
        }
        public GemElement GemElement
        {
            get
            {
                return GemElement.Wood;
            }
        }

        private void Awake()
        {
            var unit = GetComponentInParent<BattleUnit>();
            // If a poison already exists, this buff borrows its effect and skips both creating the
            // effect and toggling the layer.
            var anotherPoisonedBuff = unit.GetAllBuffs().Where(b => b is Poisoned).ToArray();
            if (anotherPoisonedBuff.Any())
            {
                _effect = (anotherPoisonedBuff.First() as Poisoned)._effect;

                return;
            }

            // Only the first Poisoned buff on a unit reaches this point and creates the effect.
            var effectResource = ResourceManager.LoadAsset<GameObject>("GamePlay", EffectPrefabPath);
            _effect = Instantiate(effectResource);

            _effect.transform.SetParent(gameObject.transform);
            _effect.transform.localPosition = InterfaceConstants.BuffOffset;

            GetComponentInParent<HeroCard>().PoisonedLayer.SetActive(true);
        }

        private void Start()
        {
            // Shows the "Poisoned" notification on the unit's card.
            Unit.GetComponent<HeroCard>().DamageTextController.CreateBuffNotification("Poisoned");
        }

        public void SetValue(float value, int lastTurns)
        {
            TurnsLeft = lastTurns;
            LastTurns = lastTurns;
            int totalDamage = (int)value;
            // The total is truncated, then divided with integer division and floored at 1. Value
            // 10.8 over 3 turns gives 10/3 = 3 per turn. Value 2 over 3 turns gives 0, raised to
            // 1. Permanent -1 gives a negative quotient, also raised to 1. lastTurns 0 kills the
            // buff first and then throws on division by zero.
            _damageEachTurn = Mathf.Max(1, totalDamage / lastTurns);
        }

        /// <summary>
        /// Only the instance holding a non-null effect reference updates the particle renderers.
        /// </summary>
        public override void SetSortingLayer(string sortingLayerName)
        {
            if (_effect != null)
            {
                foreach (var particleSystem in _effect.GetComponentsInChildren<ParticleSystem>())
                {
                    var particleRenderer = particleSystem.GetComponent<Renderer>();
                    particleRenderer.sortingLayerName = sortingLayerName;
                }
            }
        }
    }
}
