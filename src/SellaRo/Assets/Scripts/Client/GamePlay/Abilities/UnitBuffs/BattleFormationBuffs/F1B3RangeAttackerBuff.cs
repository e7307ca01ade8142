/*
 * Formation buff that strengthens back-row units only; front-row units get nothing in any phase.
 * Phase 0 adds a permanent ranged-attack bonus of 10%, which phase 1 raises to 20%. Phase 2 adds a
 * Haste of 10%, which phase 3 raises to 25%.
 */
using System.Linq;
using Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs;

namespace SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs.BattleFormationBuffs
{
    [UnitBuff.UnitBuffDetailsAttribute("远")]
    public class F1B3RangeAttackerBuff : BattleFormationBuff
    {
        private const int Level0DamageEnhancePercentage = 10;
        private const int Level1DamageEnhancePercentage = 20;
        private const int Level2SpeedEnhancePercentage = 10;
        private const int Level3SpeedEnhancePercentage = 25;


        public F1B3RangeAttackerBuff() { }
        public override void OnRemoved() { }

        public override string Name { get { return string.Format("F3B1 Range Buff {0}", Phase); } }
        protected override string Description { get { return string.Empty; } }

        protected override void ApplyPhase0()
        {
            // Every phase repeats this row check, and the later phases rely on it to skip units
            // that never received the buffs they look up.
            if (Unit.IsInFrontRow) return;
            var rangeAttackEnhanceBuff = Unit.AddUnitBuff<RangeAttackEnhanceBuff>();
            rangeAttackEnhanceBuff.EnhancePercentage = Level0DamageEnhancePercentage;
            rangeAttackEnhanceBuff.ParentBuff = this;
            rangeAttackEnhanceBuff.SetPermanent();
            rangeAttackEnhanceBuff.OnAdded();
            LinkedBuffs.Add(rangeAttackEnhanceBuff);
        }

        protected override void ApplyPhase1()
        {
            if (Unit.IsInFrontRow) return;
            // Needs phase 0 to have run on this unit; First throws if no RangeAttackEnhanceBuff is
            // linked.
            var rangeAttackEnhanceBuff = LinkedBuffs.First(b => b is RangeAttackEnhanceBuff) as RangeAttackEnhanceBuff;
            rangeAttackEnhanceBuff.EnhancePercentage = Level1DamageEnhancePercentage;
        }

        protected override void ApplyPhase2()
        {
            if (Unit.IsInFrontRow) return;
            var haste = Unit.AddUnitBuff<Haste>();
            // Passes -1 as the turn argument, as every formation Haste in these files does.
            haste.SetValue(Level2SpeedEnhancePercentage, -1);
            haste.ParentBuff = this;
            haste.OnAdded();
            LinkedBuffs.Add(haste);
        }

        protected override void ApplyPhase3()
        {
            if (Unit.IsInFrontRow) return;
            // Needs phase 2 to have added the Haste. Setting 25% updates that buff rather than
            // stacking a second one.
            var haste = LinkedBuffs.First(b => b is Haste) as Haste;
            haste.SetValue(Level3SpeedEnhancePercentage, -1);
        }
    }
}
