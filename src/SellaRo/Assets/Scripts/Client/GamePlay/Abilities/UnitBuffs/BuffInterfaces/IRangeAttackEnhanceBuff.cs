namespace SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs.BuffInterfaces
{
    /// <summary>
    /// Raises the damage of the unit's range attacks by a percentage.
    /// </summary>
    public interface IRangeAttackEnhanceBuff
    {
        float EnhancePercentage { get; }
    }
}
