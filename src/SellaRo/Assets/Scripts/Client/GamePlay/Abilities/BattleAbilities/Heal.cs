/*
 * Heals friendly units by an amount computed with the same ability-damage formula attacks use,
 * scaled by HealPointMultiplier, and can first strip three categories of debuffs. Targeting
 * follows the configurable TargetType, which IsTargetOptional accepts only as a single teammate,
 * all teammates or self. UseInternal computes the heal, resolves targets through FindAllTargets,
 * removes the selected debuffs and returns a parent action that waits on one health change per
 * target. AIEvaluate scores a target by its missing health, and ToDetailDescription produces
 * display text from configuration.
 */
using SellaRo.Assets.Scripts.Client.GamePlay.AI;
using SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs.BuffInterfaces;

namespace SellaRo.Assets.Scripts.Client.GamePlay.Abilities.BattleAbilities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using global::Assets.Scripts.Client.GamePlay.Abilities;
    using global::Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs;

    using SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs.BuffInterfaces;
    using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;

    using global::Common.Assets.Scripts.Common;

    using global::Scripts.Client.GamePlay;
    using global::Scripts.Client.GamePlay.Battle;
    using global::Scripts.Client.GamePlay.Hero;

    using UnityEngine;

    public class Heal : BattleAbility
    {
        /// <summary>
        /// Any value other than SingleTeammate, AllTeammates or Self makes IsTargetOptional throw.
        /// </summary>
        [AbilityPropertyAttribute(AbilityProperty.PropertyType.TypeTargetType)]
        public TargetType TargetType = TargetType.SingleTeammate;

        [AbilityPropertyAttribute(AbilityProperty.PropertyType.TypeFloat)]
        public float HealPointMultiplier = 6f;

        [AbilityPropertyAttribute(AbilityProperty.PropertyType.TypeString)]
        public string HealPrefabPath;

        public GameObject EffectPrefab;

        [AbilityPropertyAttribute(AbilityProperty.PropertyType.TypeBoolean)]
        public bool RemoveDamageDebuffs;

        [AbilityPropertyAttribute(AbilityProperty.PropertyType.TypeBoolean)]
        public bool RemoveActionDebuffs;

        [AbilityPropertyAttribute(AbilityProperty.PropertyType.TypeBoolean)]
        public bool RemoveEnergyDebuffs;

        public override IEnumerable<BattleUnit> AIGetAllValidTargets()
        {
            // The AI considers every unit in the friendly formation; AIEvaluate then rates units
            // with no missing health as No.
            return GamePlayContext.Instance.GetFriendTeamFormation(this.Unit).GetBattleUnits();
        }

        public override bool IsRangeAttack
        {
            get
            {
                return false;
            }
        }

        public override bool IsDamageAbility
        {
            get
            {
                return false;
            }
        }

        public override TargetType TheTargetType
        {
            get
            {
                return this.TargetType;
            }
        }

        #region skill logic

        /// <summary>
        /// Heal points are truncated to an int and capped by missing health; e.g. a heal of 120 on
        /// a unit at 300 of 400 gives RealDamage 100 and Yes, while a unit at full health gives 0
        /// and No.
        /// </summary>
        public override BattleAbilityEvaluation AIEvaluate(BattleUnit target)
        {
            var hps = DamageArbitrator.CalculateInGameAbilityDamage(Unit, IsRangeAttack, this.HealPointMultiplier,
                this.GetElement());
            var healPoint = Mathf.Min((int)hps, target.FinalHealth - target.CurrentHealth);
            return new BattleAbilityEvaluation
            {
                Ability = this,
                Target = target,
                KillEnemyCount = 0,
                TotalDamage = (int)hps,
                RealDamage = healPoint,
                IsAbilityCauseDamage = false,
                Tendency = healPoint == 0 ? BattleAbilityEvaluation.UseAbilityTendency.No : BattleAbilityEvaluation.UseAbilityTendency.Yes
            };
        }

        /// <summary>
        /// FindAllTargets expands Target according to TargetType, so the AI and special-use paths
        /// heal the same group.
        /// </summary>
        public override PendingAction AIUse()
        {
            return this.UseInternal(this.Target);
        }

        public override PendingAction UseAsSpecialAbility(object args)
        {
            return this.UseInternal(this.Target);
        }

        public override PendingAction UseAsNormalAbility(float initialDamage, bool isCriticalHit)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The parent action waits on each target's positive health change, so it completes only
        /// after every heal; with an empty list it waits on nothing.
        /// </summary>
        public PendingAction CreateHealMotion(BattleUnit caster, List<BattleUnit> targets, GlobalCommon.GemElement element, int healPoint)
        {
            var parent = PendingAction.CreateEmpty(null);



            foreach (var u in targets)
            {
                parent.WaitFor(u.HealthChange(caster, new BattleUnit.HealthChangedArgs(healPoint, element, false, false, false, this.HitEffect, true)));
            }

            return parent;
        }

        public override bool IsTargetOptional(BattleUnit unit)
        {
            // Only a single-teammate heal lets a specific friendly unit be chosen; the all-team
            // and self variants take no chosen unit.
            switch (this.TargetType)
            {
                case TargetType.SingleTeammate:
                    return GamePlayContext.Instance.GetFriendTeamFormation(Unit).HasUnit(unit);
                case TargetType.AllTeammates:
                    return false;
                case TargetType.Self:
                    return false;
                default:
                    throw new ArgumentOutOfRangeException("Bad target type for the heal ability!");
            }
        }

        /// <summary>
        /// Uses configuration and hero attributes rather than a live unit; the heal is truncated,
        /// so 152.7 is shown as "Heal 152 HP."
        /// </summary>
        public static string ToDetailDescription(HeroAbilityConfiguration config, HeroAttributes heroAttributes, List<string> abilityNames, List<UnitBuff> buffs, bool isInFrontRow)
        {
            var initialAttackInt = BattleUnit.CalculateFinalAttackValue(heroAttributes.MajorAttack, true, buffs, abilityNames, isInFrontRow);
            var healPointMultiplier = (float)config.PropertyMap["HealPointMultiplier"].Value;
            var healPoint = DamageArbitrator.CalculateAbilityDamage(initialAttackInt, false, healPointMultiplier, buffs);

            return string.Format("Heal {0} HP.", (int)healPoint);
        }

        #endregion

        #region internal methods

        private PendingAction UseInternal(BattleUnit mainTarget)
        {
            var healPoint = DamageArbitrator.CalculateInGameAbilityDamage(Unit, IsRangeAttack, this.HealPointMultiplier, GetElement());
            var targets = this.FindAllTargets(this.TargetType, mainTarget);

            var playHitSfx = PendingAction.CreateNew<PlaySFX>("Use ability sfx");
            playHitSfx.ClipName = Unit.NormalAbility == this ? Unit.NormalAbilitySfxName : Unit.BattleAbilitySfxName;

            // Debuffs are removed before the heal action is built. The && binds tighter than ||,
            // so this matches any IDamageDebuff or an IAttributeDebuff whose IsNegative is true.
            if (this.RemoveDamageDebuffs)
            {
                // all buffs that cause possible damage or negative effect on damage
                foreach (var u in targets)
                {
                    // ToList takes a fixed snapshot, so removing entries from StatusEffects inside
                    // the loop below does not disturb the query being iterated.
                    var debuffs = u.GetAllBuffs()
                        .Where(b => b is IDamageDebuff || b is IAttributeDebuff && (b as IAttributeDebuff).IsNegative())
                        .ToList();
                    foreach (var b in debuffs)
                    {
                        // Each buff is dropped from the unit's list before Kill is called on it.
                        u.StatusEffects.Remove(b);
                        b.Kill();
                    }
                }
            }

            if (this.RemoveActionDebuffs)
            {
                foreach (var u in targets)
                {
                    // Same snapshot-then-remove pattern, applied to buffs implementing
                    // IActionDebuff.
                    var debuffs = u.GetAllBuffs()
                        .Where(b => b is IActionDebuff)
                        .ToList();
                    foreach (var b in debuffs)
                    {
                        u.StatusEffects.Remove(b);
                        b.Kill();
                    }
                }
            }

            if (this.RemoveEnergyDebuffs)
            {
                foreach (var u in targets)
                {
                    // Same pattern again, applied to buffs implementing IEnergyDebuff.
                    var debuffs = u.GetAllBuffs()
                        .Where(b => b is IEnergyDebuff)
                        .ToList();
                    foreach (var b in debuffs)
                    {
                        u.StatusEffects.Remove(b);
                        b.Kill();
                    }
                }
            }

            // Every target receives the same truncated heal amount, computed once from the caster.
            var healMotion = this.CreateHealMotion(this.Unit, targets, GetElement(), (int)healPoint);
            return healMotion;
        }

        #endregion
    }
}
