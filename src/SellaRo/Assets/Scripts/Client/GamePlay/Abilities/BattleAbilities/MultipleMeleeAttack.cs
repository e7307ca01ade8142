/*
 * Performs a melee ability that hits AttackCount times, with hit i dealing the base damage times
 * DamageCascadeMultiplier to the power i. The hits go either to one fixed Target or to a newly
 * picked random enemy on each hit. In fixed mode UseInternal builds a chain of PendingActions: a
 * move to a staging point between attacker and target, then one attack action per hit, each
 * waiting on the one before. In random mode one coroutine runs the same steps itself and picks a
 * target before every hit. MyOriginalPosition is recorded when a use starts and is where the hero
 * returns after the last hit or a kill. AIEvaluate and ToDetailDescription work out the same
 * cascade for the AI and for the description text.
 */
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.GamePlay.Abilities;
using Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs;
using Scripts.Client.Common;
using Scripts.Client.GamePlay.Battle;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using Scripts.Client.GamePlay;
using Scripts.Client.GamePlay.Hero;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.GamePlay.Abilities.BattleAbilities
{
    public class MultipleMeleeAttack : BattleAbility
    {
        /// <summary>
        /// Number of hits in one use; hit i is scaled by DamageCascadeMultiplier raised to i.
        /// </summary>
        [AbilityProperty(AbilityProperty.PropertyType.TypeInt)]
        public int AttackCount = 3;

        /// <summary>
        /// Per-hit factor. With 0.5 and a base of 100, three hits deal 100, 50 and 25; with 1.0
        /// every hit equals the first.
        /// </summary>
        [AbilityProperty(AbilityProperty.PropertyType.TypeFloat)]
        public float DamageCascadeMultiplier = 1.0f;

        /// <summary>
        /// Passed to the damage calculation as the multiplier for the base hit, before the cascade
        /// applies.
        /// </summary>
        [AbilityProperty(AbilityProperty.PropertyType.TypeFloat)]
        public float InitialDamageMultiplier = 1.0f;

        /// <summary>
        /// When true, each hit picks a living enemy at random and Target may be null.
        /// </summary>
        [AbilityProperty(AbilityProperty.PropertyType.TypeBoolean)]
        public bool RandomTarget = false;

        /// <summary>
        /// Written in UseInternal before any action runs, then read by the return paths of the last
        /// hit, of a kill, and of random mode once every enemy is dead.
        /// </summary>
        private Vector3 MyOriginalPosition;

        /// <summary>
        /// Should the AI take this target into account when iterating.
        /// </summary>
        public override bool IsTargetOptional(BattleUnit unit)
        {
            // In random mode every unit reports false, whatever its team or validity.
            if (RandomTarget)
                return false;

            // Otherwise a unit counts only if it is in the opposing formation and passes the melee
            // attack-target check.
            return GamePlayContext.Instance.GetOpponentTeamFormation(Unit).HasUnit(unit) && GamePlayContext.Instance.IsValidAttackTarget(Unit, unit, IsRangeAttack);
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
            var damage = DamageArbitrator.CalculateInGameAbilityDamage(Unit, IsRangeAttack, InitialDamageMultiplier, GetElement());
            // The total damage = initial damage * cascade multiplier
            int totalDamage = 0;
            // Each hit goes through GetFinalDamage on its own, so target adjustments apply per
            // term. For example, a base of 100 with cascade 0.8 and 3 hits gives 100 + 80 + 64
            // before adjustments. Critical hits are not rolled here.
            for (int i = 0; i < AttackCount; ++i)
                totalDamage += DamageArbitrator.GetFinalDamage(damage * Mathf.Pow(DamageCascadeMultiplier, i), GetElement(), target);

            // A kill is counted when the summed damage of all hits on this one target reaches its
            // current health.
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
            // Unlike UseAsSpecialAbility there is no null check here, but UseInternal still throws
            // in fixed mode if Target is null.
            return UseInternal();
        }

        public override PendingAction UseAsNormalAbility(float initialDamage, bool isCriticalHit)
        {
            throw new NotImplementedException();
        }

        public override PendingAction UseAsSpecialAbility(object args)
        {
            // A null target is allowed only in random mode.
            if (Target == null && !RandomTarget)
            {
                throw new UnityException("How can the target unit is null?!");
            }

            return UseInternal();
        }

        /// <summary>
        /// Builds description text from configuration values rather than a live unit. The property
        /// map is looked up by the field names, so its keys must match them. For example, count 3,
        /// a base of 100 and cascade 0.5 give "The damage is 100, 50, and 25."
        /// </summary>
        public static string ToDetailDescription(
            HeroAbilityConfiguration config,
            HeroAttributes heroAttributes,
            List<string> abilityNames,
            List<UnitBuff> buffs,
            bool isInFrontRow)
        {
            var attackValue = BattleUnit.CalculateFinalAttackValue(heroAttributes.MajorAttack, true, buffs, abilityNames, isInFrontRow);
            var initialDamageMultiplier = (float)config.PropertyMap[nameof(InitialDamageMultiplier)].Value;
            var damageCascadeMultiplier = (float)config.PropertyMap[nameof(DamageCascadeMultiplier)].Value;
            var count = (int)config.PropertyMap[nameof(AttackCount)].Value;
            // Base damage here comes from the attack value and buffs, with no critical roll.
            var initialDamage = DamageArbitrator.CalculateAbilityDamage(attackValue, false, initialDamageMultiplier, buffs);

            var builder = new StringBuilder("The damage is ");
            for (int i = 0; i < count; ++i)
            {
                if (i == count - 1)
                    builder.Append("and ");
                // Each value is rounded on its own, so the shown numbers may not add up to the
                // rounded total.
                builder.AppendFormat("{0}", Mathf.RoundToInt(initialDamage * Mathf.Pow(damageCascadeMultiplier, i)));
                if (i == count - 1)
                    builder.Append(".");
                else
                    builder.Append(", ");
            }

            return builder.ToString();
        }

        private PendingAction UseInternal()
        {
            // Recorded when the use is built, so every later return path goes back to where the
            // hero stood at that moment.
            MyOriginalPosition = gameObject.transform.position;
            if (RandomTarget)
                return PendingAction.CreateNew(
                    "Do random range attack",
                    DoRandomMeleeAttack);

            if (Target == null)
            {
                throw new UnityException("How can the target unit is null?!");
            }

            // Base damage is computed once, but each hit rolls its own critical through
            // CheckCriticalHit, so crits can differ between hits.
            var initialDamage = DamageArbitrator.CalculateInGameAbilityDamage(Unit, IsRangeAttack, InitialDamageMultiplier, GetElement());
            var prepareAttackMotion = PrepareAttack(Target);
            var previousAttack = prepareAttackMotion;
            for (int i = 0; i < AttackCount; ++i)
            {
                var isLast = i == (AttackCount - 1);
                var damage = DamageArbitrator.CheckCriticalHit(Unit, initialDamage, out var isCriticalHit);
                var attack = DoMeleeAttack(Target, damage * Mathf.Pow(DamageCascadeMultiplier, i), isLast, isCriticalHit);

                // Chaining each attack to the one before makes the hits play in order after the
                // approach move. With AttackCount of 3 the chain is move, hit 0, hit 1, hit 2.
                attack.WaitFor(previousAttack);
                previousAttack = attack;
            }

            // The caller gets the last link, which is the end of the chain.
            return previousAttack;
        }

        private IEnumerator DoRandomMeleeAttack()
        {
            // Calculate the damage
            var initialDamage = DamageArbitrator.CalculateInGameAbilityDamage(Unit, IsRangeAttack, InitialDamageMultiplier, GetElement());

            // Move to the place
            var prepareAttackMotion = PrepareAttack(null);
            // The approach must finish before any target is picked.
            yield return prepareAttackMotion.Coroutine;

            // Attacking AttackCount times
            for (var i = 0; i < AttackCount; ++i)
            {
                var isLast = i == (AttackCount - 1);
                var damage = DamageArbitrator.CheckCriticalHit(Unit, initialDamage, out var isCriticalHit);

                // The list is rebuilt before every hit, so enemies killed by earlier hits drop
                // out.
                var aliveEnemies = GamePlayContext.Instance.GetOpponentTeamFormation(Unit).GetBattleUnits().Where(u => u.Alive).ToList();
                var frontRowEnemies = aliveEnemies.Where(u => u.IsInFrontRow).ToList();
                // Front-row enemies are preferred; the back row is used only when no living
                // front-row enemy is left.
                var possibleTargets = frontRowEnemies.Count > 0 ? frontRowEnemies : aliveEnemies;
                // If every enemy is dead partway through, the hero walks home and the remaining
                // hits are skipped.
                if (possibleTargets.Count == 0)
                {
                    // Mission completed, return to the original spot
                    var returnPath = new Vector3[2];
                    returnPath[0] = gameObject.transform.position;
                    returnPath[1] = MyOriginalPosition;

                    var returnMovementComplete = false;
                    ITweenHelper.MoveAlongPath(
                        gameObject,
                        returnPath,
                        BattleSettings.Instance.MeleeAttackReturnEaseType,
                        iTween.LoopType.none,
                        0.2f,
                        () => returnMovementComplete = true,
                        0f);

                    while (!returnMovementComplete)
                    {
                        yield return null;
                    }

                    yield break;
                }

                // A new generator, seeded from the current tick count, is made for each pick.
                var target = possibleTargets.SelectRandomElement(new System.Random((int)DateTime.Now.Ticks));
                var attack = DoMeleeAttack(target, damage * Mathf.Pow(DamageCascadeMultiplier, i), isLast, isCriticalHit);

                // Waiting on each attack keeps the hits from overlapping.
                yield return attack.Coroutine;
            }
        }

        /// <summary>
        /// A null target makes the approach aim at the opposing formation's object instead of a
        /// unit.
        /// </summary>
        private PendingAction PrepareAttack(BattleUnit target)
        {
            var action = PendingAction.CreateNewWithGenericArg(
                Unit.Name + " is moving to the attack position",
                WaitForMoveToTheAttackPosition,
                null,
                target);
            return action;
        }

        private PendingAction DoMeleeAttack(BattleUnit target, float initialDamage, bool isLast, bool isCriticalHit)
        {
            // This check runs when the action is built. In fixed mode all actions are built up
            // front, so it only catches a target that is already dead; later deaths are handled
            // inside WaitForAttackAndReturnFinished.
            if (!target.Alive)
            {
                // If target is not alive, no need to continue
                return PendingAction.CreateEmpty();
            }

            var action = PendingAction.CreateNewWithGenericArg(
                Unit.Name + " is attacking",
                WaitForAttackAndReturnFinished,
                null,
                target, initialDamage, isLast, isCriticalHit, RandomTarget);
            return action;
        }

        private IEnumerator WaitForMoveToTheAttackPosition(BattleUnit target)
        {
            var prepareAttackComplete = false;
            // The staging point comes from CalculateAttackStartPosition, toward the target or the
            // enemy formation.
            var prepareAttackPath = target != null ? CreatePrepareAttackPath(gameObject, target.gameObject) : CreatePrepareAttackPath(gameObject, GamePlayContext.Instance.GetOpponentTeamFormation(Unit).gameObject);

            ITweenHelper.MoveAlongPath(
                gameObject,
                prepareAttackPath,
                iTween.EaseType.easeInQuad,
                iTween.LoopType.none,
                0.2f,
                () => prepareAttackComplete = true,
                0f);

            // Polled once per frame until the tween's completion callback sets the flag.
            while (!prepareAttackComplete)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Plays one hit: a dash from the current spot to the target plus a screen-side offset,
        /// then damage, on-attack passives and a move back. startPosition is where this hit began,
        /// normally the staging point.
        /// </summary>
        private IEnumerator WaitForAttackAndReturnFinished(BattleUnit target, float initialDamage, bool isLast, bool isCriticalHit, bool randomTarget)
        {
            // If target is not alive now (probably killed by other heroes), no need to continue
            if (!target.Alive || !Unit.Alive)
                yield break;

            var attackMovementComplete = false;
            var returnMovementComplete = false;
            var startPosition = gameObject.transform.position;

            var playAttackSfx = PendingAction.CreateNew<PlaySFX>("Play attack sfx");
            playAttackSfx.ClipName = Unit.BattleAbilitySfxName;

            // A target not in the player's own formation counts as top of screen, which selects
            // the offset the hero stops at.
            var isTargetOnTopOfScreen = !GamePlayContext.Instance.MyTeamFormation.HasUnit(target);
            var offset = isTargetOnTopOfScreen ? BattleSettings.Instance.MeleeAttackOnTargetOffsetTopScreen : BattleSettings.Instance.MeleeAttackOnTargetOffsetBottomScreen;
            var attackPath = new Vector3[2];
            attackPath[0] = gameObject.transform.position;
            attackPath[1] = target.transform.position + offset;

            ITweenHelper.MoveAlongPath(
                gameObject,
                attackPath,
                iTween.EaseType.easeInQuad,
                iTween.LoopType.none,
                0.2f,
                () => attackMovementComplete = true,
                0f);

            while (!attackMovementComplete)
            {
                yield return null;
            }

            PlayHitSfx(isCriticalHit);
            // Damage is applied only after the dash completes, as a negative health change. The
            // returned action's coroutine is the target's hit reaction.
            var dealtDamage = target.HealthChange(
                Unit,
                new BattleUnit.HealthChangedArgs(-initialDamage, GetElement(), isCriticalHit, false, !IsRangeAttack, HitEffect, false));
            GamePlayContext.Instance.ShakeCamera(isCriticalHit);

            // Passives are notified after every hit, so on-attack passives can trigger once per
            // hit.
            CheckPassiveAbilityTriggeredOnAttack(new OnDoingAttackArgs(target, initialDamage, GetElement(), true));

            if (!target.Alive)
            {
                // If we killed the enemy here, we can start returning as soon as the kill motion starts
                var returnPath = new Vector3[2];
                returnPath[0] = gameObject.transform.position;
                // After a kill in fixed mode the chain is done, since later hits on a dead target
                // are empty, so the hero goes all the way home. In random mode it goes back to
                // stage for the next pick, unless this was the last hit.
                returnPath[1] = (randomTarget && !isLast) ? startPosition : MyOriginalPosition;

                ITweenHelper.MoveAlongPath(
                    gameObject,
                    returnPath,
                    BattleSettings.Instance.MeleeAttackReturnEaseType,
                    iTween.LoopType.none,
                    0.2f,
                    () => returnMovementComplete = true,
                    0f);

                // The return move and the target's reaction run at the same time; both must finish
                // before the coroutine ends.
                yield return dealtDamage.Coroutine;

                while (!returnMovementComplete)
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

                var returnPath = new Vector3[2];
                returnPath[0] = gameObject.transform.position;
                // Middle hits go back to where they started, ready for the next dash; only the
                // last hit goes home. With 3 hits, hits 0 and 1 return to startPosition and hit 2
                // returns to MyOriginalPosition.
                returnPath[1] = isLast ? MyOriginalPosition : startPosition;

                ITweenHelper.MoveAlongPath(
                    gameObject,
                    returnPath,
                    BattleSettings.Instance.MeleeAttackReturnEaseType,
                    iTween.LoopType.none,
                    0.2f,
                    () => returnMovementComplete = true,
                    0f);

                while (!returnMovementComplete)
                {
                    yield return null;
                }
            }
        }

        /// <summary>
        /// A two-point path from the current position to the staging point.
        /// </summary>
        private static Vector3[] CreatePrepareAttackPath(
            GameObject me,
            GameObject target)
        {
            var prepareAttackPath = new Vector3[2];
            var myPosition = me.transform.position;
            var targetPosition = CalculateAttackStartPosition(me.transform.position, target.transform.position);
            prepareAttackPath[0] = myPosition;
            prepareAttackPath[1] = targetPosition;
            return prepareAttackPath;
        }

        private static Vector3 CalculateAttackStartPosition(
            Vector3 myPosition,
            Vector3 targetPosition)
        {
            // The point is 60% of the way toward the target, raised by a quarter of the distance.
            // For example, me at (0,0,0) and target at (10,0,0) give distance 10, lift 2.5 and the
            // point (6,2.5,0).
            var distance = Vector3.Distance(myPosition, targetPosition);
            var distance025 = distance / 4;
            var offsetUp = new Vector3(0, distance025, 0);

            return 0.4f * myPosition + 0.6f * targetPosition + offsetUp;
        }
    }
}
