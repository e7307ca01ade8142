using System.Collections;
using System.Linq;
using SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs;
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
    public class PlayerController : HumanBattleUnitController
    {
        public override IEnumerator DoThings()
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

            // A board on which no swap makes a line is shuffled until one does, so the player
            // has a move (and the hint one to show).
            while (GemBoardAnalyzer.FindAllPossibleSwaps(board, ControlledUnit.MajorElement).Count == 0)
            {
                GamePlayContext.Instance.FireGemBoardShuffle();
                yield return board.Shuffle().Coroutine;
            }

            TakeMoves(board);

            while (!GemsSwapped)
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
    }
}
