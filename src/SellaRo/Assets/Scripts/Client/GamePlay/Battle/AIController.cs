/*
 * Runs an AI unit's turn as a coroutine. It locks the gem board and waits, ends early under a
 * skip-turn buff, and charges abilities unless an energy jam buff is present. It then keeps asking
 * AIEvaluateNextMove for an ability and target and plays each choice until no move remains or all
 * player units have died. Start subscribes to the all-units-dead event that sets the termination
 * flag and OnDestroy unsubscribes, so the flag is only set while the component lives.
 * ChooseAbility is a separate static picker among fully charged abilities.
 */
using Assets.Scripts.Client.GamePlay.Abilities;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs;
using SellaRo.Assets.Scripts.Client.GamePlay.AI;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Common;
using Scripts.Client.Common;
using Scripts.Client.GamePlay;
using Scripts.Client.GamePlay.Battle;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.GamePlay.Battle
{
    public class AIController : MonoBehaviour, IBattleUnitController
    {
        // ReSharper disable once InconsistentNaming
        private bool _shouldTerminate;

        public BattleUnit ControlledUnit { get; set; }

        public static readonly List<int> AbilityChooseWeights = new List<int> { 70, 30 };

        private void Start()
        {
            _shouldTerminate = false;
            GamePlayContext.Instance.AllMyUnitsDead += OnAllPlayerUnitsDead;
        }

        private void OnDestroy()
        {
            GamePlayContext.Instance.AllMyUnitsDead -= OnAllPlayerUnitsDead;
        }

        private void OnAllPlayerUnitsDead()
        {
            _shouldTerminate = true;
        }

        public IEnumerator DoThings()
        {
            GamePlayContext.Instance.GemBoard.Interactive = false;
            GamePlayContext.Instance.SwitchGemBoardBlackOverlay(true, false);
            yield return new WaitForSeconds(BattleSettings.Instance.AIEnemyTurnDuration);

            // A skip-turn status shows a can't-move text and ends the turn after one second,
            // before any ability is reset or charged.
            if (ControlledUnit.StatusEffects.FirstOrDefault(b => b is SkipTurnBuff) != null)
            {
                ControlledUnit.GetComponent<HeroCard>()
                    .DamageTextController.CreateDamageText(
                        new DamageTextController.CantMoveRequest());
                yield return new WaitForSeconds(1.0f);
                yield break;
            }

            // Cleared on every ability each turn before the charge step runs.
            foreach (var ability in ControlledUnit.Abilities.OfType<BattleAbility>())
            {
                ability.FullyChargedInThisTurn = false;
            }

            var energyJam =
                ControlledUnit
                    .GetAllBuffs()
                    .Any(b => b is EnergyJam);

            if (!energyJam)
            {
                // Charging runs through a PendingAction and the turn waits on its coroutine, so
                // abilities are charged before any move is evaluated.
                yield return PendingAction
                    .CreateNewWithGenericArg<BattleUnit>(
                        "Ability Energy Charge",
                        DoAbilityCharge,
                        null,
                        ControlledUnit)
                    .Coroutine;
            }

            bool normalAbilityUsedThisTurn = false;
            while (!_shouldTerminate)
            {
                BattleAbility ability;
                BattleUnit target;

                AIEvaluateNextMove(
                    ControlledUnit,
                    normalAbilityUsedThisTurn,
                    out ability,
                    out target);
            
                if (ability == null || target == null)
                {
                    break;
                }
            
                // Only non-normal abilities spend their turn charge and show their name; using the
                // normal ability instead sets the flag that limits later picks this turn to damage
                // abilities.
                if (ability != ControlledUnit.NormalAbility)
                {
                    ability.DeductTurnCharge();
                }

                // Fires the event with false for the current target before the target may change.
                // TargetUnit only changes when the chosen target is outside the unit's own team,
                // so an ability used on an ally keeps the old enemy target while ability.Target
                // still gets the ally.
                GamePlayContext.Instance.FireUnitSetAsTarget(ControlledUnit.TargetUnit, 
                    false);
                if (!GamePlayContext.Instance.GetFriendTeamFormation(ControlledUnit)
                    .GetBattleUnits().Contains(target))
                {
                    ControlledUnit.TargetUnit = target;
                }
                ability.Target = target;

                if (ability != ControlledUnit.NormalAbility)
                {
                    yield return ability.ShowAbilityName(string.Empty).Coroutine;
                }
                else
                {
                    normalAbilityUsedThisTurn = true;
                }

                yield return ability.AIUse().Coroutine;
            }
        }

        private IEnumerator DoAbilityCharge(BattleUnit unit)
        {
            foreach (var ability in unit.Abilities.OfType<BattleAbility>())
            {
                ability.TurnCharge();
            }

            yield return new WaitForSeconds(BattleSettings.Instance.AIAbilityEnergyChargeDuration);
        }

        /// <summary>
        /// Before the normal ability has been used, usable non-damage abilities are evaluated on
        /// each of their valid targets, falling back to the normal ability when there are none or
        /// every evaluation is No. Choosing a non-damage ability leaves the flag false, so the next
        /// loop pass evaluates them again. After the normal ability has been used, only usable
        /// damage abilities count; if there are none, both outputs are null, which ends the loop in
        /// DoThings.
        /// </summary>
        public static void AIEvaluateNextMove(
            BattleUnit unit,
            bool normalAbilityUsed,
            out BattleAbility abilityToUse,
            out BattleUnit targetUnit)
        {
            var allAbilities = unit.Abilities.OfType<BattleAbility>().ToList();
            var targetAbilities = new List<BattleAbility>();
            var allAbilityEvaluations = new List<BattleAbilityEvaluation>();
            if (!normalAbilityUsed)
            {
                targetAbilities = allAbilities.MyWhere(ba => ba.CanUse() && !ba.IsDamageAbility).ToList();
                if (targetAbilities.Count == 0)
                {
                    allAbilityEvaluations.AddRange(unit.NormalAbility
                            .AIGetAllValidTargets()
                            .Select(t => unit.NormalAbility.AIEvaluate(t)));
                }
                else
                {
                    foreach (var ability in targetAbilities)
                    {
                        allAbilityEvaluations.AddRange(ability
                            .AIGetAllValidTargets()
                            .Select(t => ability.AIEvaluate(t)));
                    }

                    if (allAbilityEvaluations.All(e => e.Tendency == BattleAbilityEvaluation.UseAbilityTendency.No))
                    {
                        allAbilityEvaluations.Clear();
                        allAbilityEvaluations.AddRange(unit.NormalAbility
                            .AIGetAllValidTargets()
                            .Select(t => unit.NormalAbility.AIEvaluate(t)));
                    }
                    
                }
                
                
            }
            else
            {
                targetAbilities = allAbilities.MyWhere(ba => ba.CanUse() && ba.IsDamageAbility).ToList();
                if (targetAbilities.Count == 0)
                {
                    abilityToUse = null;
                    targetUnit = null;
                    return;
                }
                foreach (var ability in targetAbilities)
                {
                    allAbilityEvaluations.AddRange(ability
                        .AIGetAllValidTargets()
                        .Select(t => ability.AIEvaluate(t)));
                }
            }


            // Keeps only the evaluations tied at the highest tendency, sorts them with
            // BattleAbilityEvaluation.Compare and takes the last one. When the stupidity percent
            // is above zero and its roll triggers, the tied evaluations are shuffled first, so the
            // pick becomes random among them.
            var highestTendency = allAbilityEvaluations.Max(e => e.Tendency);
            var availableChoices = allAbilityEvaluations
                .Where(e => e.Tendency == highestTendency).ToList();

            availableChoices.Sort(BattleAbilityEvaluation.Compare);

            if (unit.AIEvaluationStupidityPercent > 0 
                && global::Common.Assets.Scripts.Common.Random.IsTrigger(unit.AIEvaluationStupidityPercent))
            {
                availableChoices.Shuffle();
            }
            var chosen = availableChoices.Last();
            targetUnit = chosen.Target;
            abilityToUse = chosen.Ability;
        }

        public static BattleAbility ChooseAbility(BattleUnit unit)
        {
            // An ability is fully charged when CurrentChargeTurns equals ChargeTurnCount; with no
            // such ability the unit falls back to its normal ability.
            var targetAbilities = unit
                .Abilities
                .OfType<BattleAbility>()
                .MyWhere(ba => ba.ChargeTurnCount == ba.CurrentChargeTurns).MyToList();

            if (targetAbilities.Count == 0)
            {
                return unit.NormalAbility;
            }

            return Helper.PickRandom(targetAbilities, false);
        }
    }
}
