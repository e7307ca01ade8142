using Assets.Scripts.Client.GamePlay.Abilities;

namespace SellaRo.Assets.Scripts.Client.GamePlay.Battle
{
    /// <summary>
    /// A controller driven by the player on this device, who moves gems and presses ability
    /// buttons.
    /// </summary>
    public interface IHumanBattleUnitController : IBattleUnitController
    {
        /// <summary>
        /// True once the player's move (the gem swap and its attack) has finished this turn, after
        /// which no ability may be chosen.
        /// </summary>
        bool PlayerMoveFinished { get; }

        /// <summary>
        /// The ability button handler sets the chosen special ability (with its Target already
        /// set); the controller uses it and clears it.
        /// </summary>
        BattleAbility UseAbility { get; set; }
    }
}
