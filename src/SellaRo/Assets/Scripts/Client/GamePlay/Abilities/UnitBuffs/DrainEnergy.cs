/*
 * One-shot debuff that drains ability charge from a unit as soon as it starts and then calls Kill.
 * SetValue maps the float level to drain amounts, so it must run before Start; otherwise both
 * amounts stay zero and nothing is drained. In Start, AI units lose charge turns and other units
 * lose energy on every BattleAbility, each clamped at zero and announced through the
 * energy-changed event, followed by a negative charge text and a sound.
 */
using System;
using Assets.Scripts.Client.GamePlay.Abilities;
using Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs;
using SellaRo.Assets.Scripts.Client.Audio;
using SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs.BuffInterfaces;
using Scripts.Client.Common;
using Scripts.Client.GamePlay;
using Scripts.Client.GamePlay.Battle;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs
{
    [UnitBuff.LinkToUnitBuff(UnitBuff.AvailableBuffTypes.DrainEnergy)]
    public class DrainEnergy : UnitBuff, IFloatArgumentBuff, IEnergyDebuff
    {
        private int _level;

        private int _drainTurnChargeCount;

        private int _drainAbilityEnergy;

        private void Start()
        {
            Debug.LogWarning("Drain Energy Start");
            if (Unit.IsAI)
            {
                foreach (var ability in Unit.Abilities.OfType<BattleAbility>())
                {
                    // Clamped at zero: an ability with 1 charge turn drained by 4 at level 3 ends
                    // at 0, not -3.
                    ability.CurrentChargeTurns = Mathf.Max(0, ability.CurrentChargeTurns - _drainTurnChargeCount);
                    GamePlayContext.Instance.FireBattleAbilityEnergyChanged(ability, ability.CurrentChargeTurns);
                }
            }
            else
            {
                foreach (var ability in Unit.Abilities.OfType<BattleAbility>())
                {
                    ability.CurrentEnergy = Mathf.Max(0, ability.CurrentEnergy - _drainAbilityEnergy);
                    GamePlayContext.Instance.FireBattleAbilityEnergyChanged(ability, ability.CurrentEnergy);
                }
            }

            if (Unit.IsAI)
            {
                // The text shows the full drain amount, not what was actually removed after
                // clamping.
                Unit.GetComponent<HeroCard>().DamageTextController.CreateEnergyChargeText(-_drainTurnChargeCount);
            }
            else
            {
                Unit.GetComponent<HeroCard>().DamageTextController.CreateEnergyChargeText(-_drainAbilityEnergy);
            }
            SFXPlayer.Instance.PlayOneShot(SFXPlayer.SfxGroup.GamePlayAbilities, "EnergyDrained", 1, false);
            // The drain sits in Start, which Unity runs once per component, so it is applied a
            // single time regardless of the turn counts.
            Kill();
        }

        public override void OnRemoved()
        {
            Debug.LogWarning("Drain Energy OnRemoved");
        }

        protected override string Description
        {
            get { return "Drain Energy " + _level; }
        }

        public void SetValue(float value, int lastTurns)
        {
            TurnsLeft = lastTurns;
            LastTurns = lastTurns;
            _level = (int) value;
            // Level 1 drains 1 charge turn or 1 energy, level 2 drains 2 or 3, level 3 drains 4 or
            // 6. Any other level throws; for example, a value of 0.5 truncates to 0 and throws.
            switch (_level)
            {
                case 1:
                    _drainTurnChargeCount = 1;
                    _drainAbilityEnergy = 1;
                    break;
                case 2:
                    _drainTurnChargeCount = 2;
                    _drainAbilityEnergy = 3;
                    break;
                case 3:
                    _drainTurnChargeCount = 4;
                    _drainAbilityEnergy = 6;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
