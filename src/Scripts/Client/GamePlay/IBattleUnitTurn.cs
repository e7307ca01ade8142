using Scripts.Client.GamePlay.Battle;
using SellaRo.Assets.Scripts.Client.GamePlay.Battle;

namespace Scripts.Client.GamePlay
{
    /// <summary>
    /// One unit's turn, offline (BattleUnitTurn) or online (OnlineBattleUnitTurn). The controller
    /// decides what the unit does during the turn.
    /// </summary>
    public interface IBattleUnitTurn
    {
        BattleUnit Unit { get; }

        IBattleUnitController Controller { get; }

        /// <summary>
        /// Ends the turn at once, e.g. when the player quits or the other side disconnects.
        /// </summary>
        void ForceDestroyTurn();
    }
}
