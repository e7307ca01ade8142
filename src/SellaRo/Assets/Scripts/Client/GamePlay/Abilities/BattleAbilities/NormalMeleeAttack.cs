/*
 * Performs a single melee strike used as the unit's normal attack. It moves the hero along a path
 * to the target, applies damage with the unit's major element, notifies on-attack passives and
 * moves back. Damage comes from the caller in UseAsNormalAbility or from AIDamageCalculator in
 * AIUse. Both go through DoMeleeAttack, which records the home position and wraps the coroutine in
 * a PendingAction. The movement flags and home position are fields shared by DoMeleeAttack and the
 * coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.GamePlay.Abilities;
using Common.Assets.Scripts.Common;
using Scripts.Client.Common;
using Scripts.Client.GamePlay.Battle;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using Scripts.Client.GamePlay;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.GamePlay.Abilities.BattleAbilities
{
    public class NormalMeleeAttack : BattleAbility
    {
        /// <summary>
        /// Set by the tween completion callbacks and polled every frame; both are reset at the
        /// start of each strike.
        /// </summary>
        private bool _attackMovementComplete;
        private bool _returnMovementComplete;
        /// <summary>
        /// Written when the attack action is built and used as the end of the return path.
        /// </summary>
        private Vector3 _myOriginalPosition;

        /// <summary>
        /// Should the AI take this target into account when iterating.
        /// </summary>
        public override bool IsTargetOptional(BattleUnit unit)
        {
            // This ability always throws here.
            throw new Exception("This method should never be called for normal melee attack! Because it should not be battle ability!");
        }

        public override IEnumerable<BattleUnit> AIGetAllValidTargets()
        {
            return GamePlayContext.Instance.GetOpponentTeamFormation(Unit).GetBattleUnits().MyWhere(u => GamePlayContext.Instance.IsValidAttackTarget(Unit, u, IsRangeAttack));
        }

        public override bool IsRangeAttack => false;

        public override bool IsDamageAbility => true;

        public override TargetType TheTargetType => TargetType.SingleEnemy;

        public override AI.BattleAbilityEvaluation AIEvaluate(BattleUnit target)
        {
            // The damage of this attack:
            var damage = AIDamageCalculator.GetEstimateDamage(Unit);
            // The AI estimate is one hit of GetEstimateDamage passed through GetFinalDamage for
            // this target. A kill is counted when it reaches the target's current health.
            var totalDamage = DamageArbitrator.GetFinalDamage(damage, GetElement(), target);

            var killEnemyCount = target.CurrentHealth <= totalDamage ? 1 : 0;
            return new AI.BattleAbilityEvaluation()
            {
                Ability = this,
                Target = target,
                KillEnemyCount = killEnemyCount,
                TotalDamage = totalDamage,
                RealDamage = Mathf.Min(totalDamage, target.CurrentHealth),
                Tendency = (killEnemyCount > 0)
                    ? AI.BattleAbilityEvaluation.UseAbilityTendency.Yes
                    : AI.BattleAbilityEvaluation.UseAbilityTendency.Maybe
            };
        }

        public override PendingAction AIUse()
        {
            if (Target == null)
            {
                throw new UnityException("How can the target unit is null?!");
            }

            // The AI path gets its damage and critical flag from GetDamage, while
            // UseAsNormalAbility takes both from the caller.
            var initialDamage = AIDamageCalculator.GetDamage(Unit, out var isCriticalHit);
            var attack = DoMeleeAttack(Target, initialDamage, isCriticalHit);
            return attack;
        }

        public override PendingAction UseAsNormalAbility(
            float initialDamage,
            bool isCriticalHit)
        {
            if (Target == null)
            {
                throw new UnityException("How can the target unit is null?!");
            }

            var attack = DoMeleeAttack(Target, initialDamage, isCriticalHit);
            return attack;
        }

        public override PendingAction UseAsSpecialAbility(object args)
        {
            throw new NotImplementedException();
        }

        private PendingAction DoMeleeAttack(BattleUnit target, float initialDamage, bool isCriticalHit)
        {
            // Recorded when the action is built, before it runs, so the return goes to where the
            // hero stood at that moment.
            _myOriginalPosition = gameObject.transform.position;
            var action = PendingAction.CreateNewWithGenericArg(
                Unit.Name + " is attacking",
                WaitForAttackAndReturnFinished,
                null,
                target, initialDamage, isCriticalHit);
            return action;
        }

        private IEnumerator WaitForAttackAndReturnFinished(BattleUnit target, float initialDamage, bool isCriticalHit)
        {
            // If target is not alive now (probably killed by other heroes), no need to continue
            if (!target.Alive)
                yield break;

            _attackMovementComplete = false;
            _returnMovementComplete = false;

            var isTargetOnTopOfScreen = !GamePlayContext.Instance.MyTeamFormation.HasUnit(target);
            // The attack path depends on the go-up ratio and on which side of the screen the
            // target is; a target not in the player's formation counts as top of screen.
            var attackPath = BattleFieldHelper.CreateMeleeAttackPath(
                transform.position,
                target.transform.position,
                BattleSettings.Instance.MeleeAttackGoUpRatio,
                isTargetOnTopOfScreen);
            // The return path is built before the dash, from the home position and the target's
            // position at this moment.
            var attackReturnPath = BattleFieldHelper.CreateMeleeAttackReturnPath(
                _myOriginalPosition, 
                target.transform.position,
                isTargetOnTopOfScreen);

            var playAttackSfx = PendingAction.CreateNew<PlaySFX>("Play attack sfx");
            playAttackSfx.ClipName = Unit.NormalAbilitySfxName;

            ITweenHelper.MoveAlongPath(
                gameObject,
                attackPath,
                BattleSettings.Instance.MeleeAttackEaseType,
                iTween.LoopType.none,
                BattleSettings.Instance.MeleeAttackDuration,
                () => _attackMovementComplete = true,
                0f);

            while (!_attackMovementComplete)
            {
                yield return null;
            }

            PlayHitSfx(isCriticalHit);
            // The element here is Unit.MajorElement rather than GetElement(), and the passives
            // below receive the same element.
            var dealtDamage = target.HealthChange(
                Unit,
                new BattleUnit.HealthChangedArgs(-initialDamage, Unit.MajorElement, isCriticalHit, true, !IsRangeAttack, HitEffect, false));
            GamePlayContext.Instance.ShakeCamera(isCriticalHit);

            CheckPassiveAbilityTriggeredOnAttack(new OnDoingAttackArgs(target, initialDamage, Unit.MajorElement,  true));

            if (!target.Alive)
            {
                // If we killed the enemy here, we can start returning as soon as the kill motion starts
                ITweenHelper.MoveAlongPath(
                    gameObject,
                    attackReturnPath,
                    BattleSettings.Instance.MeleeAttackReturnEaseType,
                    iTween.LoopType.none,
                    BattleSettings.Instance.MeleeAttackReturnDuration,
                    () => _returnMovementComplete = true,
                    0f);

                // The return move and the target's death reaction run at the same time; both must
                // finish before the coroutine ends.
                yield return dealtDamage.Coroutine;
                while (!_returnMovementComplete)
                {
                    yield return null;
                }
            }
            else
            {
                // Wait for enemy to motion complete and return
                yield return dealtDamage.Coroutine;

                // If we killed ourself, do not need to move back.
                if (!Unit.Alive)
                    yield break;

                // When the target survives, the hero returns only after the hit reaction ends,
                // along the same return path as in the kill branch.
                ITweenHelper.MoveAlongPath(
                    gameObject,
                    attackReturnPath,
                    BattleSettings.Instance.MeleeAttackReturnEaseType,
                    iTween.LoopType.none,
                    BattleSettings.Instance.MeleeAttackReturnDuration,
                    () => _returnMovementComplete = true,
                    0f);

                while (!_returnMovementComplete)
                {
                    yield return null;
                }
            }
        }
    }
}
