using System.Collections.Generic;
using Scripts.Client.GamePlay.Battle;

namespace Scripts.Client.GamePlay
{
    /// <summary>
    /// Decides the turn order of a battle, offline (BattleUnitTurnManager) or online
    /// (OnlineBattleUnitTurnManager), and holds the turn being played.
    /// </summary>
    public interface IBattleUnitTurnManager
    {
        IBattleUnitTurn CurrentTurn { get; set; }

        /// <summary>
        /// Takes the units of both teams from the game play context, e.g. at the start and at each
        /// new wave.
        /// </summary>
        void AssignUnits();

        /// <summary>
        /// Starts the turn of the next unit to act.
        /// </summary>
        void Proceed(bool firstTurn, bool newWave);

        /// <summary>
        /// The living units.
        /// </summary>
        IEnumerable<BattleUnit> GetUnits();

        BattleUnit GetBattleUnit(long unitId);

        bool HasUnit(long unitId);
    }
}
