/*
 * Defines a battle ability type that targets a single enemy and exposes two editable properties,
 * one string and one float, through AbilityProperty attributes. Both properties are declared with
 * their types for the ability configuration but are not read by any code shown here.
 */
using System.Collections;
using System.Collections.Generic;
using SellaRo.Assets.Scripts.Client.GamePlay.AI;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using Scripts.Client.GamePlay.Battle;
using UnityEngine;

namespace Assets.Scripts.Client.GamePlay.Abilities.BattleAbilities
{
    public class TestAbilityTemplate:BattleAbility
    {
        /// <summary>
        /// The TypeString tag gives the configured type of this field, and its initial value keeps
        /// it non-null until a configured value is assigned.
        /// </summary>
        [AbilityProperty(AbilityProperty.PropertyType.TypeString)] public string TestProperty1 = string.Empty;

        /// <summary>
        /// The TypeFloat tag gives the configured type of this field, and it starts at the float
        /// default of zero.
        /// </summary>
        [AbilityProperty(AbilityProperty.PropertyType.TypeFloat)] public float TestProperty2;

        public override PendingAction AIUse()
        {
            throw new System.NotImplementedException();
        }

        public override PendingAction UseAsSpecialAbility(object args)
        {
            throw new System.NotImplementedException();
        }

        public override PendingAction UseAsNormalAbility(float initialDamage, bool isCriticalHit)
        {
            throw new System.NotImplementedException();
        }

        public override bool IsTargetOptional(BattleUnit unit)
        {
            throw new System.NotImplementedException();
        }

        public override IEnumerable<BattleUnit> AIGetAllValidTargets()
        {
            throw new System.NotImplementedException();
        }

        public override bool IsRangeAttack
        {
            get
            {
                throw new System.NotImplementedException();
            }
        }
        public override bool IsDamageAbility
        {
            get
            {
                throw new System.NotImplementedException();
            }
        }

        /// <summary>
        /// The target type is fixed here as a single enemy, unlike abilities that read it from a
        /// configurable field.
        /// </summary>
        public override TargetType TheTargetType
        {
            get { return TargetType.SingleEnemy; }
        }

        public override BattleAbilityEvaluation AIEvaluate(BattleUnit target)
        {
            throw new System.NotImplementedException();
        }
    }
}
