namespace SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs.BuffInterfaces
{
    /// <summary>
    /// A buff set up from one number and a duration, so UnitBuff.SetupBuff can create any such buff
    /// by its type.
    /// </summary>
    public interface IFloatArgumentBuff
    {
        void SetValue(float value, int lastTurns);
    }
}
