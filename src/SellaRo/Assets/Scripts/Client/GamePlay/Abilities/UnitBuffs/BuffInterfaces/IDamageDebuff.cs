namespace SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs.BuffInterfaces
{
    /// <summary>
    /// Marks a debuff that hurts the unit over time; a cleansing heal removes it.
    /// </summary>
    public interface IDamageDebuff
    {
    }
}
