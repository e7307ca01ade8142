using SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs.BattleFormationBuffs;

namespace SellaRo.Assets.Scripts.Client.GamePlay
{
    /// <summary>
    /// One side of a battle: the local player, the campaign AI or an online player.
    /// </summary>
    public interface IPlayer
    {
        BattleFormationBuff.BattleFormationType UsedFormationType { get; }
    }
}
