/*
 * Abstract UnitBuff subclass whose only addition is a public integer Value.
 */
using Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs;

using Common.Assets.Scripts.Common;

namespace Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs
{
    public abstract class TotalHPChangeBuff : UnitBuff
    {
        public int Value;
    }
}
