/*
 * A single-enemy ranged attack that flies a projectile from this unit to its target and deals the
 * damage when the projectile lands. The AI path rolls its own damage, while the normal-ability
 * path receives damage and the critical flag from the caller. Both paths go through DoRangeAttack,
 * which wraps WaitForRangeAttackFinished in a PendingAction. That coroutine loads the projectile
 * prefab once, launches a copy and polls _rangeAttackComplete until the projectile's OnArrived
 * event sets it. Only then does it apply the sound, damage, camera shake and passive-ability
 * checks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Client.GamePlay.Abilities;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Client.GamePlay.AI;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using Scripts.Client.Common;
using Scripts.Client.GamePlay;
using Scripts.Client.GamePlay.Battle;

namespace SellaRo.Assets.Scripts.Client.GamePlay.Abilities.BattleAbilities {
    public class NormalRangeAttack : BattleAbility {
        [AbilityProperty(AbilityProperty.PropertyType.TypeString)]
        public string ProjectilePrefabPath;

        [AbilityProperty(AbilityProperty.PropertyType.TypeString)]
        public string HitSfxName;

        /// <summary>
        /// Cleared before each launch and set by the projectile's OnArrived callback; the coroutine
        /// checks it once per frame.
        /// </summary>
        private bool _rangeAttackComplete;
        /// <summary>
        /// Projectile component of the loaded prefab, fetched on the first attack and reused; each
        /// attack instantiates a fresh copy from it.
        /// </summary>
        private Projectile _projectilePrefab;

        public override bool IsTargetOptional(BattleUnit unit) {
            throw new Exception("This method should never be called for normal range attack! Because it should not be battle ability!");
        }

        public override IEnumerable<BattleUnit> AIGetAllValidTargets() {
            return GamePlayContext.Instance.GetOpponentTeamFormation(Unit).GetBattleUnits()
                .MyWhere(u => GamePlayContext.Instance.IsValidAttackTarget(Unit, u, IsRangeAttack));
        }

        public override bool IsRangeAttack {
            get { return true; }
        }

        public override bool IsDamageAbility {
            get { return true; }
        }

        public override TargetType TheTargetType {
            get { return TargetType.SingleEnemy; }
        }

        /// <summary>
        /// Scores one target using an estimate, not a rolled hit. For example, with target health
        /// 30 and damage 35, KillEnemyCount is 1, RealDamage is 30 and Tendency is Yes. Any damage
        /// below the target's health gives Tendency No.
        /// </summary>
        public override BattleAbilityEvaluation AIEvaluate(BattleUnit target) {
            var estimatedDamage = AIDamageCalculator.GetEstimateDamage(Unit);
            var damage = DamageArbitrator.GetFinalDamage(estimatedDamage, GetElement(), target);
            var killEnemyCount = target.CurrentHealth <= damage ? 1 : 0;
            return new BattleAbilityEvaluation {
                Ability = this,
                Target = target,
                KillEnemyCount = killEnemyCount,
                TotalDamage = damage,
                RealDamage = Mathf.Min(damage, target.CurrentHealth),
                Tendency =
                    killEnemyCount > 0
                        ? BattleAbilityEvaluation.UseAbilityTendency.Yes
                        : BattleAbilityEvaluation.UseAbilityTendency.No
            };
        }

        public override PendingAction AIUse() {
            if (Target == null) {
                throw new UnityException("How can the target unit is null?!");
            }
            bool isCriticalHit;
            // Rolls the actual damage and critical flag now, separately from the estimate used in
            // AIEvaluate.
            var initialDamage = AIDamageCalculator.GetDamage(Unit, out isCriticalHit);
            return DoRangeAttack(Target, initialDamage, isCriticalHit);
        }

        public override PendingAction UseAsNormalAbility(float initialDamage, bool isCriticalHit) {
            if (Target == null) {
                throw new UnityException("How can the target unit is null?!");
            }
            return DoRangeAttack(Target, initialDamage, isCriticalHit);
        }

        public override PendingAction UseAsSpecialAbility(object args) {
            throw new NotImplementedException();
        }

        private PendingAction DoRangeAttack(BattleUnit target, float initialDamage, bool isCriticalHit) {
            // A target that is already dead still yields a PendingAction, only an empty one, so
            // callers have something to wait on.
            if (!target.Alive) {
                return PendingAction.CreateEmpty();
            }

            var rangeAttackFinished = PendingAction.CreateNewWithGenericArg<BattleUnit, float, bool>(string.Empty,
                WaitForRangeAttackFinished, null, target, initialDamage, isCriticalHit);
            return rangeAttackFinished;
        }

        private IEnumerator WaitForRangeAttackFinished(BattleUnit target, float initialDamage, bool isCriticalHit) {
            // Checked again because the target can die between creating the action and the
            // coroutine running.
            if (!target.Alive) {
                yield break;
            }

            if (_projectilePrefab == null) {
                _projectilePrefab =
                    (ResourceManager.LoadAsset<UnityEngine.Object>("GamePlay",
                        ProjectilePrefabPath) as GameObject).GetComponent<Projectile>();
            }

            _rangeAttackComplete = false;
            var proj = Instantiate(_projectilePrefab.gameObject).GetComponent<Projectile>();
            proj.Duration = BattleSettings.Instance.RangeAttackAnimationDuration;
            proj.EaseType = BattleSettings.Instance.RangeAttackAnimationEaseType;
            proj.Path = BattleFieldHelper.CreateRangeAttackPath(gameObject, target.gameObject,
                BattleSettings.Instance.RangeAttackArrowGoUpRatio, 0.1f);
            // Subscribed before the wait loop below, which only ends once this callback has fired.
            proj.OnArrived += () => _rangeAttackComplete = true;

            var playAttackSfx = PendingAction.CreateNew<PlaySFX>("Play attack sfx", null);
            playAttackSfx.ClipName = Unit.NormalAbilitySfxName;

            while (!_rangeAttackComplete) {
                yield return null;
            }

            // The extra hit clip is optional; PlayHitSfx below runs either way.
            if (!string.IsNullOrEmpty(HitSfxName)) {
                var playHitSfx = PendingAction.CreateNew<PlaySFX>("Hit sfx", null);
                playHitSfx.ClipName = HitSfxName;
            }

            PlayHitSfx(isCriticalHit);
            // Damage is passed as a negative health change. The melee flag is !IsRangeAttack,
            // which is false for this ability. The returned action's Coroutine is yielded last, so
            // the attack finishes only when the target's damage handling does.
            var dealtDamage = target.HealthChange(Unit, new BattleUnit.HealthChangedArgs(-initialDamage, Unit.MajorElement, isCriticalHit, true, !IsRangeAttack, HitEffect, false));
            GamePlayContext.Instance.ShakeCamera(isCriticalHit);
            CheckPassiveAbilityTriggeredOnAttack(new OnDoingAttackArgs(target, initialDamage, Unit.MajorElement, false));
            yield return dealtDamage.Coroutine;
        }
    }
}
