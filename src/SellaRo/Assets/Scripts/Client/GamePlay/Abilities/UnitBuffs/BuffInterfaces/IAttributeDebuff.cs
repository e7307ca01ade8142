namespace SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs.BuffInterfaces
{
    /// <summary>
    /// A buff that changes an attribute either way; it counts as a debuff only while IsNegative
    /// returns true.
    /// </summary>
    public interface IAttributeDebuff
    {
        bool IsNegative();
    }
}
