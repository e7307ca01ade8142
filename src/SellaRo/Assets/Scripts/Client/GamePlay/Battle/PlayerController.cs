using System;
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
    /// Drives a unit of the player on this device in an offline battle. Until the player swaps
    /// gems, any charged special ability chosen with its button is used; the swap is the player's
    /// move: the board bursts and the unit makes its normal attack with what burst. An ability
    /// that ends the turn, or a move that leaves no enemy alive, ends the turn early.
    /// </summary>
    public class PlayerController : MonoBehaviour, IHumanBattleUnitController
    {
        public BattleUnit ControlledUnit { get; set; }

        public bool PlayerMoveFinished { get; private set; }

        public BattleAbility UseAbility { get; set; }

        private GemBoardDragHandler _dragHandler;

        private bool _gemsSwapped;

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
            _gemsSwapped = true;
        }

        public IEnumerator DoThings()
        {
            var board = GamePlayContext.Instance.GemBoard;
            PlayerMoveFinished = false;

            // A skip-turn status (e.g. frozen) takes the whole move, as it does for AI units.
            if (ControlledUnit.StatusEffects.FirstOrDefault(b => b is SkipTurnBuff) != null)
            {
                PlayerMoveFinished = true;
                ControlledUnit.GetComponent<HeroCard>()
                    .DamageTextController.CreateDamageText(new DamageTextController.CantMoveRequest());
                yield return new WaitForSeconds(1.0f);
                yield break;
            }

            ChargeAbilitiesForNewTurn(ControlledUnit);

            _gemsSwapped = false;
            _dragHandler = board.GetComponent<GemBoardDragHandler>();
            _dragHandler.GemsSwapped += OnGemsSwapped;
            board.Interactive = true;

            while (!_gemsSwapped)
            {
                if (UseAbility != null)
                {
                    var ability = UseAbility;
                    UseAbility = null;
                    board.Interactive = false;
                    yield return UseSpecialAbility(ability).Coroutine;

                    if (ability.EndTurn || !ControlledUnit.Alive || !HasLivingEnemy(ControlledUnit))
                    {
                        FinishMove();
                        yield break;
                    }
                    board.Interactive = true;
                }
                yield return null;
            }

            FinishMove();
            yield return board.BurstGem().Coroutine;

            var target = ChooseNormalAttackTarget(ControlledUnit);
            if (target == null || !ControlledUnit.Alive)
            {
                yield break;
            }
            ControlledUnit.NormalAbility.Target = target;
            // The burst results of the move (one list per cascade) decide the damage.
            yield return ControlledUnit.NormalAbility.Use(board.BurstResultsLists).Coroutine;
        }

        private void FinishMove()
        {
            PlayerMoveFinished = true;
            _dragHandler.GemsSwapped -= OnGemsSwapped;
            GamePlayContext.Instance.GemBoard.Interactive = false;
        }

        /// <summary>
        /// Shows the ability's name, pays its charge (energy, or turns for a turn-charged one) and
        /// uses it on the Target the ability button set.
        /// </summary>
        public static PendingAction UseSpecialAbility(BattleAbility ability)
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
        public static void ChargeAbilitiesForNewTurn(BattleUnit unit)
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
        public static BattleUnit ChooseNormalAttackTarget(BattleUnit unit)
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

        public static bool HasLivingEnemy(BattleUnit unit)
        {
            return GamePlayContext.Instance.GetOpponentTeamFormation(unit).GetBattleUnits().Any(u => u.Alive);
        }
    }
}
