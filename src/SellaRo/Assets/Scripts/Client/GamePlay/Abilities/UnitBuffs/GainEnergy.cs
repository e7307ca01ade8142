/*
 * One-shot buff that, when it starts, raises every BattleAbility of the unit by one step: charge
 * turns for AI units and energy for other units, capped at the ability's maximum. Each changed
 * ability fires the energy-changed event. Then a +1 charge text is shown and Kill is called.
 * SetValue sets only the turn counters.
 */
using System.Linq;
using Assets.Scripts.Client.GamePlay.Abilities;
using Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs;
using SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs.BuffInterfaces;
using Scripts.Client.Common;
using Scripts.Client.GamePlay;
using Scripts.Client.GamePlay.Battle;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs
{
    public class GainEnergy : UnitBuff, IFloatArgumentBuff
    {
        private void Start()
        {
            Debug.LogWarning("Gain Energy Start");
            if (Unit.IsAI)
            {
                foreach (var ability in Unit.Abilities.OfType<BattleAbility>())
                {
                    // Abilities that are already full are skipped, so no event fires for an
                    // unchanged value.
                    if (ability.CurrentChargeTurns == ability.ChargeTurnCount)
                    {
                        continue;
                    }
                    ability.CurrentChargeTurns = Mathf.Min(ability.ChargeTurnCount, ability.CurrentChargeTurns + 1);
                    GamePlayContext.Instance.FireBattleAbilityEnergyChanged(ability, ability.CurrentChargeTurns);
                }
            }
            else
            {
                foreach (var ability in Unit.Abilities.OfType<BattleAbility>())
                {
                    if (ability.CurrentEnergy == ability.RequiredEnergy)
                    {
                        continue;
                    }
                    // Capped at RequiredEnergy: with 3 required and 2 current the result is 3, and
                    // a value already above the cap is pulled down to it.
                    ability.CurrentEnergy = Mathf.Min(ability.RequiredEnergy, ability.CurrentEnergy + 1);
                    GamePlayContext.Instance.FireBattleAbilityEnergyChanged(ability, ability.CurrentEnergy);
                }
            }
            // The text always shows +1, even when every ability was already full.
            Unit.GetComponent<HeroCard>().DamageTextController.CreateEnergyChargeText(1);
            Kill();
        }

        public override void OnRemoved()
        {
            Debug.LogWarning("Gain Energy OnRemoved");
        }

        protected override string Description
        {
            get { return "Gain Energy"; }
        }

        public void SetValue(float value, int lastTurns)
        {
            TurnsLeft = lastTurns;
            LastTurns = lastTurns;
        }
    }
}
