using Common.Assets.Scripts.Common;

namespace SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs.BuffInterfaces
{
    /// <summary>
    /// Deals damage of its element to the unit before each of the unit's actions.
    /// </summary>
    public interface IInflictDamageEachTurnBeforeActionBuff
    {
        int DamageEachTurn { get; }

        GlobalCommon.GemElement GemElement { get; }
    }
}
