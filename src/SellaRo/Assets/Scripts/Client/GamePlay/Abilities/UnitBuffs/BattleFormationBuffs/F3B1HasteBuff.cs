/*
 * Formation buff for front-row units only. Phase 0 adds a Haste at 10%, and later phases call
 * SetValue on that same Haste with 15%, 20% and 30% from a table keyed by phase, so phase 0 must
 * run first.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs;

namespace SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs.BattleFormationBuffs
{
    [UnitBuff.UnitBuffDetailsAttribute("疾")]
    public class F3B1HasteBuff : BattleFormationBuff
    {
        /// <summary>
        /// Haste percentage for each phase 0 to 3.
        /// </summary>
        static readonly Dictionary<int, int> HasteValueMap = new Dictionary<int, int> { { 0, 10 }, { 1, 15 }, { 2, 20 }, { 3, 30 } };

        public F3B1HasteBuff() { }
        public override void OnRemoved() { }

        public override string Name { get { return string.Format("F3B1 Haste {0}", Phase); } }
        protected override string Description { get { return string.Empty; } }

        protected override void ApplyPhase0()
        {     
            if (!Unit.IsInFrontRow) return;
            var haste = Unit.AddUnitBuff<Haste>();
            haste.SetValue(HasteValueMap[0], -1);
            haste.ParentBuff = this;
            haste.OnAdded();
            LinkedBuffs.Add(haste);
        }

        protected override void ApplyPhase1()
        {
            if (!Unit.IsInFrontRow) return;
            // Takes the first linked buff without a type check. Phase 0's Haste is the only entry
            // this class adds, so it is the one found.
            var haste = LinkedBuffs.First() as Haste;
            haste.SetValue(HasteValueMap[1], -1);
        }

        protected override void ApplyPhase2()
        {
            if (!Unit.IsInFrontRow) return;
            var haste = LinkedBuffs.First() as Haste;
            haste.SetValue(HasteValueMap[2], -1);
        }

        protected override void ApplyPhase3()
        {
            if (!Unit.IsInFrontRow) return;
            var haste = LinkedBuffs.First() as Haste;
            haste.SetValue(HasteValueMap[3], -1);
        }
    }
}
