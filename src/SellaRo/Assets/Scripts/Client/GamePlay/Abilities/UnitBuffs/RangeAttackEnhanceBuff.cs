/*
 * Buff that adds a percentage to ranged attack damage, with EnhancePercentage set directly by its
 * creator. It has no LinkToUnitBuff attribute and no SetValue, so it is not in
 * AvailableBuffTypeMap and cannot be made through SetupBuff. Start shows an attack-increase text,
 * and removal has nothing to tear down.
 */
namespace SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs
{
    using global::Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs;

    using global::Scripts.Client.GamePlay.Battle;

    using global::Common.Assets.Scripts.Common;

    using UnityEngine;

    using SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs.BuffInterfaces;

    public class RangeAttackEnhanceBuff : UnitBuff, IRangeAttackEnhanceBuff
    {
        /// <summary>
        /// Shown in Description: 15 gives "Range attack damage +15%".
        /// </summary>
        public float EnhancePercentage { get; set; }

        private void Start()
        {
            Unit.GetComponent<HeroCard>().DamageTextController.CreateAttributeChangeText(DamageTextController.HeroAttributeChangeType.AttackIncrease);
        }

        /// <summary>
        /// Nothing to undo, since the buff creates no objects.
        /// </summary>
        public override void OnRemoved()
        {
        }

        protected override string Description
        {
            get
            {
                return string.Format("Range attack damage +{0}%", EnhancePercentage);
            }
        }

        public override string BuffIconName
        {
            get
            {
                return "RangeAttackEnhanceBuff";
            }
        }
    }
}
