/*
 * Acts as the enemy side in campaign battles. It reads the monster configs for Race, LevelOrder
 * and WaveIndex from GamePlayConfigManager and, for daily races, replaces each monster with a
 * clone adjusted by DailyCampaignMonsterAdjustment. It then instantiates a hero card per monster
 * and slots the cards into an enemy formation prefab chosen by row sizes. Race, LevelOrder and
 * WaveIndex must be set before GetMonsterData or CreateArmy is called. GetMonsterData and
 * CreateArmy number monsters the same way, front row first, so both see the same adjusted data.
 */
using Assets.Scripts.Client.Common.User;
using Assets.Scripts.Client.GamePlay.Configs;
using SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs.BattleFormationBuffs;
using SellaRo.Assets.Scripts.Client.GamePlay.Configs;
using SellaRo.Assets.Scripts.Common;
using Scripts.Client.Common;
using Scripts.Client.GamePlay.Battle;
using Scripts.Client.GamePlay.Battle.BattleFormation;
using Scripts.Client.GamePlay.Hero;
using System;
using System.Collections.Generic;
using Common.Assets.Scripts.Common;
using UnityEngine;
using Random = Common.Assets.Scripts.Common.Random;
using BF_Type = SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs.BattleFormationBuffs.BattleFormationBuff.BattleFormationType;
using CommonGlobal = Common.Assets.Scripts.Common.GlobalCommon;
namespace SellaRo.Assets.Scripts.Client.GamePlay {
    public class CampaignAIPlayer : MonoBehaviour, IPlayer
    {
        /// <summary>
        /// The boss prefab is used for monsters whose config has IsBoss set; other monsters use
        /// HeroCardPrefab.
        /// </summary>
        public HeroCard HeroCardPrefab;
        public HeroCard HeroCardBossPrefab;
        public int TotalComboCount { get; set; }

        public CommonGlobal.CampaignRace Race;
        public int LevelOrder;
        public int WaveIndex;

        /// <summary>
        /// Always reports NoFormation, and assigning to it throws, so callers must not set it on
        /// this player.
        /// </summary>
        public BF_Type UsedFormationType
        {
            get
            {
                return BF_Type.NoFormation;
            }
            set
            {
                throw new Exception("Campaign AI player's battle formation is not settable");
            }
        }

        /// <summary>
        /// Returns the config at index in the chosen row, adjusted for daily races. For adjustment,
        /// a monster's index counts the whole wave: with three front monsters, back-row index 1
        /// becomes 4.
        /// </summary>
        public LevelMonsterData GetMonsterData(bool isFrontRow, int index)
        { 
            LevelMonsterData monsterData = GamePlayConfigManager.Instance.GetLevelMonsterConfigs(
                Race, LevelOrder, WaveIndex, isFrontRow)[index];

            // The front row is fetched even for back-row lookups, because its size offsets
            // back-row indices.
            List<LevelMonsterData> frontRow = GamePlayConfigManager.Instance.GetLevelMonsterConfigs(
                Race, LevelOrder, WaveIndex, true);

            // Races ordered at or after DailyMonday are treated as daily campaigns, so the
            // order of the enum values matters.
            if (Race >= CommonGlobal.CampaignRace.DailyMonday)
            {
                monsterData = AdjustMonsterDataForDailyCampaign(
                    originalMonster:monsterData, 
                    dailyCampaign:ClientUserDataManager.Instance.UserData.DailyCampaign, 
                    race:Race, 
                    levelOrder:LevelOrder, 
                    waveIndex:WaveIndex, 
                    totalIndexInThisWave:isFrontRow ? index : frontRow.Count + index);
            }

            return monsterData;
        }

        /// <summary>
        /// Creates one battle unit per configured monster, front row then back row, and places each
        /// unit into the matching position of the formation prefab. The units are returned both
        /// through the formation and through allUnits.
        /// </summary>
        public BattleFormation CreateArmy(bool isLocalPlayer, Transform armyParent, out List<BattleUnit> allUnits)
        {
            if (isLocalPlayer)
            {
                throw new Exception("Strange! The campaign AI player should never be local player.");
            }

            // AI does not need battle formation, AI uses campaign setting to decide the formation
            allUnits = new List<BattleUnit>();
            List<BattleUnit> frontRow = new List<BattleUnit>();
            List<BattleUnit> backRow = new List<BattleUnit>();

            var frontRowMonsterDatas = GamePlayConfigManager.Instance.GetLevelMonsterConfigs(
                Race, LevelOrder, WaveIndex, true);

            var backRowMonsterDatas = GamePlayConfigManager.Instance.GetLevelMonsterConfigs(
                Race, LevelOrder, WaveIndex, false);

            for (int i = 0; i < frontRowMonsterDatas.Count; ++i)
            {
                LevelMonsterData monsterData = frontRowMonsterDatas[i];
                var heroPrefab = monsterData.IsBoss ? HeroCardBossPrefab : HeroCardPrefab;
                GameObject heroCardObject = Instantiate(heroPrefab.gameObject);
                HeroCard hero = heroCardObject.GetComponent<HeroCard>();

                if (Race >= CommonGlobal.CampaignRace.DailyMonday)
                {
                    monsterData = AdjustMonsterDataForDailyCampaign(
                        originalMonster: monsterData,
                        dailyCampaign: ClientUserDataManager.Instance.UserData.DailyCampaign, 
                        race: Race, 
                        levelOrder: LevelOrder, 
                        waveIndex: WaveIndex, 
                        totalIndexInThisWave: i);
                }

                BattleUnit battleUnit = HeroFactory.Instance.CreatePresetHeroCard(heroCardObject, monsterData, true);
                // Each unit gets a random action priority from the shared Random.
                battleUnit.ActionPriority = Random.Next(0, int.MaxValue, false);
                battleUnit.IsAI = true;
                battleUnit.IsBoss = monsterData.IsBoss;
                battleUnit.AIAbilityTendencyStupidityPercent = monsterData.AIAbilityTendencyStupidityPercent;
                battleUnit.AIEvaluationStupidityPercent = monsterData.AIEvaluationStupidityPercent;
                battleUnit.IsLocalPlayer = true;
                // Each unit receives a fresh id from GeneratedCampaignMonsterId, so no two units
                // created here share one.
                battleUnit.Id = BattleUnit.GeneratedCampaignMonsterId();
                frontRow.Add(battleUnit);
                allUnits.Add(battleUnit);
                // Init runs last, after every BattleUnit property has been assigned.
                hero.Init(battleUnit, true);              
            }

            for (int i = 0; i < backRowMonsterDatas.Count; ++i)
            {
                LevelMonsterData monsterData = backRowMonsterDatas[i];
                var heroPrefab = monsterData.IsBoss ? HeroCardBossPrefab : HeroCardPrefab;
                GameObject heroCardObject = Instantiate(heroPrefab.gameObject);
                HeroCard hero = heroCardObject.GetComponent<HeroCard>();

                if (Race >= CommonGlobal.CampaignRace.DailyMonday)
                {
                    monsterData = AdjustMonsterDataForDailyCampaign(
                        originalMonster: monsterData,
                        dailyCampaign: ClientUserDataManager.Instance.UserData.DailyCampaign,
                        race: Race,
                        levelOrder: LevelOrder,
                        waveIndex: WaveIndex,
                        totalIndexInThisWave: i + frontRowMonsterDatas.Count);
                }

                BattleUnit battleUnit = HeroFactory.Instance.CreatePresetHeroCard(heroCardObject, monsterData, true);
                battleUnit.ActionPriority = Random.Next(0, int.MaxValue, false);
                battleUnit.IsAI = true;
                battleUnit.IsBoss = monsterData.IsBoss;
                battleUnit.AIAbilityTendencyStupidityPercent = monsterData.AIAbilityTendencyStupidityPercent;
                battleUnit.AIEvaluationStupidityPercent = monsterData.AIEvaluationStupidityPercent;
                battleUnit.IsLocalPlayer = true;
                battleUnit.Id = BattleUnit.GeneratedCampaignMonsterId();
                backRow.Add(battleUnit);
                allUnits.Add(battleUnit);
                hero.Init(battleUnit, true);
            }

            // The name encodes the row sizes: 2 front and 3 back gives EnemyBattleFormationF2B3. A
            // prefab must exist for every size pair the configs produce.
            string prefabName = String.Format("EnemyBattleFormationF{0}B{1}", frontRow.Count, backRow.Count);
            GameObject battleFormationObject = (GameObject)Instantiate(ResourceManager.LoadAsset<UnityEngine.Object>("GamePlay", "Common/Prefabs/BattleFormations/" + prefabName));
            battleFormationObject.transform.SetParent(armyParent);
            battleFormationObject.transform.localPosition = Vector3.zero;

            BattleFormation battleFormation = battleFormationObject.GetComponent<BattleFormation>();

            // The loops run over the prefab's positions and index the unit lists by that position.
            // frontRow[i] or backRow[i] throws if the prefab has more positions than units were
            // created.
            for (int i = 0; i < battleFormation.FrontRow.Count; ++i)
            {
                BattlePosition frontRowPosition = battleFormation.FrontRow[i];
                frontRowPosition.AssignBattleUnit(frontRow[i]);
            }

            for (int i = 0; i < battleFormation.BackRow.Count; ++i)
            {
                BattlePosition backRowPosition = battleFormation.BackRow[i];
                backRowPosition.AssignBattleUnit(backRow[i]);
            }

            return battleFormation;
        }

        /// <summary>
        /// Asks DailyCampaignMonsterAdjustment for a target level, tier and skill levels, based on
        /// race, level, wave, position and boss flag. Those values are applied to a clone, so the
        /// shared config object is never modified.
        /// </summary>
        public static LevelMonsterData AdjustMonsterDataForDailyCampaign(
            LevelMonsterData originalMonster,
            DailyCampaignData dailyCampaign,
            CommonGlobal.CampaignRace race, 
            int levelOrder, 
            int waveIndex, 
            int totalIndexInThisWave)
        {
            int level;
            HeroTier tier;
            List<int> skillLevels;
            DailyCampaignMonsterAdjustment.GetTargetMonsterAdjustement(
                race: race,
                levelOrder: levelOrder,
                waveIdx: waveIndex,
                totalIndexInThisWave: totalIndexInThisWave,
                isBoss: originalMonster.IsBoss,
                dailyCampaign: dailyCampaign,
                targetLevel: out level, 
                targetTier: out tier,
                targetSkillLevels: out skillLevels);
            var newMonster = originalMonster.Clone();  // avoid changing the level design by accident
            newMonster.HeroLevel = level;
            newMonster.Tier = tier;
            // Only the overlapping count is copied: three ability levels with two targets replace
            // the first two and keep the third.
            for (int i = 0; i < Math.Min(newMonster.AbilityLevels.Count, skillLevels.Count); ++i)
            {
                newMonster.AbilityLevels[i] = skillLevels[i];
            }
            return newMonster;
        }
    }
}
