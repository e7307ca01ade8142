namespace SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs.BuffInterfaces
{
    /// <summary>
    /// Changes the unit's speed by Value, read as a percentage when IsPercentage is true and as a
    /// flat amount otherwise.
    /// </summary>
    public interface ISpeedChangeBuff
    {
        int Value { get; }

        bool IsPercentage { get; }
    }
}
