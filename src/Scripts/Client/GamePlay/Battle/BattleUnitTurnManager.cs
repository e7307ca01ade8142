/*
 * Decides which battle unit acts next using action progress, and creates that unit's turn.
 * AssignUnits must run first: it loads both sides from GamePlayContext into one list, an Id map
 * and per-side lists. Proceed then sorts by time left to reach BattleUnit.MaxActionProgress,
 * advances every living unit's progress, and builds the turn with a player or AI controller.
 * GetActionProgressQueue runs the same stepping on copied values to preview later turns. Event
 * handlers hooked up in Start pass gem bursts to the acting unit and its allies, and remove dead
 * units, raising all-dead events when a side is empty.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Client.GamePlay.Abilities;
using SellaRo.Assets.Scripts.Client.GamePlay.Battle;
using Scripts.Client.GamePlay.Battle;
using Assets.Scripts.Client.GamePlay.Abilities;
using Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Common;
using UnityEngine;

namespace Scripts.Client.GamePlay.Battle
{
    public class BattleUnitTurnManager : MonoBehaviour, IBattleUnitTurnManager
    {
        #region Private Members

        /// <summary>
        /// All units in the battle, mine first and then enemies, until Proceed re-sorts them into
        /// turn order; dead units are removed in OnBattleUnitDie.
        /// </summary>
        private readonly List<BattleUnit> _units = new List<BattleUnit>();

        /// <summary>
        /// Id lookup for GetBattleUnit and HasUnit; kept in step with _units on assign, death and
        /// resurrection.
        /// </summary>
        private readonly Dictionary<long, BattleUnit> _unitsMap = new Dictionary<long, BattleUnit>();

        /// <summary>
        /// Per-side lists, used only to detect when a side has no units left.
        /// </summary>
        private readonly List<BattleUnit> _myUnits = new List<BattleUnit>();

        private readonly List<BattleUnit> _enemyUnits = new List<BattleUnit>();

        #endregion

        #region Properties

        public IBattleUnitTurn CurrentTurn { get; set; }

        #endregion

        #region MonoBehaviour

        /// <summary>
        /// Subscribes to the GamePlayContext events, so OnBurstingGem can run only after Proceed
        /// has set CurrentTurn.
        /// </summary>
        private void Start()
        {
            GamePlayContext.Instance.BurstingGem += OnBurstingGem;
            GamePlayContext.Instance.BattleAbilityEnergyChanged += OnBattleAbilityEnergyChanged;
            GamePlayContext.Instance.OnUnitDie += OnBattleUnitDie;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Rebuilds every collection from GamePlayContext; if two units share an Id, Dictionary.Add
        /// throws ArgumentException.
        /// </summary>
        public void AssignUnits()
        {
            _units.Clear();
            _unitsMap.Clear();
            _myUnits.Clear();
            _enemyUnits.Clear();

            var myUnits = GamePlayContext.Instance.MyUnits;
            var enemyUnits = GamePlayContext.Instance.EnemyUnits;

            _units.AddRange(myUnits);
            _units.AddRange(enemyUnits);

            foreach (var unit in myUnits)
            {
                _unitsMap.Add(unit.Id, unit);
            }

            foreach (var unit in enemyUnits)
            {
                _unitsMap.Add(unit.Id, unit);
            }

            _myUnits.AddRange(myUnits);
            _enemyUnits.AddRange(enemyUnits);
        }

        public BattleUnit GetBattleUnit(long unitId)
        {
            if (!_unitsMap.ContainsKey(unitId))
            {
                throw new UnityException("Couldn't find the battle unit with the id = " + unitId);
            }
            return _unitsMap[unitId];
        }

        public bool HasUnit(long unitId)
        {
            return _unitsMap.ContainsKey(unitId);
        }

        /// <summary>
        /// On the first turn every unit's progress is initialized in Id order, so the result does
        /// not depend on list order. Only living units count: the first alive unit after sorting
        /// acts, and only living units gain progress.
        /// </summary>
        public void Proceed(bool firstTurn, bool newWave)
        {
            if (firstTurn)
            {
                foreach (var unit in _units.OrderBy(u => u.Id))
                {
                    unit.InitializeActionProgress();
                }
            }

            _units.Sort(CompareActionProgress);

            var first = _units.MyFirst(u => u.Alive);
            //ActionProgress is already greater than 1000, it is this unit's turn to go
            if (first.ActionProgress > BattleUnit.MaxActionProgress)
            {
                first.ActionProgress -= BattleUnit.MaxActionProgress;
            }
            else
            {
                // Advances time until the chosen unit reaches the threshold, and each unit gains
                // in proportion to its speed. Example with a threshold of 1000: first is at 800
                // with speed 10, so difference is 200; a speed-20 unit gains 20/10*200 = 400. The
                // chosen unit also gains its difference here and is then reset to 0.
                var difference = BattleUnit.MaxActionProgress - first.ActionProgress;
                foreach (var unit in _units.MyWhere(u => u.Alive))
                {
                    unit.ActionProgress += unit.FinalSpeed/first.FinalSpeed*difference;
                }
                first.ActionProgress = 0;
            }

            Debug.LogWarning(string.Format("Create battle unit turn for unit {0}, islocal is {1}", first.Id, first.IsLocalPlayer));

            CurrentTurn = CreateBattleUnitTurn(first.Id, firstTurn, newWave);
        }

        /// <summary>
        /// Predicts the next unitCount actors without changing any unit: progress values are copied
        /// into a dictionary and stepped the same way Proceed does. A fast unit can appear several
        /// times in the queue.
        /// </summary>
        public static Queue<BattleUnit> GetActionProgressQueue(int unitCount, IEnumerable<BattleUnit> battleUnits)
        {
            var actionProgresses = new Dictionary<BattleUnit, float>();
            foreach (var unit in battleUnits.MyWhere(u => u.Alive))
            {
                actionProgresses[unit] = unit.ActionProgress;
            }

            var queue = new Queue<BattleUnit>();

            for (var i = 0; i < unitCount; i++)
            {
                var minIncrement = float.MaxValue;
                BattleUnit minUnit = null;
                foreach (var kvp in actionProgresses)
                {
                    // Time left to reach the threshold; a unit already past it gives a negative
                    // value and wins. Ties go to the higher ActionPriority, then the lower Id, as
                    // in CompareActionProgress.
                    var increment = (BattleUnit.MaxActionProgress - kvp.Value)/kvp.Key.FinalSpeed;
                    if (increment < minIncrement)
                    {
                        minIncrement = increment;
                        minUnit = kvp.Key;
                    }
                    else if (increment == minIncrement)
                    {
                        if (kvp.Key.ActionPriority > minUnit.ActionPriority ||
                            kvp.Key.ActionPriority == minUnit.ActionPriority && kvp.Key.Id < minUnit.Id)
                        {
                            minIncrement = increment;
                            minUnit = kvp.Key;
                        }
                    }
                }
                queue.Enqueue(minUnit);

                if (actionProgresses[minUnit] > BattleUnit.MaxActionProgress)
                {
                    actionProgresses[minUnit] -= BattleUnit.MaxActionProgress;
                }
                else
                {
                    var diff = BattleUnit.MaxActionProgress - actionProgresses[minUnit];
                    // Keys are copied so the loop does not enumerate the dictionary while it
                    // writes to it.
                    var keys = actionProgresses.Keys.MyToList();
                    foreach (var key in keys)
                    {
                        actionProgresses[key] += key.FinalSpeed/minUnit.FinalSpeed*diff;
                    }
                    actionProgresses[minUnit] = 0;
                }
            }

            return queue; //return all yet-to-fire units here
        }

        public IEnumerable<BattleUnit> GetUnits()
        {
            return _units.Where(u => u.Alive);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Runs the current unit's own gem handling and OnBurstingGem passives first, then the
        /// OnAllyHeroBurstingGem passives of every other living unit in its formation.
        /// </summary>
        private void OnBurstingGem(Gem gem)
        {
            // trigger buffs/abilities on the main character at first
            CurrentTurn.Unit.OnBurstingGem(gem);
            foreach (PassiveAbility pa in CurrentTurn.Unit.Abilities.OfType<PassiveAbility>().MyWhere(pa => pa.TriggerType == PassiveAbility.AbilityTriggerType.OnBurstingGem))
            {
                pa.Use(new OnHeroBurstingGemArgs(gem));
            }

            // trigger pa.TriggerType == PassiveAbility.AbilityTriggerType.OnAllyHeroBurstingGem;
            BattleFormation.BattleFormation friendTeamFormation = GamePlayContext.Instance.GetFriendTeamFormation(CurrentTurn.Unit);
            foreach (BattleUnit bu in friendTeamFormation.GetBattleUnits().MyWhere(bu => bu != CurrentTurn.Unit && bu.Alive))
            {
                foreach (PassiveAbility pa in bu.Abilities.OfType<PassiveAbility>().MyWhere(pa => pa.TriggerType == PassiveAbility.AbilityTriggerType.OnAllyHeroBurstingGem))
                {
                    pa.Use(new OnHeroBurstingGemArgs(gem));
                }
            }
        }

        private void OnBattleAbilityEnergyChanged(BattleAbility ability, int newValue)
        {
        }

        /// <summary>
        /// Removes the unit from the context lists and then from the local collections, so later
        /// GetBattleUnit calls for its Id throw.
        /// </summary>
        private void OnBattleUnitDie(BattleUnit unit)
        {
            if (GamePlayContext.Instance.MyUnits.Contains(unit))
            {
                GamePlayContext.Instance.MyUnits.Remove(unit);
            }

            if (GamePlayContext.Instance.EnemyUnits.Contains(unit))
            {
                GamePlayContext.Instance.EnemyUnits.Remove(unit);

                // DeadEnemyCount is the zero-based index of this death into ElementShardDrops, so
                // the first enemy to die checks entry 0; the count goes up only after the check.
                if (GamePlayContext.ElementShardDrops.Count > GamePlayContext.Instance.DeadEnemyCount &&
                    GamePlayContext.ElementShardDrops[GamePlayContext.Instance.DeadEnemyCount])
                {
                    GamePlayContext.Instance.GemBoard.GenerateElementShard(GamePlayContext.ElementShardElement, GamePlayContext.Instance.DeadEnemyCount);
                }

                GamePlayContext.Instance.DeadEnemyCount++;
            }

            if (_units.Contains(unit))
            {
                _units.Remove(unit);
                _unitsMap.Remove(unit.Id);
            }

            if (_myUnits.Contains(unit))
            {
                _myUnits.Remove(unit);
            }

            if (_enemyUnits.Contains(unit))
            {
                _enemyUnits.Remove(unit);
            }

            // Checked after every death, so both events can fire from one call; an event fires on
            // each death that leaves that side's list empty.
            if (!_myUnits.Any())
            {
                GamePlayContext.Instance.FireAllMyUnitsDeadEvent();
            }

            if (!_enemyUnits.Any())
            {
                GamePlayContext.Instance.FireAllEnemyUnitsThisWaveDeadEvent();
            }
        }

        /// <summary>
        /// The unit's progress is reset, so it rejoins the turn order as on a first turn. Only the
        /// player's heroes are resurrected, so it is added back to _myUnits.
        /// </summary>
        public void AddResurrectedUnit(BattleUnit unit)
        {
            unit.InitializeActionProgress();
            _units.Add(unit);
            // A unit removed by OnBattleUnitDie is no longer in the map; Add throws if the Id is
            // still present.
            _unitsMap.Add(unit.Id, unit);
            _myUnits.Add(unit);
        }

        #endregion

        #region Comparers

        /// <summary>
        /// Orders units by time left to reach the threshold, (max - progress) / speed, with the
        /// shortest first. Example with a threshold of 1000: A at 600 with speed 10 needs 40 and B
        /// at 900 with speed 5 needs 20, so B sorts before A. Equal times go to the higher
        /// ActionPriority, then the lower Id.
        /// </summary>
        public static int CompareActionProgress(BattleUnit first, BattleUnit second)
        {
            var difference = (BattleUnit.MaxActionProgress - first.ActionProgress) / first.FinalSpeed - (BattleUnit.MaxActionProgress - second.ActionProgress) / second.FinalSpeed;

            if (difference < 0f)
            {
                return -1;
            }

            if (difference > 0f)
            {
                return 1;
            }

            if (first.ActionPriority > second.ActionPriority)
            {
                return -1;
            }

            if (first.ActionPriority < second.ActionPriority)
            {
                return 1;
            }

            if (first.Id < second.Id)
            {
                return -1;
            }

            if (first.Id > second.Id)
            {
                return 1;
            }

            return 0;
        }

        #endregion

        #region Creational

        /// <summary>
        /// The turn is a new PendingAction named after the unit. Its controller gets a new
        /// GameObject parented under this manager, and IsAI chooses between an AIController and a
        /// PlayerController.
        /// </summary>
        private IBattleUnitTurn CreateBattleUnitTurn(long battleUnitId, bool firstTurn, bool isNewWave)
        {
            BattleUnit battleUnit = GetBattleUnit(battleUnitId);

            BattleUnitTurn battleUnitTurn = PendingAction.CreateNew<BattleUnitTurn>(battleUnit.Name + "'s turn");
            battleUnitTurn.Unit = battleUnit;
            battleUnitTurn.IsFirstTurn = firstTurn;
            battleUnitTurn.IsNewWave = isNewWave;

            if (!battleUnit.IsAI)
            {
                PlayerController controller = new GameObject("Player Controller").AddComponent<PlayerController>();
                controller.ControlledUnit = battleUnit;
                controller.transform.SetParent(gameObject.transform);
                battleUnitTurn.Controller = controller;
            }
            else
            {
                AIController controller = new GameObject("AI Controller").AddComponent<AIController>();
                controller.ControlledUnit = battleUnit;
                controller.transform.SetParent(gameObject.transform);
                battleUnitTurn.Controller = controller;
            }

            return battleUnitTurn;
        }

        #endregion
    }
}
