/*
 * Builds the local player's side of a battle from the hero set the user has equipped, and tracks
 * combo progress toward battle formation buff levels. Start hooks two GamePlayContext events.
 * While accumulation is open, each nonzero combo count change adds one to TotalComboCount. A
 * level-up activates the buff for UsedFormationType and closes accumulation until a turn of a
 * local, non-AI unit opens it again. CreateArmy makes one HeroCard per slot in the equipped set,
 * loads a formation prefab chosen from the row sizes, and seats each unit at the row position
 * matching its slot; ResurrectHero rebuilds one hero the same way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Client.Common.User;
using Common.Assets.Scripts.Common;
using Scripts.Client.Common;
using Scripts.Client.GamePlay;
using Scripts.Client.GamePlay.Battle;
using Scripts.Client.GamePlay.Battle.BattleFormation;
using Scripts.Client.GamePlay.Hero;
using SellaRo.Assets.Scripts.Client.GamePlay.Abilities;
using SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs.BattleFormationBuffs;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Common.User;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.GamePlay
{
    public class LocalPlayer : MonoBehaviour, IPlayer
    {
        /// <summary>
        /// Prefab cloned once per hero; the clone's HeroCard component is bound to the new unit.
        /// </summary>
        public HeroCard HeroCardPrefab;

        /// <summary>
        /// Counts accepted combo events across the battle, not per turn; Start sets it back to
        /// zero.
        /// </summary>
        public int TotalComboCount { get; set; }

        public BattleFormationBuff.BattleFormationType UsedFormationType { get; set; }

        /// <summary>
        /// Gate for combo accumulation: cleared on a level-up so later combos are ignored, and set
        /// again when a turn of a local, non-AI unit starts.
        /// </summary>
        private bool _canComboAccumulated;

        private void Start()
        {
            _canComboAccumulated = true;

            this.TotalComboCount = 0;

            // A count of zero is skipped, so only nonzero changes advance the total; each accepted
            // event adds exactly one whatever the value of newComboCount.
            GamePlayContext.Instance.ComboCountChanged += (GemLocation location, int newComboCount) =>
            {
                if (newComboCount == 0)
                {
                    return;
                }

                if (_canComboAccumulated)
                {
                    this.TotalComboCount++;

                    int newLevel, comboCountInCurrentLevel;

                    // The check takes the running total and reports the level reached and the
                    // combo count within that level. On a level-up accumulation stops, so the buff
                    // is activated once and not again until the gate reopens.
                    bool needLevelUp = BattleFormationBuff.CheckBattleFormationBuffLevelUp(this.TotalComboCount, out newLevel, out comboCountInCurrentLevel);
                    if (needLevelUp)
                    {
                        this._canComboAccumulated = false;
                        GamePlayContext.Instance.ActivateBattleFormationBuff(true, UsedFormationType, newLevel);
                    }

                    // On a level-up the event gets the level just left, for example newLevel 3
                    // is reported as 2; otherwise newLevel is passed unchanged.
                    GamePlayContext.Instance.FirePlayerComboCountAccumulatedEvent(true, needLevelUp, needLevelUp ? newLevel - 1 : newLevel, comboCountInCurrentLevel);
                }
            };

            GamePlayContext.Instance.TurnStarted += OnTurnStarted;
        }

        /// <summary>
        /// Only turns of units that are both local and not AI reopen accumulation; enemy and
        /// AI-controlled turns leave the gate as it is.
        /// </summary>
        private void OnTurnStarted(IBattleUnitTurn turn, bool isFirstTurn, bool isNewWave)
        {
            if (turn.Unit.IsLocalPlayer)
            {
                if (!turn.Unit.IsAI)
                {
                    this._canComboAccumulated = true;
                }
            }
        }

        /// <summary>
        /// Finds the hero with heroId in the equipped set, front row first, then back row, and
        /// builds a fresh unit and card for it. The unit is not placed into a formation here; the
        /// method throws if the id is in neither row.
        /// </summary>
        public BattleUnit ResurrectHero(long heroId)
        {
            var setIndex = ClientUserDataManager.Instance.UserData.EquippedSetIndex;
            Dictionary<int, UserHeroData> frontRowHeroes;
            Dictionary<int, UserHeroData> backRowHeroes;
            // Both maps are keyed by slot index within their row, the same index later used to
            // pick a formation position.
            ClientUserDataManager.Instance.UserData.GetHeroesMapBySetIndex(setIndex, out frontRowHeroes, out backRowHeroes);

            foreach (var frontRowHero in frontRowHeroes)
            {
                var userHeroData = frontRowHero.Value;
                if (userHeroData.HeroId == heroId)
                {
                    var heroIndex = frontRowHero.Key;
                    var heroCardObject = GameObject.Instantiate(this.HeroCardPrefab.gameObject);
                    var heroCard = heroCardObject.GetComponent<HeroCard>();
                    var unit = HeroFactory.Instance.CreatePresetHeroCard(heroCardObject, userHeroData, false);
                    // A new random priority is drawn, so it need not match the priority the hero
                    // had before.
                    unit.ActionPriority = global::Common.Assets.Scripts.Common.Random.Next(0, Int32.MaxValue);
                    unit.IsAI = false;
                    unit.IsLocalPlayer = true;
                    unit.Id = userHeroData.HeroId;

                    heroCard.Init(unit, false);

                    return unit;
                }
            }

            foreach (var backRowHero in backRowHeroes)
            {
                var userHeroData = backRowHero.Value;
                if (userHeroData.HeroId == heroId)
                {
                    var heroIndex = backRowHero.Key;
                    var heroCardObject = GameObject.Instantiate(this.HeroCardPrefab.gameObject);
                    var heroCard = heroCardObject.GetComponent<HeroCard>();
                    var unit = HeroFactory.Instance.CreatePresetHeroCard(heroCardObject, userHeroData, false);
                    unit.ActionPriority = global::Common.Assets.Scripts.Common.Random.Next(0, Int32.MaxValue);
                    unit.IsAI = false;
                    unit.IsLocalPlayer = true;
                    unit.Id = userHeroData.HeroId;

                    heroCard.Init(unit, false);

                    return unit;
                }
            }

            // Reached only when heroId is in neither row of the equipped set.
            throw new Exception("Strange?!");
        }

        /// <summary>
        /// Only the local player's army is built here, so a false isLocalPlayer throws. Units are
        /// created and recorded per slot first, then the formation prefab is loaded and each unit
        /// is assigned to the row position whose index equals its slot key, so every key must be a
        /// valid index into the prefab's FrontRow or BackRow.
        /// </summary>
        public BattleFormation CreateArmy(bool isLocalPlayer, Transform armyParent, out List<BattleUnit> allUnits)
        {
            if (!isLocalPlayer)
            {
                throw new Exception("Strange! The local player should never be local player.");
            }

            // allUnits lists front-row units in dictionary order, followed by back-row units.
            allUnits = new List<BattleUnit>();

            Dictionary<int, BattleUnit> frontRowHeroUnits = new Dictionary<int, BattleUnit>();
            Dictionary<int, BattleUnit> backRowHeroUnits = new Dictionary<int, BattleUnit>();

            var setIndex = ClientUserDataManager.Instance.UserData.EquippedSetIndex;
            Dictionary<int, UserHeroData> frontRowHeroes;
            Dictionary<int, UserHeroData> backRowHeroes;
            ClientUserDataManager.Instance.UserData.GetHeroesMapBySetIndex(setIndex, out frontRowHeroes, out backRowHeroes);

            foreach (var heroIndex in frontRowHeroes.Keys)
            {
                var heroCardObject = GameObject.Instantiate(this.HeroCardPrefab.gameObject);
                var heroCard = heroCardObject.GetComponent<HeroCard>();
                var unit = HeroFactory.Instance.CreatePresetHeroCard(heroCardObject, frontRowHeroes[heroIndex], false);
                unit.ActionPriority = global::Common.Assets.Scripts.Common.Random.Next(0, Int32.MaxValue);
                unit.IsAI = false;
                unit.IsLocalPlayer = true;
                unit.Id = frontRowHeroes[heroIndex].HeroId;

                frontRowHeroUnits.Add(heroIndex, unit);
                allUnits.Add(unit);

                heroCard.Init(unit, false);
            }

            foreach (var heroIndex in backRowHeroes.Keys)
            {
                var heroCardObject = GameObject.Instantiate(this.HeroCardPrefab.gameObject);
                var heroCard = heroCardObject.GetComponent<HeroCard>();
                var unit = HeroFactory.Instance.CreatePresetHeroCard(heroCardObject, backRowHeroes[heroIndex], false);
                unit.ActionPriority = global::Common.Assets.Scripts.Common.Random.Next(0, Int32.MaxValue);
                unit.IsAI = false;
                unit.IsLocalPlayer = true;
                unit.Id = backRowHeroes[heroIndex].HeroId;

                backRowHeroUnits.Add(heroIndex, unit);
                allUnits.Add(unit);

                heroCard.Init(unit, false);
            }

            // The prefab is chosen from the row counts and keys alone, not from the units just
            // built.
            BattleFormation formation = CreateBattleFormation(isLocalPlayer, frontRowHeroes, backRowHeroes);

            // Placed at the parent's origin so the army sits exactly where armyParent is.
            formation.transform.SetParent(armyParent);
            formation.transform.localPosition = Vector3.zero;

            foreach (var index in frontRowHeroes.Keys)
            {
                var position = formation.FrontRow[index];
                position.AssignBattleUnit(frontRowHeroUnits[index]);
            }

            foreach (var index in backRowHeroes.Keys)
            {
                var position = formation.BackRow[index];
                position.AssignBattleUnit(backRowHeroUnits[index]);
            }

            return formation;
        }

        /// <summary>
        /// Loads and instantiates a formation prefab from the GamePlay bundle under
        /// Common/Prefabs/BattleFormations. The local side takes its name from
        /// GetMyTeamFormationPrefabName; the other side builds it from the row counts, for example
        /// 3 front and 2 back heroes give EnemyBattleFormationF3B2.
        /// </summary>
        private BattleFormation CreateBattleFormation(bool isLocalPlayer, Dictionary<int, UserHeroData> frontRowHeroes, Dictionary<int, UserHeroData> backRowHeroes)
        {
            if (isLocalPlayer)
            {
                string prefabBatteFormationName = GetMyTeamFormationPrefabName(frontRowHeroes, backRowHeroes);
                GameObject prefabBattleFormation = (GameObject)GameObject.Instantiate(ResourceManager.LoadAsset<UnityEngine.Object>("GamePlay", "Common/Prefabs/BattleFormations/" + prefabBatteFormationName));

                return prefabBattleFormation.GetComponent<BattleFormation>();
            }
            else
            {
                string prefabBatteFormationName = String.Format("EnemyBattleFormationF{0}B{1}", frontRowHeroes.Count, backRowHeroes.Count);
                GameObject prefabBatteFormation = (GameObject)GameObject.Instantiate(ResourceManager.LoadAsset<UnityEngine.Object>("GamePlay", "Common/Prefabs/BattleFormations/" + prefabBatteFormationName));

                return prefabBatteFormation.GetComponent<BattleFormation>();
            }
        }

        /// <summary>
        /// Maps row sizes to one of the local formation prefabs, with MyBattleFormationF3B3 as the
        /// fallback for any layout not listed, such as one front and one back hero.
        /// </summary>
        private static string GetMyTeamFormationPrefabName(Dictionary<int, UserHeroData> frontRowHeroes, Dictionary<int, UserHeroData> backRowHeroes)
        {
            if (frontRowHeroes.Count == 1 && backRowHeroes.Count == 0)
            {
                return "MyBattleFormationF1B0";
            }

            if (frontRowHeroes.Count == 2 && backRowHeroes.Count == 0)
            {
                return "MyBattleFormationF2B0";
            }

            if (frontRowHeroes.Count == 2 && backRowHeroes.Count == 1)
            {
                return "MyBattleFormationF2B1";
            }

            // F2B2 also needs every front-row key to appear among the back-row keys: front {0,1}
            // with back {0,1} gives F2B2, while front {0,2} with back {0,1} leaves 2 after Except
            // and falls through to F3B3.
            if (frontRowHeroes.Count == 2 && backRowHeroes.Count == 2 && frontRowHeroes.Keys.Except(backRowHeroes.Keys).Any() == false)
            {
                return "MyBattleFormationF2B2";
            }

            return "MyBattleFormationF3B3";
        }
    }
}
