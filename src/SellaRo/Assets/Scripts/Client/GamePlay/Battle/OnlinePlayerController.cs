using System.Collections;
using System.Linq;
using Assets.Scripts.Client.GamePlay.Abilities;
using Scripts.Client.GamePlay;
using Scripts.Client.GamePlay.Battle;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.GamePlay.Battle
{
    /// <summary>
    /// Drives a unit in an online battle, on both clients. The unit's owner moves gems and picks
    /// abilities; what the unit does reaches both sides through the turn's RPCs (OnlineUseBattleAbility,
    /// OnlineUseNormalAbility), so each side plays the same actions. The turn's count-down stops the
    /// controller (ForceStop) when the owner has not moved in time.
    /// </summary>
    public class OnlinePlayerController : HumanBattleUnitController
    {
        public bool ForceStop { get; set; }

        private bool _normalAttackReceived;
        private long _normalAttackTargetId;
        private float _normalAttackDamage;
        private bool _normalAttackIsCritical;

        /// <summary>
        /// The ability at abilityIndex is to be used. A target id of -1 means none was picked: the
        /// first unit the ability may target is used, found the same way on both sides.
        /// </summary>
        public void OnlineUseBattleAbility(long targetUnitId, int abilityIndex)
        {
            var ability = (BattleAbility)ControlledUnit.Abilities[abilityIndex];
            var turnManager = GamePlayContext.Instance.TurnManager;
            if (targetUnitId >= 0 && turnManager.HasUnit(targetUnitId))
            {
                ability.Target = turnManager.GetBattleUnit(targetUnitId);
            }
            else
            {
                ability.Target = turnManager.GetUnits().FirstOrDefault(ability.IsTargetOptional);
            }
            UseAbility = ability;
        }

        /// <summary>
        /// The owner's move is over: the unit attacks the target with the damage the owner worked
        /// out. The first byte of the data says whether the hit is critical.
        /// </summary>
        public void OnlineUseNormalAbility(long targetUnitId, float initialDamage, byte[] energyChargeAndGemItemsData)
        {
            _normalAttackTargetId = targetUnitId;
            _normalAttackDamage = initialDamage;
            _normalAttackIsCritical = energyChargeAndGemItemsData != null && energyChargeAndGemItemsData.Length > 0 && energyChargeAndGemItemsData[0] != 0;
            _normalAttackReceived = true;
        }

        public override IEnumerator DoThings()
        {
            var board = GamePlayContext.Instance.GemBoard;
            var turn = GetComponentInParent<OnlineBattleUnitTurn>();
            var isLocal = ControlledUnit.IsLocalPlayer;
            var normalAttackSent = false;
            PlayerMoveFinished = false;

            ChargeAbilitiesForNewTurn(ControlledUnit);

            if (isLocal)
            {
                TakeMoves(board);
            }

            while (!ForceStop)
            {
                if (UseAbility != null)
                {
                    var ability = UseAbility;
                    UseAbility = null;
                    if (isLocal)
                    {
                        board.Interactive = false;
                    }
                    yield return UseSpecialAbility(ability).Coroutine;

                    if (ability.EndTurn || !ControlledUnit.Alive || !HasLivingEnemy(ControlledUnit))
                    {
                        break;
                    }
                    if (isLocal && !ForceStop && !PlayerMoveFinished)
                    {
                        board.Interactive = true;
                    }
                }

                if (isLocal && GemsSwapped && !normalAttackSent)
                {
                    normalAttackSent = true;
                    FinishMove();
                    // The move is made in time, so the count-down must not stop it any more.
                    turn.PlayerFinishedTheTurn = true;
                    yield return board.BurstGem().Coroutine;

                    // Sent even when there is nothing to attack (target id -1), so that both sides
                    // end the turn.
                    var target = ChooseNormalAttackTarget(ControlledUnit);
                    if (target == null || !ControlledUnit.Alive)
                    {
                        turn.SetUseNormalAbility(-1, 0f, new byte[] { 0 });
                    }
                    else
                    {
                        bool isCritical;
                        var damage = DamageArbitrator.CheckCriticalHit(ControlledUnit,
                            DamageArbitrator.CalculateNormalAttackDamage(ControlledUnit, ControlledUnit.NormalAbility.IsRangeAttack, board.BurstResultsLists),
                            out isCritical);
                        turn.SetUseNormalAbility(target.Id, damage, new[] { (byte)(isCritical ? 1 : 0) });
                    }
                }

                if (_normalAttackReceived)
                {
                    var turnManager = GamePlayContext.Instance.TurnManager;
                    var target = turnManager.HasUnit(_normalAttackTargetId) ? turnManager.GetBattleUnit(_normalAttackTargetId) : null;
                    if (target != null && target.Alive && ControlledUnit.Alive)
                    {
                        ControlledUnit.TargetUnit = target;
                        ControlledUnit.NormalAbility.Target = target;
                        yield return ControlledUnit.NormalAbility.UseAsNormalAbility(_normalAttackDamage, _normalAttackIsCritical).Coroutine;
                    }
                    break;
                }
                yield return null;
            }

            FinishMove();
        }
    }
}
