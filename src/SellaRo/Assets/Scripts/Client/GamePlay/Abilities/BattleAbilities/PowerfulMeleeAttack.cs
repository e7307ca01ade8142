/*
 * A melee ability that moves the unit to its target, damages the main target plus any extra
 * targets chosen for AttackTargetType, may attach a buff to each survivor, and then moves back. As
 * a normal attack it uses damage and a critical flag supplied by the caller or rolled in AIUse. As
 * a special ability it derives damage from DamageMultiplier and rolls a critical per target at
 * impact. UseInternal separates the main target from the others and wraps DoAttackAndReturnMotion
 * in a PendingAction. That coroutine drives iTween movement through callbacks that set local flags
 * and waits on the damage actions. ToDetailDescription builds display text from configuration
 * alone, without needing a battle unit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.GamePlay.Abilities;
using Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Client.GamePlay.AI;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using Scripts.Client.Common;
using Scripts.Client.GamePlay;
using Scripts.Client.GamePlay.Battle;
using Scripts.Client.GamePlay.Hero;
using Random = Common.Assets.Scripts.Common.Random;

namespace SellaRo.Assets.Scripts.Client.GamePlay.Abilities.BattleAbilities {
    public class PowerfulMeleeAttack : BattleAbility {
        [AbilityProperty(AbilityProperty.PropertyType.TypeTargetType)]
        public TargetType AttackTargetType = TargetType.SingleEnemy;

        [AbilityProperty(AbilityProperty.PropertyType.TypeFloat)]
        public float DamageMultiplier = 4f;

        [AbilityProperty(AbilityProperty.PropertyType.TypeBuffType)]
        public UnitBuff.AvailableBuffTypes BuffType;

        [AbilityProperty(AbilityProperty.PropertyType.TypeFloat)]
        public float BuffValueMultiplier = 1f;

        [AbilityProperty(AbilityProperty.PropertyType.TypeInt)]
        public int BuffTurnCount;

        /// <summary>
        /// Passed to Random.IsTrigger in DoDamage to decide whether each surviving target receives
        /// the buff.
        /// </summary>
        [AbilityProperty(AbilityProperty.PropertyType.TypeInt)]
        public int BuffAttachedChancePercentage = 100;

        [AbilityProperty(AbilityProperty.PropertyType.TypeString)]
        public string ExtraHitEffectPrefabPath = string.Empty;

        public override PendingAction UseAsSpecialAbility(object args) {
            // For AllEnemies the stored Target is replaced by the unit's TargetUnit, which then
            // becomes the main target.
            if (AttackTargetType == TargetType.AllEnemies) {
                Target = Unit.TargetUnit;
            }
            var initialDamage = DamageArbitrator.CalculateInGameAbilityDamage(Unit, IsRangeAttack, DamageMultiplier,
                GetElement());
            // Passes no critical and isNormalAttack false; the critical is rolled later, per
            // target, inside DoAttackAndReturnMotion.
            return UseInternal(Target, initialDamage, false, false);
        }

        public override PendingAction UseAsNormalAbility(float initialDamage, bool isCriticalHit) {
            // A normal attack is only supported against a single enemy; every other target type
            // throws.
            if (AttackTargetType != TargetType.SingleEnemy) {
                throw new NotImplementedException(
                    "Powerful melee attack casting on multiple targets should not be hero's normal skill!");
            }
            return UseInternal(Target, initialDamage, isCriticalHit, true);
        }

        public override bool IsTargetOptional(BattleUnit unit) {
            // AllEnemies never accepts a picked unit. The single-target types accept a unit only
            // if it belongs to the opposing formation and is a valid attack target. Any other
            // value throws.
            switch (AttackTargetType) {
                case TargetType.AllEnemies:
                    return false;
                case TargetType.SingleEnemy:
                case TargetType.SingleColumn:
                case TargetType.SingleRow:
                    return GamePlayContext.Instance.GetOpponentTeamFormation(Unit).HasUnit(unit) &&
                           GamePlayContext.Instance.IsValidAttackTarget(Unit, unit, IsRangeAttack);
                default:
                    throw new ArgumentOutOfRangeException("Bad target type!");
            }
        }

        public override PendingAction AIUse() {
            bool isCriticalHit;
            var initialDamage = DamageArbitrator.CalculateInGameAbilityDamage(Unit, IsRangeAttack, DamageMultiplier,
                GetElement());
            var criticalDamage = DamageArbitrator.CheckCriticalHit(Unit, initialDamage, out isCriticalHit);
            // The critical is rolled here either way, but only the normal attack uses it; as a
            // special ability the roll that counts happens per target at impact inside
            // DoAttackAndReturnMotion.
            if (this == Unit.NormalAbility) {
                return UseInternal(Target, criticalDamage, isCriticalHit, true);
            }
            return UseInternal(Target, initialDamage, false, false);
        }

        public override BattleAbilityEvaluation AIEvaluate(BattleUnit target) {
            // Sums estimated damage over every target FindAllTargets returns. For example, targets
            // with health 20 and 50, each hit for 30, give TotalDamage 60 and KillEnemyCount 1.
            // RealDamage is capped by the chosen target's health only, not by the sum over all
            // targets.
            var allTargets = FindAllTargets(AttackTargetType, target);
            var totalDamage = 0;
            var killCount = 0;
            foreach (var unit in allTargets) {
                var estimatedDamage = DamageArbitrator.CalculateInGameAbilityDamage(Unit, IsRangeAttack, DamageMultiplier,
                    GetElement());
                var unitDamage = DamageArbitrator.GetFinalDamage(estimatedDamage, GetElement(), unit);
                totalDamage += unitDamage;
                if (unit.CurrentHealth <= unitDamage) {
                    killCount++;
                }
            }
            var killEnemyCount = killCount;

            return new BattleAbilityEvaluation {
                Ability = this,
                Target = target,
                KillEnemyCount = killEnemyCount,
                TotalDamage = totalDamage,
                RealDamage = Mathf.Min(totalDamage, target.CurrentHealth),
                Tendency =
                    killEnemyCount > 0
                        ? BattleAbilityEvaluation.UseAbilityTendency.Yes
                        : BattleAbilityEvaluation.UseAbilityTendency.No
            };
        }

        public override IEnumerable<BattleUnit> AIGetAllValidTargets() {
            return GamePlayContext.Instance.GetOpponentTeamFormation(Unit).GetBattleUnits()
                .MyWhere(u => GamePlayContext.Instance.IsValidAttackTarget(Unit, u, IsRangeAttack));
        }

        public override bool IsRangeAttack {
            get { return false; }
        }

        public override bool IsDamageAbility {
            get { return true; }
        }

        public override TargetType TheTargetType {
            get { return AttackTargetType; }
        }

        /// <summary>
        /// Reads DamageMultiplier from the property map as a float and computes damage as a
        /// non-ranged ability. For example, a computed damage of 57.6 produces "Damage is 58.".
        /// </summary>
        public static string ToDetailDescription(HeroAbilityConfiguration config, HeroAttributes heroAttributes,
			List<string> abilityNames, List<UnitBuff> buffs, bool isInFrontRow) {
            var attack = BattleUnit.CalculateFinalAttackValue(heroAttributes.MajorAttack, true, buffs, abilityNames, isInFrontRow);
            var multiplier = (float) config.PropertyMap["DamageMultiplier"].Value;
            var damage = DamageArbitrator.CalculateAbilityDamage(attack, false, multiplier, buffs);
            return string.Format("Damage is {0}.", Mathf.RoundToInt(damage));
        }

        private PendingAction UseInternal(BattleUnit mainTarget, float initialDamage, bool isCriticalHit,
            bool isNormalAttack) {
            // Removing the main target from the gathered list keeps the foreach in
            // DoAttackAndReturnMotion from damaging it a second time.
            var otherTargets = FindAllTargets(AttackTargetType, mainTarget);
            otherTargets.Remove(mainTarget);
            // ReSharper disable once RedundantTypeArgumentsOfMethod
            var allTargetBeingAttackedCompleted = PendingAction.CreateNewWithGenericArg
                <BattleUnit, List<BattleUnit>, float, bool, bool>(string.Format("{0} is using {1}", Unit.Name, Name),
                    DoAttackAndReturnMotion, null, mainTarget, otherTargets, initialDamage, isCriticalHit, isNormalAttack);
            return allTargetBeingAttackedCompleted;
        }

        private IEnumerator DoAttackAndReturnMotion(BattleUnit mainTarget, List<BattleUnit> otherTargets,
            float initialDamage, bool isCriticalHit, bool isNormalAttack) {
            // A dead main target cancels the whole attack, including the hits on other targets.
            if (mainTarget != null && !mainTarget.Alive) {
                yield break;
            }
            var attackMovementComplete = false;
            var returnMovementComplete = false;
            // The target counts as top-of-screen when it is not in MyTeamFormation. This flag
            // selects the formation offset and the shape of both paths.
            var isTargetOnTopOfScreen = !GamePlayContext.Instance.MyTeamFormation.HasUnit(mainTarget);

            Vector3 toPosition;
            // AllEnemies aims at a point offset from the whole formation rather than at one unit.
            if (AttackTargetType == TargetType.AllEnemies) {
                if (isTargetOnTopOfScreen) {
                    toPosition = GamePlayContext.Instance.EnemyTeamFormation.transform.position -
                                 BattleSettings.Instance.MeleeAttackOnTargetOffsetTopScreen;
                }
                else {
                    toPosition = GamePlayContext.Instance.MyTeamFormation.transform.position -
                                 BattleSettings.Instance.MeleeAttackOnTargetOffsetBottomScreen;
                }
            }
            else {
                toPosition = mainTarget.transform.position;
            }
            var attackPath = BattleFieldHelper.CreateMeleeAttackPath(transform.position, toPosition,
                BattleSettings.Instance.MeleeAttackGoUpRatio, isTargetOnTopOfScreen);
            // The return path is built from the attacker's starting position, before the attack
            // movement begins.
            var returnPath = BattleFieldHelper.CreateMeleeAttackReturnPath(gameObject.transform.position,
                toPosition, isTargetOnTopOfScreen);

            var playAttackSfx = PendingAction.CreateNew<PlaySFX>("Play attack sfx", null);
            playAttackSfx.ClipName = Unit.NormalAbility == this ? Unit.NormalAbilitySfxName : Unit.BattleAbilitySfxName;

            // The completion callback sets the flag that the loop below polls once per frame.
            ITweenHelper.MoveAlongPath(gameObject, attackPath, BattleSettings.Instance.MeleeAttackEaseType,
                iTween.LoopType.none, BattleSettings.Instance.MeleeAttackDuration, () => attackMovementComplete = true);
            while (!attackMovementComplete) {
                yield return null;
            }

            PendingAction doDamageToMainTarget = null;
            // An empty action that waits on every damage action, so it completes only when all
            // targets have been handled.
            var doDamageToAllTargets = PendingAction.CreateEmpty();
            // The special path rolls a critical for the main target here, and marks the hit as
            // melee only when the type is not AllEnemies. The normal path uses the critical it was
            // given.
            if (!isNormalAttack) {
                bool isCriticalHitFromArbitrator;
                var criticalDamage = DamageArbitrator.CheckCriticalHit(Unit, initialDamage, out isCriticalHitFromArbitrator);
                doDamageToMainTarget = DoDamage(mainTarget,
                    criticalDamage, isCriticalHitFromArbitrator, isNormalAttack,
                    AttackTargetType != TargetType.AllEnemies && !IsRangeAttack);
                doDamageToAllTargets.WaitFor(doDamageToMainTarget);
            }
            else {
                doDamageToMainTarget = DoDamage(mainTarget, initialDamage, isCriticalHit, isNormalAttack, !IsRangeAttack);
                doDamageToAllTargets.WaitFor(doDamageToMainTarget);
            }
            // Each extra target gets its own critical roll, and its hit is never flagged as melee.
            foreach (var unit in otherTargets) {
                bool isUnitCriticalHit;
                var unitCriticalDamage  = DamageArbitrator.CheckCriticalHit(Unit, initialDamage, out isUnitCriticalHit);
                doDamageToAllTargets.WaitFor(DoDamage(unit, unitCriticalDamage, isUnitCriticalHit, isNormalAttack, false));
            }

            if (!string.IsNullOrEmpty(ExtraHitEffectPrefabPath)) {
                Vector3 hitEffectAppearPosition;
                // SingleRow places the effect at x 0, at the main target's y and z. SingleColumn
                // and any other type throw here.
                if (AttackTargetType == TargetType.SingleEnemy) {
                    hitEffectAppearPosition = mainTarget.transform.position;
                }
                else if (AttackTargetType == TargetType.AllEnemies) {
                    if (isTargetOnTopOfScreen) {
                        hitEffectAppearPosition =
                            GamePlayContext.Instance.EnemyTeamFormation.transform.position -
                            BattleSettings.Instance.MeleeAttackOnTargetOffsetTopScreen;
                    }
                    else {
                        hitEffectAppearPosition =
                            GamePlayContext.Instance.MyTeamFormation.transform.position -
                            BattleSettings.Instance.MeleeAttackOnTargetOffsetBottomScreen;
                    }
                }
                else if (AttackTargetType == TargetType.SingleRow) {
                    hitEffectAppearPosition = new Vector3(0f, mainTarget.transform.position.y,
                        mainTarget.transform.position.z);
                }
                else {
                    throw new ArgumentException(
                        "Attack target type for powerful melee attack must be SingleEnemy, AllEnemies, or SingleRow!");
                }
                ResourceManager.InstantiatePrefab("GamePlay", ExtraHitEffectPrefabPath, null,
                    hitEffectAppearPosition, Quaternion.identity);
            }
			// Shakes based on the isCriticalHit parameter, which is false on the special path even
			// when a per-target roll produced a critical.
			GamePlayContext.Instance.ShakeCamera(isCriticalHit);

            // If the main target died or every enemy is being hit, the return movement starts at
            // once and runs alongside the damage; the coroutine then waits for both. Otherwise the
            // attacker waits for the main target's damage first, stays put if it is no longer
            // alive, and only then walks back. That branch does not wait on the other targets'
            // damage.
            if (!mainTarget.Alive || AttackTargetType == TargetType.AllEnemies) {
                ITweenHelper.MoveAlongPath(gameObject, returnPath,
                    BattleSettings.Instance.MeleeAttackReturnEaseType, iTween.LoopType.none,
                    BattleSettings.Instance.MeleeAttackReturnDuration, () => returnMovementComplete = true);
                yield return doDamageToAllTargets.Coroutine;
                while (!returnMovementComplete) {
                    yield return null;
                }
            }
            else {
                yield return doDamageToMainTarget.Coroutine;
                if (!Unit.Alive) {
                    yield break;
                }
                ITweenHelper.MoveAlongPath(gameObject, returnPath,
                    BattleSettings.Instance.MeleeAttackReturnEaseType, iTween.LoopType.none,
                    BattleSettings.Instance.MeleeAttackReturnDuration, () => returnMovementComplete = true);
                while (!returnMovementComplete) {
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Plays the hit sound, applies the negative health change, runs passive checks, and may
        /// attach the buff. It returns the health-change action so callers can wait on it.
        /// </summary>
        private PendingAction DoDamage(BattleUnit target, float initialDamage, bool isCriticalHit, bool isNormalAttack, bool isMeleeAttack) {
            PlayHitSfx(isCriticalHit);
            var dealtDamage = target.HealthChange(
                Unit, new BattleUnit.HealthChangedArgs(-initialDamage, GetElement(), isCriticalHit, isNormalAttack, isMeleeAttack, HitEffect, false));
            CheckPassiveAbilityTriggeredOnAttack(new OnDoingAttackArgs(target, initialDamage, GetElement(), true));

            // The alive check runs after HealthChange has been called. The buff value is derived
            // from the damage passed in, which on the special path already includes any critical.
            if (target.Alive && Random.IsTrigger(BuffAttachedChancePercentage, false)) {
                var buffValue = UnitBuff.GetBuffValue(initialDamage, BuffValueMultiplier, BuffType);
                UnitBuff.SetupBuff(target, this, BuffType, BuffTurnCount, buffValue);
            }
            return dealtDamage;
        }
    }
}
