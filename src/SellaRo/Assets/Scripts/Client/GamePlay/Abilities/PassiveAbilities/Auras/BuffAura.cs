/*
 * An aura that puts a configured buff on either all teammates or all enemies of its owner. It
 * links each buff back to the aura so the buff can be removed when the aura's effects are undone.
 */
using System;
using System.Linq;
using Assets.Scripts.Client.GamePlay.Abilities;
using Assets.Scripts.Client.GamePlay.Abilities.PassiveAbilities.Auras;
using Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Common;
using Scripts.Client.GamePlay;
using Scripts.Client.GamePlay.Battle;

namespace SellaRo.Assets.Scripts.Client.GamePlay.Abilities.PassiveAbilities.Auras
{
    public class BuffAura : Aura
    {
        public BuffAura()
        {
        }

        [AbilityProperty(AbilityProperty.PropertyType.TypeBuffType)]
        public UnitBuff.AvailableBuffTypes BuffType;

        [AbilityProperty(AbilityProperty.PropertyType.TypeTargetType)]
        public BattleAbility.TargetType AttackTargetType = BattleAbility.TargetType.AllTeammates;

        [AbilityProperty(AbilityProperty.PropertyType.TypeFloat)]
        public float BuffValue = 1f;

        /// <summary>
        /// The buff is returned so that Aura stores it in EffectedTargets and later hands it back
        /// to Deapply.
        /// </summary>
        public override object ApplyTo(BattleUnit unit)
        {
            var buff = UnitBuff.SetupBuff(unit, this, BuffType, -1, BuffValue);
            buff.AuraSource = this;
            return buff;
        }

        public override void Deapply(BattleUnit unit, object args)
        {
            // Takes the buff out of the status effects of the unit it sits on, then calls Kill on
            // it.
            var buff = args as UnitBuff;
            buff.Unit.StatusEffects.Remove(buff);
            buff.Kill();
        }

        public override bool ShouldApplyTo(BattleUnit unit)
        {
            // Membership is judged against the owning Unit's formations. Any target type other
            // than AllTeammates or AllEnemies throws, which aborts Aura.Use partway through its
            // loop.
            switch (AttackTargetType)
            {
                case BattleAbility.TargetType.AllTeammates:
                    return GamePlayContext.Instance.GetFriendTeamFormation(Unit).GetBattleUnits().Contains(unit);
                case BattleAbility.TargetType.AllEnemies:
                    return GamePlayContext.Instance.GetOpponentTeamFormation(Unit).GetBattleUnits().Contains(unit);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
