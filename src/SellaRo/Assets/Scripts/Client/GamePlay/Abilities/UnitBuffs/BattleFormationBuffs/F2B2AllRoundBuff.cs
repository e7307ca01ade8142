/*
 * Formation buff whose bonus depends on the unit's row. Front-row units get a permanent
 * AttackEnhanceBuff and back-row units get a permanent ResistToAllElements, both at 10%, 15%, 20%
 * and 30% for phases 0 to 3. Phase 0 creates the child buff and records it in LinkedBuffs. Each
 * later phase finds it by type and overwrites its value, so phase 0 must run first.
 */
using System.Linq;
using Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs;

namespace SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs.BattleFormationBuffs
{
    [UnitBuff.UnitBuffDetailsAttribute("胜")]
    public class F2B2AllRoundBuff : BattleFormationBuff
    {
        private const int Phase0EnhancePercentage = 10;
        private const int Phase1EnhancePercentage = 15;
        private const int Phase2EnhancePercentage = 20;
        private const int Phase3EnhancePercentage = 30;

        public F2B2AllRoundBuff() { }
        public override void OnRemoved() { }

        public override string Name { get { return string.Format("F2B2 All Round Buff {0}", Phase); } }
        protected override string Description { get { return string.Empty; } }

        protected override void ApplyPhase0()
        {
            // Each phase picks its branch from the current row, so the lookups in later phases
            // expect the same row that phase 0 saw.
            if (Unit.IsInFrontRow)
            {
                var attackEnhanceBuff = Unit.AddUnitBuff<AttackEnhanceBuff>();
                attackEnhanceBuff.EnhancePercentage = Phase0EnhancePercentage;
                // Each child gets this buff as its ParentBuff, is made permanent and has OnAdded
                // called before it is kept in LinkedBuffs for later phases.
                attackEnhanceBuff.ParentBuff = this;
                attackEnhanceBuff.SetPermanent();
                attackEnhanceBuff.OnAdded();
                LinkedBuffs.Add(attackEnhanceBuff);
            }
            else
            {
                var resistToAllElementsBuff = Unit.AddUnitBuff<ResistToAllElements>();
                // ResistToAllElements takes the percentage through Value rather than
                // EnhancePercentage.
                resistToAllElementsBuff.Value = Phase0EnhancePercentage;
                resistToAllElementsBuff.ParentBuff = this;
                resistToAllElementsBuff.SetPermanent();
                resistToAllElementsBuff.OnAdded();
                LinkedBuffs.Add(resistToAllElementsBuff);
            }
        }
        protected override void ApplyPhase1()
        {
            if (Unit.IsInFrontRow)
            {
                // Finds the child by type, so other entries in LinkedBuffs do not affect this
                // lookup.
                var attackEnhanceBuff = LinkedBuffs.First(b => b is AttackEnhanceBuff) as AttackEnhanceBuff;
                attackEnhanceBuff.EnhancePercentage = Phase1EnhancePercentage;
            }
            else
            {
                var resistToAllElementsBuff = LinkedBuffs.First(b => b is ResistToAllElements) as ResistToAllElements;
                resistToAllElementsBuff.Value = Phase1EnhancePercentage;
            }
        }
        protected override void ApplyPhase2()
        {
            if (Unit.IsInFrontRow)
            {
                var attackEnhanceBuff = LinkedBuffs.First(b => b is AttackEnhanceBuff) as AttackEnhanceBuff;
                attackEnhanceBuff.EnhancePercentage = Phase2EnhancePercentage;
            }
            else
            {
                var resistToAllElementsBuff = LinkedBuffs.First(b => b is ResistToAllElements) as ResistToAllElements;
                resistToAllElementsBuff.Value = Phase2EnhancePercentage;
            }
        }
        protected override void ApplyPhase3()
        {
            if (Unit.IsInFrontRow)
            {
                var attackEnhanceBuff = LinkedBuffs.First(b => b is AttackEnhanceBuff) as AttackEnhanceBuff;
                attackEnhanceBuff.EnhancePercentage = Phase3EnhancePercentage;
            }
            else
            {
                var resistToAllElementsBuff = LinkedBuffs.First(b => b is ResistToAllElements) as ResistToAllElements;
                resistToAllElementsBuff.Value = Phase3EnhancePercentage;
            }
        }
    }
}
