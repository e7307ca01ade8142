/*
 * Buff holding a per-turn energy charge amount that is set from the float argument and shown in
 * Description; the class itself only stores and describes the amount.
 */
using Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs;
using SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs.BuffInterfaces;

namespace SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs
{
    [UnitBuff.LinkToUnitBuff(UnitBuff.AvailableBuffTypes.EnergyRegeneration)]
    public class EnergyRegeneration : UnitBuff, IFloatArgumentBuff
    {
        /// <summary>
        /// Public so the amount can be read each turn; it stays zero until SetValue runs.
        /// </summary>
        public int EnergyChargeEachTurn;

        public override string Name
        {
            get { return "Energy Regeneration"; }
        }

        protected override string Description
        {
            get { return string.Format("Auto charge {0} energy each turn before action.", EnergyChargeEachTurn); }
        }

        public override string BuffIconName
        {
            get { return "EnergyRegeneration"; }
        }

        public override void OnRemoved()
        {
            
        }

        public void SetValue(float value, int lastTurns)
        {
            TurnsLeft = lastTurns;
            LastTurns = lastTurns;
            // Cast truncates, so 2.9 becomes 2 energy per turn.
            EnergyChargeEachTurn = (int)value;
        }
    }
}
