namespace SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs.BuffInterfaces
{
    /// <summary>
    /// Marks a debuff that stops the unit from acting; a cleansing heal removes it.
    /// </summary>
    public interface IActionDebuff
    {
    }
}
