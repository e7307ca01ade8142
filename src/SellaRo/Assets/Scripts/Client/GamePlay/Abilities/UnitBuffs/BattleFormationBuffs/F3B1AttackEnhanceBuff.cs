/*
 * Formation buff for front-row units only. Phase 0 adds an AttackEnhanceBuff at 10%, and phases 1
 * to 3 set it to 15%, 20% and 30%. The values come from a table keyed by phase.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs;

namespace SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs.BattleFormationBuffs
{
    [UnitBuff.UnitBuffDetailsAttribute("强")]
    class F3B1AttackEnhanceBuff : BattleFormationBuff
    {
        /// <summary>
        /// Percentage for each phase, indexed by the phase number 0 to 3.
        /// </summary>
        static readonly Dictionary<int, int> AttackEnhanceValueMap = new Dictionary<int, int> { { 0, 10 }, { 1, 15 }, { 2, 20 }, { 3, 30 } };

        public F3B1AttackEnhanceBuff() { }
        public override void OnRemoved() { }

        public override string Name { get { return string.Format("F3B1 Attack Enhance {0}", Phase); } }
        protected override string Description { get { return string.Empty; } }

        protected override void ApplyPhase0()
        {
            if (!Unit.IsInFrontRow) return;
            // This child is added without SetPermanent, unlike the AttackEnhanceBuff that
            // F2B2AllRoundBuff adds.
            var attackEnhanceBuff = Unit.AddUnitBuff<AttackEnhanceBuff>();
            attackEnhanceBuff.EnhancePercentage = AttackEnhanceValueMap[0];
            attackEnhanceBuff.ParentBuff = this;
            attackEnhanceBuff.OnAdded();
            LinkedBuffs.Add(attackEnhanceBuff);
        }
        protected override void ApplyPhase1()
        {
            if (!Unit.IsInFrontRow) return;
            // Takes the first linked buff without a type check, so it relies on phase 0's
            // AttackEnhanceBuff being the first entry. The as cast gives null for any other type.
            var attackEnhanceBuff = LinkedBuffs.First() as AttackEnhanceBuff;
            attackEnhanceBuff.EnhancePercentage = AttackEnhanceValueMap[1];
        }
        protected override void ApplyPhase2()
        {
            if (!Unit.IsInFrontRow) return;
            var attackEnhanceBuff = LinkedBuffs.First() as AttackEnhanceBuff;
            attackEnhanceBuff.EnhancePercentage = AttackEnhanceValueMap[2];
        }
        protected override void ApplyPhase3()
        {
            if (!Unit.IsInFrontRow) return;
            var attackEnhanceBuff = LinkedBuffs.First() as AttackEnhanceBuff;
            attackEnhanceBuff.EnhancePercentage = AttackEnhanceValueMap[3];
        }
    }
}
