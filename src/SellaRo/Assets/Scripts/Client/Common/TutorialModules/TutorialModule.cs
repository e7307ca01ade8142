using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.Common.TutorialModules
{
    /// <summary>
    /// One tutorial step, on the root of its prefab; TutorialManager makes a copy and runs it.
    /// </summary>
    public abstract class TutorialModule : MonoBehaviour
    {
        /// <summary>
        /// Starts the step; the action finishes when the player is done with it.
        /// </summary>
        public abstract PendingAction Run();
    }
}
