/*
 * A ranged battle ability that fires AttackCount arrows, where arrow i deals the first arrow's
 * damage times DamageCascadeMultiplier raised to i. With a chosen target, UseInternal chains one
 * pending action per arrow, each waiting on the previous one, and ends with a short delay. With
 * RandomTarget, a single coroutine picks a live enemy before each shot. Both routes go through
 * WaitForRangeAttackFinished, which flies a projectile, waits for it to land, applies damage and
 * may attach a buff. AIEvaluate and ToDetailDescription compute the same cascade for AI scoring
 * and for text, without playing anything.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Assets.Scripts.Client.GamePlay.Abilities;
using Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Client.GamePlay.AI;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Common;
using Scripts.Client.Common;
using Scripts.Client.GamePlay;
using Scripts.Client.GamePlay.Battle;
using Scripts.Client.GamePlay.Hero;
using UnityEngine;
using Random = Common.Assets.Scripts.Common.Random;

namespace SellaRo.Assets.Scripts.Client.GamePlay.Abilities.BattleAbilities
{
    public class ContinuousArrow : BattleAbility
    {
        /// <summary>
        /// Seconds waited after the final arrow, so the whole ability's action finishes slightly
        /// after the last hit.
        /// </summary>
        private const float DelayOnLastAttack = 0.3f;

        [AbilityPropertyAttribute(AbilityProperty.PropertyType.TypeString)]
        public string ProjectilePrefabPath;
        [AbilityPropertyAttribute(AbilityProperty.PropertyType.TypeInt)]
        public int AttackCount = 3;
        [AbilityPropertyAttribute(AbilityProperty.PropertyType.TypeFloat)]
        public float DamageCascadeMultiplier = 1.0f;
        [AbilityPropertyAttribute(AbilityProperty.PropertyType.TypeFloat)]
        public float InitialDamageMultiplier = 4.0f;
        [AbilityPropertyAttribute(AbilityProperty.PropertyType.TypeFloat)]
        public float ArrowSpeedMultiplier = 1.0f;
        [AbilityPropertyAttribute(AbilityProperty.PropertyType.TypeFloat)]
        public float BuffValueMultiplier = 1.0f;
        [AbilityPropertyAttribute(AbilityProperty.PropertyType.TypeBoolean)]
        public bool RandomTarget;
        [AbilityPropertyAttribute(AbilityProperty.PropertyType.TypeBuffType)]
        public UnitBuff.AvailableBuffTypes BuffType;
        [AbilityPropertyAttribute(AbilityProperty.PropertyType.TypeInt)]
        public int BuffTurnCount;
        [AbilityPropertyAttribute(AbilityProperty.PropertyType.TypeInt)]
        public int BuffAttachedChancePercentage = 100;

        /// <summary>
        /// Loaded on the first arrow fired and reused for every later arrow of this ability
        /// instance.
        /// </summary>
        private Projectile _projectilePrefab;
        /// <summary>
        /// Single flag shared by every arrow: it is cleared before each launch and set by that
        /// projectile's OnArrived callback, so it only tracks the most recently launched
        /// projectile.
        /// </summary>
        private bool _rangeAttackComplete;

        public override IEnumerable<BattleUnit> AIGetAllValidTargets()
        {
            // AI candidates are opponents that pass the range-attack validity check; dead or
            // otherwise invalid units are left to IsValidAttackTarget to reject.
            return GamePlayContext.Instance.GetOpponentTeamFormation(Unit).GetBattleUnits()
                .MyWhere(u => GamePlayContext.Instance.IsValidAttackTarget(Unit, u, IsRangeAttack));
        }

        public override bool IsRangeAttack
        {
            get { return true; }
        }

        public override bool IsDamageAbility
        {
            get { return true; }
        }

        public override TargetType TheTargetType
        {
            get { return TargetType.SingleEnemy; }
        }

        public override bool IsTargetOptional(BattleUnit unit)
        {
            // In random mode no unit can be picked as the target, because targets are chosen per
            // arrow while the ability runs.
            if (RandomTarget)
            {
                return false;
            }
            return GamePlayContext.Instance.GetOpponentTeamFormation(Unit).HasUnit(unit) && GamePlayContext.Instance.IsValidAttackTarget(Unit, unit, IsRangeAttack);
        }

        #region skill logic

        /// <summary>
        /// Sums the int results of GetFinalDamage over all arrows, ignoring critical hits; e.g.
        /// AttackCount 3 with cascade 1 is three times one arrow's final damage. The ability is
        /// marked lethal when that sum reaches the target's current health, and RealDamage is
        /// capped at that health.
        /// </summary>
        public override BattleAbilityEvaluation AIEvaluate(BattleUnit target)
        {
            var casterAttackValue = DamageArbitrator.CalculateInGameAbilityDamage(Unit, IsRangeAttack, InitialDamageMultiplier,
                            GetElement());

            var finalDamage = 0;
            for (var i = 0; i < AttackCount; ++i)
            {
                finalDamage += DamageArbitrator.GetFinalDamage(casterAttackValue * Mathf.Pow(DamageCascadeMultiplier, i),
                    GetElement(), target);
            }

            var willLethal = target.CurrentHealth <= finalDamage;
            return new BattleAbilityEvaluation()
            {
                Ability = this,
                Target = target,
                KillEnemyCount = willLethal ? 1 : 0,
                TotalDamage = finalDamage,
                RealDamage = Mathf.Min(finalDamage, target.CurrentHealth),
                Tendency =
                    willLethal
                        ? BattleAbilityEvaluation.UseAbilityTendency.Yes
                        : BattleAbilityEvaluation.UseAbilityTendency.Maybe
            };
        }

        public override PendingAction AIUse()
        {
            // The AI path always needs a Target, even in random mode where UseInternal ignores it.
            if (Target == null)
            {
                throw new UnityException("How can the target unit is null?!");
            }

            return UseInternal();
        }

        public override PendingAction UseAsNormalAbility(float initialDamage, bool isCriticalHit)
        {
            throw new NotImplementedException();
        }

        public override PendingAction UseAsSpecialAbility(object args)
        {
            // A null Target is tolerated only in random mode, where targets are picked arrow by
            // arrow.
            if (Target == null && !RandomTarget)
            {
                throw new UnityException("How can the target unit is null?!");
            }

            return UseInternal();
        }

        /// <summary>
        /// Builds text from the configuration instead of a live unit; with attackCount 3, initial
        /// damage 100 and cascade 0.5 it yields "The damage is 100, 50, and 25."
        /// </summary>
        public static string ToDetailDescription(HeroAbilityConfiguration config, HeroAttributes heroAttributes,
            List<string> abilityNames, List<UnitBuff> buffs, bool isInFrontRow)
        {
            var initialAttackInt = BattleUnit.CalculateFinalAttackValue(heroAttributes.MajorAttack, true, buffs,
                abilityNames, isInFrontRow);
            // These are unboxing casts, so each key must exist and hold exactly a float or an int,
            // or the lookup or cast throws.
            var initialMultiplier = (float)config.PropertyMap["InitialDamageMultiplier"].Value;
            var damageCascadeMultiplier = (float)config.PropertyMap["DamageCascadeMultiplier"].Value;
            var attackCount = (int)config.PropertyMap["AttackCount"].Value;

            var initialDamage = DamageArbitrator.CalculateAbilityDamage(initialAttackInt, false, initialMultiplier, buffs);

            var sb = new StringBuilder("The damage is ");
            for (var i = 0; i < attackCount; ++i)
            {
                if (i == attackCount - 1)
                {
                    sb.Append("and ");
                }
                sb.AppendFormat("{0}", Mathf.RoundToInt(initialDamage * Mathf.Pow(damageCascadeMultiplier, i)));
                if (i == attackCount - 1)
                {
                    sb.Append(".");
                }
                else
                {
                    sb.Append(", ");
                }
            }

            return sb.ToString();
        }

        #endregion

        private PendingAction UseInternal()
        {
            // Random mode defers all work into one coroutine so each target is chosen at the
            // moment its arrow fires.
            if (RandomTarget)
            {
                return PendingAction.CreateNew("Do random range attack", DoRandomRangeAttack);
            }
            // The base value is computed once; the critical-hit roll below is repeated for every
            // arrow.
            var casterAttackValue = DamageArbitrator.CalculateInGameAbilityDamage(Unit, IsRangeAttack, InitialDamageMultiplier,
                            GetElement());

            PendingAction lastAttack = null;
            for (var i = 0; i < AttackCount; ++i)
            {
                var isCriticalHit = false;
                var initialDamage = DamageArbitrator.CheckCriticalHit(Unit, casterAttackValue, out isCriticalHit);
                var attack = DoRangeAttack(Target, initialDamage * Mathf.Pow(DamageCascadeMultiplier, i), isCriticalHit, isNormalAttack : false);

                // Chaining makes arrows play strictly in order, which the shared completion flag
                // depends on.
                if (lastAttack != null)
                {
                    attack.WaitFor(lastAttack);
                }
                lastAttack = attack;
            }

            // Callers receive the delay, which waits on the last arrow and therefore on the whole
            // chain.
            var delay = PendingAction.CreateNew<WaitForSecondsAction>("Delay a bit after the last attack");
            delay.Seconds = DelayOnLastAttack;
            delay.WaitFor(lastAttack);

            return delay;
        }

        private IEnumerator DoRandomRangeAttack()
        {
            var casterAttackValue = DamageArbitrator.CalculateInGameAbilityDamage(Unit, IsRangeAttack, InitialDamageMultiplier,
                            GetElement());

            for (var i = 0; i < AttackCount; ++i)
            {
                var isCriticalHit = false;
                var initialDamage = DamageArbitrator.CheckCriticalHit(Unit, casterAttackValue, out isCriticalHit);

                // Live enemies are re-queried for every arrow, so a unit killed by an earlier
                // arrow is never picked; when none remain, the remaining arrows and the final
                // delay are skipped.
                var aliveEnemies = GamePlayContext.Instance.GetOpponentTeamFormation(Unit).GetBattleUnits().Where(u => u.Alive).ToList();
                if (aliveEnemies.Count == 0)
                {
                    yield break;
                }
                // A new System.Random seeded from the clock's tick count is created for every
                // arrow.
                var target = aliveEnemies.SelectRandomElement(new System.Random((int)(DateTime.Now.Ticks)));

                var attack = DoRangeAttack(target, initialDamage * Mathf.Pow(DamageCascadeMultiplier, i), isCriticalHit, isNormalAttack: false);
                // Waiting for each arrow's coroutine keeps only one projectile in flight at a
                // time.
                yield return attack.Coroutine;
            }

            var delay = PendingAction.CreateNew<WaitForSecondsAction>("Delay a bit after the last attack");
            delay.Seconds = DelayOnLastAttack;
            yield return delay.Coroutine;
        }

        /// <summary>
        /// Wraps WaitForRangeAttackFinished and its four arguments in a pending action, so damage
        /// and animation run when the action executes, not when it is created.
        /// </summary>
        private PendingAction DoRangeAttack(BattleUnit target, float initialDamage, bool isCriticalHit, bool isNormalAttack)
        {
            var rangeAttack = PendingAction.CreateNewWithGenericArg<BattleUnit, float, bool, bool>(
                String.Empty,
                WaitForRangeAttackFinished,
                null,
                target, initialDamage, isCriticalHit, isNormalAttack);

            return rangeAttack;
        }

        private IEnumerator WaitForRangeAttackFinished(BattleUnit target, float initialDamage, bool isCriticalHit, bool isNormalAttack)
        {
            // If the target is already dead, this arrow does nothing: no projectile, damage or
            // buff. In fixed-target mode, every arrow after the killing one ends here.
            if (!target.Alive)
            {
                yield break;
            }

            if (_projectilePrefab == null)
            {
                // The asset at ProjectilePrefabPath in the "GamePlay" group must be a GameObject
                // carrying a Projectile component.
                _projectilePrefab = ((GameObject)ResourceManager.LoadAsset<UnityEngine.Object>("GamePlay", ProjectilePrefabPath)).GetComponent<Projectile>();
            }

            _rangeAttackComplete = false;

            var projectileObject = GameObject.Instantiate(_projectilePrefab.gameObject);
            var projectile = projectileObject.GetComponent<Projectile>();
            // Flight time is divided by the speed multiplier; a base duration of 0.5 s with a
            // multiplier of 2 gives 0.25 s.
            projectile.Duration = BattleSettings.Instance.RangeAttackAnimationDuration / ArrowSpeedMultiplier;
            projectile.EaseType = BattleSettings.Instance.RangeAttackAnimationEaseType;
            projectile.Path = BattleFieldHelper.CreateRangeAttackPath(gameObject, target.gameObject, BattleSettings.Instance.RangeAttackArrowGoUpRatio, 0.1f);
            projectile.OnArrived += () =>
            {
                _rangeAttackComplete = true;
            };
            

            var playHitSfx = PendingAction.CreateNew<PlaySFX>("Use ability sfx");
            playHitSfx.ClipName = Unit.NormalAbility == this ? Unit.NormalAbilitySfxName : Unit.BattleAbilitySfxName;

            // Polls once per frame until OnArrived sets the flag.
            while (!_rangeAttackComplete)
            {
                yield return null;
            }

            PlayHitSfx(isCriticalHit);

            // Damage is applied as a negative health change; its coroutine is yielded last, so the
            // arrow's action ends after the health change finishes.
            var dealtDamage = target.HealthChange(this.Unit, new BattleUnit.HealthChangedArgs(-initialDamage, GetElement(), isCriticalHit, isNormalAttack, !IsRangeAttack, HitEffect));
            GamePlayContext.Instance.ShakeCamera(isCriticalHit);
            // Passive abilities are told the damage before any target-side reduction.
            CheckPassiveAbilityTriggeredOnAttack(new OnDoingAttackArgs(target, initialDamage, GetElement(), false));

            // Only attach buff on live target
            if (target.Alive && Random.IsTrigger(BuffAttachedChancePercentage))
            {
                // The buff's strength is derived from this arrow's cascaded damage, so later
                // arrows can attach weaker or stronger buffs.
                var buffValue = UnitBuff.GetBuffValue(initialDamage, this.BuffValueMultiplier, this.BuffType);
                UnitBuff.SetupBuff(target, this, BuffType, BuffTurnCount, buffValue);
            }

            yield return dealtDamage.Coroutine;
        }
    }
}
