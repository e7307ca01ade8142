/*
 * Applies a configurable buff to the unit or units chosen by AttackTargetType and returns a timed
 * wait action that stands for the cast. Its four tagged fields form the property map built from
 * AbilityPropertyAttribute. AIUse and UseAsSpecialAbility both run UseInternal against the current
 * Target. That method attaches a buff through UnitBuff.SetupBuff to each unit from FindAllTargets.
 * For AI play, AIGetAllValidTargets supplies the candidate units, IsTargetOptional checks each
 * one, and AIEvaluate scores them.
 */
using System;
using Assets.Scripts.Client.GamePlay.Abilities;
using Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Client.GamePlay.AI;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using Scripts.Client.Common;
using Scripts.Client.GamePlay;
using Scripts.Client.GamePlay.Battle;
using System.Collections.Generic;
using System.Linq;

namespace SellaRo.Assets.Scripts.Client.GamePlay.Abilities.BattleAbilities
{
    public class AttachBuff : BattleAbility
    {
        /// <summary>
        /// The target mode drives targeting checks, the candidate lists, the AI tendency and how
        /// far UseInternal spreads the buff.
        /// </summary>
        [AbilityProperty(AbilityProperty.PropertyType.TypeTargetType)]public TargetType AttackTargetType = TargetType.SingleEnemy;
        [AbilityProperty(AbilityProperty.PropertyType.TypeBuffType)]public UnitBuff.AvailableBuffTypes BuffType;
        [AbilityProperty(AbilityProperty.PropertyType.TypeFloat)] public float BuffValue = 1.0f;
        /// <summary>
        /// Defaults to 0. Because it also multiplies into the AI score, a zero turn count makes
        /// every evaluation score 0.
        /// </summary>
        [AbilityProperty(AbilityProperty.PropertyType.TypeInt)] public int BuffTurnCount;

        public override PendingAction AIUse()
        {
            Debug.Assert(Target != null);
            // Target must already be set when the AI calls this method.
            return UseInternal(Unit, Target, this, BuffType, BuffValue, BuffTurnCount);
        }

        /// <summary>
        /// Searches the caster's own team. Within a row it prefers the first unit whose
        /// CurrentHealth is below FinalHealth and otherwise takes the first unit. The back row is
        /// used only when the front row is empty.
        /// </summary>
        private BattleUnit AIGetTarget()
        {
            var formation = GamePlayContext.Instance.GetFriendTeamFormation(Unit);
            var frontRow = formation.GetBattleUnitsInFrontRow().ToList();

            BattleUnit target;

            if (frontRow.Count > 0)
            {
                // Example: with a front row at 100/100 and 60/100 health, the 60/100 unit is
                // chosen.
                target = frontRow.MyFirstOrDefault(u => u.CurrentHealth < u.FinalHealth);
                if (target == null)
                {
                    target = frontRow.MyFirst();
                }
            }
            else
            {
                var backRow = formation.GetBattleUnitsInBackRow().ToList();

                target = backRow.MyFirstOrDefault(u => u.CurrentHealth < u.FinalHealth);
                if (target == null)
                {
                    target = backRow.MyFirst();
                }
            }

            if (target == null)
            {
                throw new Exception("So strange can't find any valid target!");
            }
            return target;
        }


        public override PendingAction UseAsSpecialAbility(object args)
        {
            return UseInternal(Unit, Target, this, BuffType, BuffValue, BuffTurnCount);
        }

        public override PendingAction UseAsNormalAbility(float initialDamage, bool isCriticalHit)
        {
            // This ability cannot run as a normal attack, so this path always throws.
            throw new NotSupportedException();
        }

        /// <summary>
        /// This is the flag passed to IsValidAttackTarget in IsTargetOptional.
        /// </summary>
        public override bool IsRangeAttack
        {
            get { return true; }
        }

        public override bool IsDamageAbility
        {
            get { return false; }
        }

        public override TargetType TheTargetType
        {
            get { return AttackTargetType; }
        }

        /// <summary>
        /// Returns whether this unit may be picked. Single-enemy, column and row modes need the
        /// unit to be in the opposing formation and to pass IsValidAttackTarget. SingleTeammate
        /// needs only membership in the caster's formation. Self and the All modes return false for
        /// any unit.
        /// </summary>
        public override bool IsTargetOptional(BattleUnit unit)
        {
            switch (AttackTargetType)
            {
                case TargetType.Self:
                    return false;
                case TargetType.SingleEnemy:
                    return GamePlayContext.Instance.GetOpponentTeamFormation(this.Unit).HasUnit(unit) &&
                        GamePlayContext.Instance.IsValidAttackTarget(this.Unit, unit, IsRangeAttack);
                case TargetType.SingleTeammate:
                    return GamePlayContext.Instance.GetFriendTeamFormation(this.Unit).HasUnit(unit);
                case TargetType.AllEnemies:
                    return false;
                case TargetType.AllTeammates:
                    return false;
                case TargetType.SingleColumn:
                    return GamePlayContext.Instance.GetOpponentTeamFormation(this.Unit).HasUnit(unit) &&
                        GamePlayContext.Instance.IsValidAttackTarget(this.Unit, unit, IsRangeAttack);
                case TargetType.SingleRow:
                    return GamePlayContext.Instance.GetOpponentTeamFormation(this.Unit).HasUnit(unit) &&
                        GamePlayContext.Instance.IsValidAttackTarget(this.Unit, unit, IsRangeAttack);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public override BattleAbilityEvaluation AIEvaluate(BattleUnit target)
        {
            BattleAbilityEvaluation.UseAbilityTendency tendency;
            switch (AttackTargetType)
            {
                case TargetType.Self:
                    tendency = BattleAbilityEvaluation.UseAbilityTendency.Yes;
                    break;
                case TargetType.SingleEnemy:
                case TargetType.SingleTeammate:
                    // The runtime types are compared exactly, so a subclass of the mapped buff
                    // type does not count as already present. An existing buff lowers the tendency
                    // to Maybe.
                    if (target.GetAllBuffs().Any(b => b.GetType() == UnitBuff.AvailableBuffTypeMap[BuffType]))
                    {
                        tendency = BattleAbilityEvaluation.UseAbilityTendency.Maybe;
                    }
                    else
                    {
                        tendency = BattleAbilityEvaluation.UseAbilityTendency.Yes;
                    }
                    break;
                case TargetType.AllEnemies:
                    tendency = BattleAbilityEvaluation.UseAbilityTendency.Yes;
                    break;
                case TargetType.AllTeammates:
                    tendency = BattleAbilityEvaluation.UseAbilityTendency.Yes;
                    break;
                case TargetType.SingleColumn:
                    tendency = BattleAbilityEvaluation.UseAbilityTendency.Yes;
                    break;
                case TargetType.SingleRow:
                    tendency = BattleAbilityEvaluation.UseAbilityTendency.Yes;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // The score is turns × caster MajorAttack × 5 × the target's health fraction,
            // truncated to int. Example: 3 turns, MajorAttack 20 and 50/100 health give 3·20·5·0.5
            // = 150. The float cast keeps the division from truncating to 0 or 1.
            var myValue = (int)(this.BuffTurnCount * Unit.MajorAttack * 5 * ((float)target.CurrentHealth / target.FinalHealth));

            var eval = new BattleAbilityEvaluation
            {
                Ability = this,
                Target = target,
                KillEnemyCount = 0,
                TotalDamage = myValue,
                RealDamage = myValue,
                IsAbilityCauseDamage = false,
                Tendency = tendency
            };
            return eval;
        }

        /// <summary>
        /// Self and teammate modes return the caster's whole team, not only the caster. All enemy
        /// modes return the opposing team.
        /// </summary>
        public override IEnumerable<BattleUnit> AIGetAllValidTargets()
        {
            switch (AttackTargetType)
            {
                case TargetType.Self:
                    return GamePlayContext.Instance.GetFriendTeamFormation(Unit).GetBattleUnits();
                case TargetType.SingleEnemy:
                    return GamePlayContext.Instance.GetOpponentTeamFormation(Unit).GetBattleUnits();
                case TargetType.SingleTeammate:
                    return GamePlayContext.Instance.GetFriendTeamFormation(Unit).GetBattleUnits();
                case TargetType.AllEnemies:
                    return GamePlayContext.Instance.GetOpponentTeamFormation(Unit).GetBattleUnits();
                case TargetType.AllTeammates:
                    return GamePlayContext.Instance.GetFriendTeamFormation(Unit).GetBattleUnits();
                case TargetType.SingleColumn:
                    return GamePlayContext.Instance.GetOpponentTeamFormation(Unit).GetBattleUnits();
                case TargetType.SingleRow:
                    return GamePlayContext.Instance.GetOpponentTeamFormation(Unit).GetBattleUnits();
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public PendingAction UseInternal(BattleUnit caster, BattleUnit mainTarget, BattleAbility ability,
            UnitBuff.AvailableBuffTypes buffType, float buffValue, int buffTurnCount)
        {
            var playSfx = PendingAction.CreateNew<PlaySFX>("Use ability sfx");
            // The clip is chosen from this ability's own Unit, not from the caster argument.
            playSfx.ClipName = (Unit.NormalAbility == this)
                ? Unit.NormalAbilitySfxName
                : Unit.BattleAbilitySfxName;

            //foreach valid target
            var targets = FindAllTargets(AttackTargetType, mainTarget);

            foreach (var battleUnit in targets)
            {
                var buff = UnitBuff.SetupBuff(battleUnit, this, buffType, buffTurnCount, buffValue);
                // A buff the caster places on itself gets ShouldSkipTurnCount 1. Every other
                // target gets 0.
                buff.ShouldSkipTurnCount = caster == battleUnit ? 1 : 0;
            }

            // The buffs are already attached by this point. The returned wait only holds play for
            // BattleSettings.AttachBuffDuration, and its name records the caster, buff type and
            // target mode.
            var wait = PendingAction.CreateNew<WaitForSecondsAction>(String.Format("{0} is casting {1} on {2}", caster.Name,
                buffType, AttackTargetType));

            wait.Seconds = BattleSettings.Instance.AttachBuffDuration;

            return wait;
        }
    }
}
