/*
 * Static damage formulas for battle units. GetFinalDamage applies the target's defence percentage
 * to a raw amount. The ability and normal attack methods build raw damage from attack values, buff
 * percentages and the multipliers in BattleSettings. CheckCriticalHit may scale a value by 1.5.
 * The in-game ability and normal attack results apply debug cheat overrides, but only for units in
 * the local team formation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.Common.Helpers;
using Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs;
using SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs.BuffInterfaces;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.PlayerStats;
using Scripts.Client.Common;
using UnityEngine;

namespace Scripts.Client.GamePlay.Battle
{
    public class DamageArbitrator
    {
        private const float CriticalDamageMultiplier = 1.5f;

        //Utility function
        public static int GetFinalDamage(float originalDamage, GlobalCommon.GemElement attackElement, BattleUnit target)
        {

            // Defence is a percentage cut: 30 gives a modifier of 0.7, so 57 raw damage becomes
            // RoundToInt(39.9) = 40. A negative defence gives a modifier above 1 and raises
            // damage, and the result is never below 1.
            int defenceValue = target.GetFinalDefenceValue(attackElement);
            if (defenceValue >= 100)
            {
                throw new UnityException("Defense value should always be less than 100!");
            }

            float modifier = (100 - defenceValue)/100f;
            int finalDamage = Mathf.Max(1, Mathf.RoundToInt(originalDamage*modifier));

            InGameDebugManager.Instance.Append(string.Format("Damage {0} from {1} to {2}", modifier <= 1f ? "reduced" : "increased", originalDamage, finalDamage));
            return finalDamage;
        }

        //This numbered returned from this function is Damage per hit, not final damage
        public static float CalculateAbilityDamage(int finalAttackValue, bool isRangeAttack, float abilityDamageMultiplier, List<UnitBuff> buffs)
        {
            // Buff percentages compound rather than add. Example: attack 200 with multiplier 1.5
            // gives 300; a 20% AbilityBoost and a 10% range buff give 300 * 1.2 * 1.1 = 396. Range
            // buffs count only when isRangeAttack is true.
            float originalDamage = abilityDamageMultiplier * finalAttackValue;

            float rangeBuff = isRangeAttack ? buffs.MyWhere(b => b is IRangeAttackEnhanceBuff).Cast<IRangeAttackEnhanceBuff>().MySum(c => c.EnhancePercentage) : 0f;
            int damageBoost = buffs.MyWhere(b => b is AbilityBoost).Cast<AbilityBoost>().MySum(c => c.BoostPercentage);

            originalDamage = originalDamage*(1 + damageBoost/100f)*(1 + rangeBuff/100f);
            return originalDamage;
        }

        //This damage is the final damage
        public static float CalculateInGameAbilityDamage(BattleUnit unit, bool isRangeAttack, float abilityDamageMultiplier, GlobalCommon.GemElement abilityElement)
        {
            // Uses the unit's attack for the ability's element. The 100x cheat is checked before
            // the fixed-1 cheat, so it wins when both are on.
            float damage = CalculateAbilityDamage(unit.GetFinalAttackValue(abilityElement), isRangeAttack, abilityDamageMultiplier, unit.GetAllBuffs().ToList());
            bool friend = GamePlayContext.Instance.MyTeamFormation.HasUnit(unit);

            return CheatManager.Instance.GamePlay100XDamage && friend ? 100f * damage :
                   CheatManager.Instance.GamePlayFixed1Damage && friend ? 1f : damage;
        }
      
        public static float CalculateNormalAttackDamage(BattleUnit unit, bool isRangeAttack, List<List<BurstResults>> burstResultsLists)
        {
            float rangeBuff = isRangeAttack ? unit.GetAllBuffs().MyWhere(b => b is IRangeAttackEnhanceBuff).Cast<IRangeAttackEnhanceBuff>().MySum(c => c.EnhancePercentage) : 0f;
            int damageBoost = unit.GetAllBuffs().MyWhere(b => b is NormalAttackEnhanceBuff).Cast<NormalAttackEnhanceBuff>().MySum(c => c.Percentage);
            // Unlike ability damage, the normal attack and range percentages are added before
            // multiplying: 20 and 10 give 1.3, not 1.32.
            float damageBoostMultiplier = 1 + (damageBoost+rangeBuff)/100f;

            float totalDamage = 0;
            int cascadeNumber = 0;
            UnboundList<float> cdm = BattleSettings.Instance.CascadeDamageMultiplier.ToUnboundList();
            UnboundList<float> gdm = BattleSettings.Instance.GemDamageMultiplier.ToUnboundList();
            // Each outer list is one cascade, and its index plus one selects the
            // CascadeDamageMultiplier entry. After the loop cascadeNumber holds the cascade count
            // used in the log.
            for (int i = 0; i < burstResultsLists.Count; i++)
            {
                List<BurstResults> burstResults = burstResultsLists[i];
                cascadeNumber = i + 1; //cascadeNum should start at 1;
                foreach (BurstResults burstResult in burstResults)
                {
                    foreach (List<BurstResults.BurstGem> burstGems in burstResult.GemGroups)
                    {
                        if (burstGems.Count == 0)
                        {
                            continue;
                        }

                        // A group's damage is its summed per-gem attack (each gem uses its own
                        // element) times the average of the gem multiplier entries for its size,
                        // the cascade multiplier and the boost. Example: 3 gems at attack 100, an
                        // average of 1.2, cascade multiplier 1.1 and boost 1.1 give 435.6. Each
                        // non-empty group adds at least 1.
                        float averageGemMultiplier = gdm.Select(0, burstGems.Count).MySum(g => g)/burstGems.Count;
                        int finalAttackValueSum = burstGems.MySum(bg => unit.GetFinalAttackValue(bg.Element));
                  
                        totalDamage += Mathf.Max(1f, averageGemMultiplier * finalAttackValueSum * cdm[cascadeNumber]* damageBoostMultiplier);
                    }
                }
            }

            // Records the damage as a multiple of the unit's attack in its major element, which
            // gives a gem-equivalent count per move for player stats.
            float totalDamageInUnitAttack = totalDamage/unit.GetFinalAttackValue(unit.MajorElement);
            PlayerStatsManager.Instance.LastGameStats.EquavalentGemCountPerMove.Add(totalDamageInUnitAttack);

            InGameDebugManager.Instance.Append(string.Format("Unit {0} does normal attack, cascade {1}, total damage {2}", unit.Id, cascadeNumber, totalDamage));

            bool friend = GamePlayContext.Instance.MyTeamFormation.HasUnit(unit);
            return CheatManager.Instance.GamePlay100XDamage && friend ? 100f*totalDamage :
                   CheatManager.Instance.GamePlayFixed1Damage && friend ? 1f : totalDamage;
        }


        /// <summary>
        /// The crit chance combines the base chance, buffs and available abilities. The out flag
        /// tells the caller whether the 1.5 multiplier was applied.
        /// </summary>
        public static float CheckCriticalHit(BattleUnit unit, float initialDamage, out bool isCriticalTriggered)
        {
            int criticalHitChance = BattleUnit.CalculateFinalCriticalHitChance(
                unit.CriticalHitChance,
                unit.GetAllBuffs().ToList(),
                unit.AvailableAbilities);
            bool isCritical = global::Common.Assets.Scripts.Common.Random.IsTrigger(criticalHitChance, false);

            if (isCritical)
            {
                isCriticalTriggered = true;
                return initialDamage * CriticalDamageMultiplier;
            }
            else
            {
                isCriticalTriggered = false;
                return initialDamage;
            }

            
        }
        
 
        //BurstResults is a group of gem with the same element, together with a gem focus
        public static float CalculateDamage(BattleUnit unit, int cascadeNumber, BurstResults burstResults)
        {
            int damageBoost = unit.GetAllBuffs().MyWhere(b => b is NormalAttackEnhanceBuff).Cast<NormalAttackEnhanceBuff>().MySum(c => c.Percentage);
            float damageBoostMultiplier = 1 + damageBoost/100f;

            float totalDamage = 0;

            UnboundList<float> cdm = BattleSettings.Instance.CascadeDamageMultiplier.ToUnboundList();
            UnboundList<float> gdm = BattleSettings.Instance.GemDamageMultiplier.ToUnboundList();

            foreach (List<BurstResults.BurstGem> burstGems in burstResults.GemGroups)
            {
                if (burstGems.Count == 0)
                {
                    continue;
                }

                float averageGemMultiplier = gdm.Select(0, burstGems.Count).MySum(g => g) / burstGems.Count;
                int finalAttackValueSum = burstGems.MySum(bg => unit.GetFinalAttackValue(bg.Element));

                totalDamage += Mathf.Max(1f, averageGemMultiplier * finalAttackValueSum * cdm[cascadeNumber] * damageBoostMultiplier);
            }    
            return totalDamage;
        }
    }
}
