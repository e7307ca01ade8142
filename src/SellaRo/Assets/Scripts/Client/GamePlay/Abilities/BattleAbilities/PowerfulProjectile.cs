/*
 * Fires a ranged projectile ability at one or more enemies picked by a configurable target type,
 * and can attach a buff to each survivor. Player use and AI use both build a damage value and pass
 * it to UseInternal. UseInternal queues one pending action per target, and each runs the DoDamage
 * coroutine: the projectile flies, the hit lands, passive abilities are checked, and the buff roll
 * is made. A final delay action waits for all of these before it completes. AIEvaluate and
 * AIGetAllValidTargets let the AI score and list targets without acting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Client.GamePlay.Abilities;
using Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Client.GamePlay.AI;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using Scripts.Client.Common;
using Scripts.Client.GamePlay;
using Scripts.Client.GamePlay.Battle;
using Scripts.Client.GamePlay.Hero;
using UnityEngine;
using Random = Common.Assets.Scripts.Common.Random;

namespace SellaRo.Assets.Scripts.Client.GamePlay.Abilities.BattleAbilities
{
    public class PowerfulProjectile : BattleAbility
    {
        /// <summary>
        /// This is the pause in seconds that UseInternal adds after every target's hit has
        /// finished, before the whole ability counts as complete.
        /// </summary>
        private const float DelayOnLastAttack = 0.3f;
        [AbilityProperty(AbilityProperty.PropertyType.TypeBuffType)]
        public UnitBuff.AvailableBuffTypes BuffType;

        [AbilityProperty(AbilityProperty.PropertyType.TypeInt)]
        public int BuffTurnCount;

        /// <summary>
        /// The projectile prefab is loaded from ProjectilePrefabPath on the first DoDamage call and
        /// cached on this instance for later hits.
        /// </summary>
        private Projectile _projectilePrefab;
        [AbilityProperty(AbilityProperty.PropertyType.TypeTargetType)]
        public TargetType AttackTargetType = TargetType.SingleEnemy;

        [AbilityProperty(AbilityProperty.PropertyType.TypeFloat)]
        public float DamageMultiplier = 4f;

        [AbilityProperty(AbilityProperty.PropertyType.TypeFloat)]
        public float BuffValueMultiplier = 1f;
        /// <summary>
        /// This is the percent chance per surviving target that the buff is applied, so the default
        /// of 100 applies it to every survivor.
        /// </summary>
        [AbilityProperty(AbilityProperty.PropertyType.TypeInt)]
        public int BuffAttachedChancePercentage = 100;

        [AbilityProperty(AbilityProperty.PropertyType.TypeString)]
        public string ProjectilePrefabPath = string.Empty;



        /// <summary>
        /// As a special ability the damage is worked out here from the caller's stats. It is passed
        /// on as not a normal attack, so UseInternal rolls a critical hit separately for each
        /// target.
        /// </summary>
        public override PendingAction UseAsSpecialAbility(object args)
        {
            var initialDamage = DamageArbitrator.CalculateInGameAbilityDamage(Unit, IsRangeAttack,
                DamageMultiplier, GetElement());
            return UseInternal(Target, initialDamage, false, false);
        }

        public override PendingAction UseAsNormalAbility(float initialDamage, bool isCriticalHit)
        {
            // Only single-enemy targeting is accepted for a normal attack, because the single
            // critical result from the caller is applied as given.
            if (AttackTargetType != TargetType.SingleEnemy)
            {
                throw new NotImplementedException("Powerful projectile casting on multiple targets should not be hero's normal skill!");
            }
            return UseInternal(Target, initialDamage, isCriticalHit, true);
        }

        public override bool IsTargetOptional(BattleUnit unit)
        {
            // For single, column and row targeting, the chosen unit must belong to the opposing
            // formation and must also be a valid ranged target of the caller.
            switch (AttackTargetType)
            {
                case TargetType.AllEnemies:
                    return false;
                case TargetType.SingleEnemy:
                case TargetType.SingleColumn:
                case TargetType.SingleRow:
                    return GamePlayContext.Instance.GetOpponentTeamFormation(Unit).HasUnit(unit) 
                        && GamePlayContext.Instance.IsValidAttackTarget(Unit, unit, IsRangeAttack);
                default:
                    throw new ArgumentOutOfRangeException("Bad target type!");
            }
        }

        public override BattleAbilityEvaluation AIEvaluate(BattleUnit target)
        {
            var targets = FindAllTargets(AttackTargetType, target);
            // The total carries over between targets, while the kill check compares each target's
            // health with its own hit.
            var totalDamage = 0;
            var killEnemyCount = 0;
            foreach (var t in targets)
            {
                var initialDamage = DamageArbitrator.CalculateInGameAbilityDamage(Unit, IsRangeAttack,
                    DamageMultiplier, GetElement());
                var damage = DamageArbitrator.GetFinalDamage(initialDamage, GetElement(), t);
                totalDamage += damage;
                if (t.CurrentHealth <= damage)
                {
                    killEnemyCount++;
                }
            }
            // RealDamage caps the summed damage by the main target's health alone. For example,
            // two targets each taking 80 give a total of 160, and a main target with 100 health
            // caps it at 100. Any kill raises the tendency to Yes.
            return new BattleAbilityEvaluation
            {
                Ability = this,
                Target = target,
                KillEnemyCount = killEnemyCount,
                TotalDamage = totalDamage,
                RealDamage = Mathf.Min(totalDamage, target.CurrentHealth),
                Tendency = killEnemyCount > 0
                    ? BattleAbilityEvaluation.UseAbilityTendency.Yes
                    : BattleAbilityEvaluation.UseAbilityTendency.Maybe
            };
        }

        public override IEnumerable<BattleUnit> AIGetAllValidTargets()
        {
            // Only opponents that the caller can validly attack at range are listed.
            return LinqReplacementMethods.MyWhere(GamePlayContext.Instance.GetOpponentTeamFormation(Unit).GetBattleUnits(),
                u => GamePlayContext.Instance.IsValidAttackTarget(Unit, u, IsRangeAttack));
        }

        public override PendingAction AIUse()
        {
            var initialDamage = DamageArbitrator.CalculateInGameAbilityDamage(Unit, IsRangeAttack,
                DamageMultiplier, GetElement());
            bool isCriticalHit;
            var damageWithCriticalHitCheck = DamageArbitrator.CheckCriticalHit(Unit, initialDamage, out isCriticalHit);
            // When this is the unit's normal ability, one critical roll is shared by all targets.
            // Otherwise the raw damage goes on, so that UseInternal can roll for each target.
            if (this == Unit.NormalAbility)
            {
                return UseInternal(Target, damageWithCriticalHitCheck, isCriticalHit, true);
            }
            return UseInternal(Target, initialDamage, false, false);
        }

        public override bool IsRangeAttack
        {
            get
            {
                // The value is always true. It feeds the damage calculation and target validity
                // checks, and the hit is reported as not melee.
                return true;
            }
        }
        public override bool IsDamageAbility
        {
            get
            {
                return true;
            }
        }

        public override TargetType TheTargetType
        {
            get { return AttackTargetType; }
        }



        /// <summary>
        /// The damage is computed from the hero's attributes, buffs and the configured
        /// DamageMultiplier, and is then rounded to the nearest integer for display. The
        /// PropertyMap must contain a DamageMultiplier entry whose value can be cast to float.
        /// </summary>
        public static string ToDetailDescription(HeroAbilityConfiguration config, HeroAttributes heroAttributes,
            List<string> abilityNames, List<UnitBuff> buffs, bool isInFrontRow)
        {
            var attackValue = BattleUnit.CalculateFinalAttackValue(heroAttributes.MajorAttack, true, buffs, abilityNames,
                isInFrontRow);
            float damageMultiplier = (float)config.PropertyMap["DamageMultiplier"].Value;


            var damageValue = DamageArbitrator.CalculateAbilityDamage(attackValue, false, damageMultiplier, buffs);

            // BuffValueMultiplier and BuffAttachedChancePercentage will not affect detail description

            return string.Format("Damage is {0}.", Mathf.RoundToInt(damageValue));
        }

        private PendingAction UseInternal(BattleUnit mainTarget, float initialDamage, bool isCriticalHit, 
            bool isNormalAttack)
        {
            // One pending action is added per target, and the result action waits on all of them.
            var targets = FindAllTargets(AttackTargetType, mainTarget);
            var result = PendingAction.CreateEmpty();
            foreach (var target in targets)
            {
                // A normal attack keeps the caller's critical flag. Otherwise CheckCriticalHit
                // overwrites it per target, so three targets get three independent rolls.
                var isTargetHitCritical = isCriticalHit;
                float damageWithCriticalCheck = isNormalAttack ? initialDamage : DamageArbitrator.CheckCriticalHit(Unit, initialDamage, out isTargetHitCritical);
                result.WaitFor(PendingAction.CreateNewWithGenericArg(string.Format("{0} is using {1} on {2}", Unit.Name, Name, target.Name),
                    (Func<BattleUnit, float, bool, bool, IEnumerator>)DoDamage, null,
                    target, damageWithCriticalCheck, isTargetHitCritical, isNormalAttack));
            }
            // The delay action waits for the result action and then adds its pause, so the
            // returned action completes only after every hit plus DelayOnLastAttack.
            var wait = PendingAction.CreateNew<WaitForSecondsAction>("Delay a bit", null);
            wait.Seconds = DelayOnLastAttack;
            wait.WaitFor(result);
            return wait;
        }

        private IEnumerator DoDamage(BattleUnit target, float initialDamage, bool isCriticalHit, bool isNormalAttack)
        {
            if (_projectilePrefab == null)
            {
                _projectilePrefab = ((GameObject)ResourceManager.LoadAsset<UnityEngine.Object>("GamePlay", ProjectilePrefabPath)).GetComponent<Projectile>();
            }
            var playHitSfx = PendingAction.CreateNew<PlaySFX>("Use ability sfx", null);
            playHitSfx.ClipName = Unit.NormalAbility == this ? Unit.NormalAbilitySfxName : Unit.BattleAbilitySfxName;

            // The flag is set by the OnArrived callback, and the loop below polls it once per
            // frame until the projectile reaches the target.
            var rangeAttackComplete = false;
            var projectile = Instantiate(_projectilePrefab.gameObject).GetComponent<Projectile>();
            projectile.Duration = BattleSettings.Instance.RangeAttackAnimationDuration;
            projectile.EaseType = BattleSettings.Instance.RangeAttackAnimationEaseType;
            // The arc runs from this ability's object to the target's object, with the configured
            // rise ratio and a fixed extra value of 0.1.
            projectile.Path = BattleFieldHelper.CreateRangeAttackPath(gameObject, target.gameObject, BattleSettings.Instance.RangeAttackArrowGoUpRatio, 0.1f);
            projectile.OnArrived += () => rangeAttackComplete = true;

            while (!rangeAttackComplete)
            {
                yield return null;
            }

            PlayHitSfx(isCriticalHit, 1f);

            // The damage is applied as a negative health change, carrying the element, critical
            // flag, normal-attack flag and hit effect.
            var dealtDamage = target.HealthChange(Unit, new BattleUnit.HealthChangedArgs(-initialDamage, GetElement(),
                isCriticalHit, isNormalAttack, !IsRangeAttack, HitEffect, false));
            CheckPassiveAbilityTriggeredOnAttack(new OnDoingAttackArgs(target, initialDamage, GetElement(), false));

            // The buff is rolled only for targets still alive after the hit, and its value is
            // derived from this hit's damage and BuffValueMultiplier.
            if (target.Alive && Random.IsTrigger(BuffAttachedChancePercentage, false))
            {
                var buffValue = UnitBuff.GetBuffValue(initialDamage, BuffValueMultiplier, BuffType);
                UnitBuff.SetupBuff(target, this, BuffType, BuffTurnCount, buffValue);
            }

            // Yielding the damage coroutine keeps this pending action open until the health change
            // has finished.
            yield return dealtDamage.Coroutine;
        }
    }
}
