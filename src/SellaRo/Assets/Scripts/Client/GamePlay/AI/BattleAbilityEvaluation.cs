/*
 * Scores one candidate ability use for the battle AI and orders candidates against each other.
 * Compare returns a positive value when the first evaluation is preferred and a negative one when
 * the second is. It checks in turn: the same ability and target, whether the turn continues, kill
 * count, then target power rating or damage efficiency when kills are equal and nonzero, and
 * finally damage weighted by remaining health. GetPowerRating turns a unit's attack, health, speed
 * and ability count into one integer.
 */
using Assets.Scripts.Client.GamePlay.Abilities;
using Scripts.Client.GamePlay.Battle;
using System.Collections.Generic;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.GamePlay.AI
{
    public class BattleAbilityEvaluation
    {
        public enum UseAbilityTendency
        {
            No,         //Strongly do not use this ability
            Maybe,      //Whatever
            Yes,        //Strongly use this ability
        }

        public BattleAbility Ability;
        public BattleUnit Target;
        public int KillEnemyCount;
        public int TotalDamage;
        public int RealDamage;
        public bool IsAbilityCauseDamage = true;
        public bool IsEndTurn = true;
        public UseAbilityTendency Tendency;

        /// <summary>
        /// Bonus multiplier by ability count; keys run from 0 to 6, so a unit with more abilities
        /// makes the lookup throw KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<int, float> AbilityPowerRatingEnhanceMap = new Dictionary<int, float>()
        {
            { 0, 0.0f },
            { 1, 0.1f },
            { 2, 0.2f },
            { 3, 0.35f },
            { 4, 0.55f },
            { 5, 0.8f },
            { 6, 1.1f },
        };

        public static int Compare(BattleAbilityEvaluation first, BattleAbilityEvaluation second)
        {
            if (first.EqualTo(second))
            {
                return 0;
            }
            // An evaluation that does not end the turn beats one that does.
            if (first.IsEndTurn == false && second.IsEndTurn == true)
            {
                return 1;
            }
            if (first.IsEndTurn == true && second.IsEndTurn == false)
            {
                return -1;
            }
            if (first.KillEnemyCount != second.KillEnemyCount)
            {
                return first.KillEnemyCount - second.KillEnemyCount;
            }
            if (first.KillEnemyCount != 0)
            {
                // Both kill the same number of enemies, compare power and real damage rate
                if (first.Target != second.Target)
                {
                    return GetPowerRating(first.Target) - GetPowerRating(second.Target);
                }
                else
                {
                    // For the same target and kill count, the higher share of real to total damage
                    // wins; equal shares return -1.
                    return (float)first.RealDamage / first.TotalDamage > (float)second.RealDamage / second.TotalDamage ? 1 : -1;
                }
            }

            //Compare real damage & total damage
            const float LowHealthRation = 0.5f;
            // The remaining health fraction after real damage is used only when both abilities
            // deal damage; otherwise both fractions are 1 and both weights stay 1.
            float firstTargetHealthRat = (first.IsAbilityCauseDamage && second.IsAbilityCauseDamage) ? 
                                         ((float)Mathf.Max(0, first.Target.CurrentHealth - first.RealDamage)) / first.Target.FinalHealth :
                                         1f;
            float secondTargetHealthRat = (first.IsAbilityCauseDamage && second.IsAbilityCauseDamage) ?
                                          ((float)Mathf.Max(0, second.Target.CurrentHealth - second.RealDamage)) / second.Target.FinalHealth :
                                          1f;
            // A target left at half health or less gives a damage weight between 1 and 2. Example:
            // max health 100, current 100 and real damage 60 give 0.4, so the weight is 1.2 and
            // the weighted damage 72.
            float firstDamageWeight = firstTargetHealthRat <= LowHealthRation ? 2 - 2 * firstTargetHealthRat : 1;
            float secondDamageWeight = secondTargetHealthRat <= LowHealthRation ? 2 - 2 * secondTargetHealthRat : 1;

            if (first.RealDamage != second.RealDamage)
            {
                // The branch is entered on differing raw damage, but the result is the weighted
                // difference truncated to int.
                return (int)(first.RealDamage * firstDamageWeight - second.RealDamage * secondDamageWeight);
            }

            if (first.TotalDamage != second.TotalDamage)
            {
                // Negated, so when real damage is equal the smaller weighted total damage is
                // preferred.
                return -(int)(first.TotalDamage * firstDamageWeight - second.TotalDamage * secondDamageWeight);
            }

            // The last tie-break: the lower remaining health fraction wins.
            return firstTargetHealthRat < secondTargetHealthRat ? 1 : -1;
        }

        public static int GetPowerRating(BattleUnit target)
        {
            // Example: MajorAttack 8, FinalHealth 250 and Speed 30 give 100+100+100 = 300; with
            // two abilities that becomes (int)(300 * 1.2) = 360.
            float baseRate = target.MajorAttack * 100f / 8f + target.FinalHealth * 100f / 250f + target.Speed * 100f / 30f;
            int abilityCount = target.Abilities.Count;
            return (int)(baseRate * (1 + AbilityPowerRatingEnhanceMap[abilityCount]));
        }

        private bool EqualTo(BattleAbilityEvaluation other)
        {
            return Ability == other.Ability && Target == other.Target;
        }
    }
}
