namespace SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs.BuffInterfaces
{
    /// <summary>
    /// Changes the unit's attack values by a signed percentage.
    /// </summary>
    public interface IAttackValueChangedBuff
    {
        float EnhancePercentage { get; }
    }
}
