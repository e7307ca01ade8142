using System.Collections;

namespace SellaRo.Assets.Scripts.Client.GamePlay.Battle
{
    /// <summary>
    /// Acts for the unit whose turn it is: the AI, the local player or the remote player.
    /// </summary>
    public interface IBattleUnitController
    {
        /// <summary>
        /// Runs as a coroutine of the turn and ends when the unit has finished acting.
        /// </summary>
        IEnumerator DoThings();
    }
}
