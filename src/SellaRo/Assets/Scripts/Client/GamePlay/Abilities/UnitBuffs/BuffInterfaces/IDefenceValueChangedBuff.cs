using Common.Assets.Scripts.Common;

namespace SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs.BuffInterfaces
{
    /// <summary>
    /// Adds a defence percentage against attacks of the given element.
    /// </summary>
    public interface IDefenceValueChangedBuff
    {
        int GetDefenceValue(GlobalCommon.GemElement element);
    }
}
