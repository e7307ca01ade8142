/*
 * Computes the damage an AI-controlled unit deals in one attack. The damage is the attack value
 * for its major element, times the configured average gem burst, times a random multiplier between
 * the AI min and max settings, and it is doubled on a critical hit. Two cheat switches override
 * the damage for units outside my team formation. GetEstimateDamage uses the same formula with the
 * multiplier fixed at the range midpoint and no critical roll.
 */
using Assets.Scripts.Client.Common.Helpers;
using Common.Assets.Scripts.Common;
using Scripts.Client.Common;
using System.Linq;
using UnityEngine;

namespace Scripts.Client.GamePlay.Battle
{
    public class AIDamageCalculator
    {
        public static float GetDamage(BattleUnit unit, out bool isCritical)
        {
            isCritical = false;
            // Mathf.Lerp clamps the random value to 0..1, so the multiplier stays inside the
            // min/max range; for example, min 0.8, max 1.2 and a roll of 0.5 give 1.0.
            var finalMultiplier = Mathf.Lerp(
                BattleSettings.Instance.AIMinDamageMultiplier,
                BattleSettings.Instance.AIMaxDamageMultiplier,
                global::Common.Assets.Scripts.Common.Random.NextFloat()
                );
            var baseDamage = 
                unit.GetFinalAttackValue(unit.MajorElement)
                * BattleSettings.Instance.AIAverageGemBurst
                * finalMultiplier;
            var isMyTeamUnit = GamePlayContext.Instance.MyTeamFormation.HasUnit(unit);

            if (CheatManager.Instance.EnemyFixed1Damage && !isMyTeamUnit)
            {
                // Returning here skips the critical roll, so isCritical stays false.
                return 1;
            }

            var criticalChance = BattleUnit.CalculateFinalCriticalHitChance(unit.CriticalHitChance, unit.GetAllBuffs().ToList(), unit.AvailableAbilities);
            var isCriticalHit = global::Common.Assets.Scripts.Common.Random.IsTrigger(criticalChance);

            if (isCriticalHit)
            {
                Debug.LogWarning($"Critical Hit! Damage {baseDamage} --> {2 * baseDamage}");
                baseDamage *= 2;
            }

            isCritical = isCriticalHit;
            return CheatManager.Instance.Enemy100XDamage && !isMyTeamUnit 
                ? 100 * baseDamage 
                : baseDamage;
        }

        public static float GetEstimateDamage(BattleUnit unit)
        {
            var baseDamage = unit.GetFinalAttackValue(unit.MajorElement)
                             * BattleSettings.Instance.AIAverageGemBurst
                             * (BattleSettings.Instance.AIMinDamageMultiplier + BattleSettings.Instance.AIMaxDamageMultiplier)/2;
            return baseDamage;
        }
        
    }
}
