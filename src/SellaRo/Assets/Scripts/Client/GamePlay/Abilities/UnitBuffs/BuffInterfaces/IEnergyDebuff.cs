namespace SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs.BuffInterfaces
{
    /// <summary>
    /// Marks a debuff that drains or blocks the unit's energy; a cleansing heal removes it.
    /// </summary>
    public interface IEnergyDebuff
    {
    }
}
