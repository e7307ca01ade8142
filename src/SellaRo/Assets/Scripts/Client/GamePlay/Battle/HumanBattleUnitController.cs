using System.Collections;
using System.Linq;
using Assets.Scripts.Client.GamePlay.Abilities;
using SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using Scripts.Client.GamePlay;
using Scripts.Client.GamePlay.Battle;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.GamePlay.Battle
{
    /// <summary>
    /// What the offline and the online player controllers share: the board takes the player's gem
    /// swaps until the move is over, and abilities charge, special abilities are used and the
    /// normal attack picks its target the same way in both.
    /// </summary>
    public abstract class HumanBattleUnitController : MonoBehaviour, IHumanBattleUnitController
    {
        public BattleUnit ControlledUnit { get; set; }

        public bool PlayerMoveFinished { get; protected set; }

        public BattleAbility UseAbility { get; set; }

        /// <summary>
        /// True once the player has swapped gems since TakeMoves.
        /// </summary>
        protected bool GemsSwapped { get; private set; }

        private GemBoardDragHandler _dragHandler;

        public abstract IEnumerator DoThings();

        /// <summary>
        /// The player's move starts: the board takes gem swaps until FinishMove.
        /// </summary>
        protected void TakeMoves(GemBoard board)
        {
            GemsSwapped = false;
            _dragHandler = board.GetComponent<GemBoardDragHandler>();
            _dragHandler.GemsSwapped += OnGemsSwapped;
            board.Interactive = true;
        }

        /// <summary>
        /// The player's move is over; a board that was taking gem swaps stops taking them.
        /// </summary>
        protected void FinishMove()
        {
            PlayerMoveFinished = true;
            if (_dragHandler != null)
            {
                _dragHandler.GemsSwapped -= OnGemsSwapped;
                GamePlayContext.Instance.GemBoard.Interactive = false;
            }
        }

        private void OnDestroy()
        {
            // A turn ended early (e.g. the player quit) must not leave the board taking moves.
            if (_dragHandler != null)
            {
                _dragHandler.GemsSwapped -= OnGemsSwapped;
                if (!PlayerMoveFinished && GamePlayContext.Instance != null && GamePlayContext.Instance.GemBoard != null)
                {
                    GamePlayContext.Instance.GemBoard.Interactive = false;
                }
            }
        }

        private void OnGemsSwapped(Gem gem1, Gem gem2)
        {
            GemsSwapped = true;
        }

        /// <summary>
        /// Shows the ability's name, pays its charge (energy, or turns for a turn-charged one) and
        /// uses it on the Target the ability button set.
        /// </summary>
        protected static PendingAction UseSpecialAbility(BattleAbility ability)
        {
            return PendingAction.CreateNewWithGenericArg<BattleAbility>("Use special ability", DoUseSpecialAbility, null, ability);
        }

        private static IEnumerator DoUseSpecialAbility(BattleAbility ability)
        {
            yield return ability.ShowAbilityName(string.Empty).Coroutine;
            GamePlayContext.Instance.FireUserUsedBattleAbilityEvent();
            if (ability.CurrentEnergy == ability.RequiredEnergy)
            {
                yield return ability.StartUse(null).Coroutine;
            }
            else
            {
                ability.DeductTurnCharge();
                yield return ability.Use(null).Coroutine;
            }
        }

        /// <summary>
        /// Players' abilities charge through energy (AI units' through turns): at the start of the
        /// turn each ability gains its automatic energy charge, unless an energy jam blocks
        /// charging.
        /// </summary>
        protected static void ChargeAbilitiesForNewTurn(BattleUnit unit)
        {
            foreach (var ability in unit.Abilities.OfType<BattleAbility>())
            {
                ability.FullyChargedInThisTurn = false;
            }

            if (unit.GetAllBuffs().Any(b => b is EnergyJam))
            {
                return;
            }

            foreach (var ability in unit.Abilities.OfType<BattleAbility>())
            {
                if (ability.EnergyAutoChargeEachTurn > 0)
                {
                    ability.EnergyCharge(ability.EnergyAutoChargeEachTurn);
                }
            }
        }

        /// <summary>
        /// Keeps the target the player picked while it lives; otherwise the first valid enemy, or
        /// null when none is left.
        /// </summary>
        protected static BattleUnit ChooseNormalAttackTarget(BattleUnit unit)
        {
            if (unit.TargetUnit != null && unit.TargetUnit.Alive)
            {
                return unit.TargetUnit;
            }
            var target = GamePlayContext.Instance.GetOpponentTeamFormation(unit).GetFirstValidUnit();
            GamePlayContext.Instance.FireUnitSetAsTarget(unit.TargetUnit, false);
            unit.TargetUnit = target;
            GamePlayContext.Instance.FireUnitSetAsTarget(target, true);
            return target;
        }

        protected static bool HasLivingEnemy(BattleUnit unit)
        {
            return GamePlayContext.Instance.GetOpponentTeamFormation(unit).GetBattleUnits().Any(u => u.Alive);
        }
    }
}
