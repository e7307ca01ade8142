/*
 * Holds the campaign level settings and the monster waves of each level, grouped by campaign race
 * and level order, as one shared instance. The data gets in either by a binary load through the
 * async Initialize overload, which calls Deserialize, or by building the maps from flat row lists
 * with the Load methods. Serialize and Deserialize must keep the same field order, since the
 * binary layout has no tags. Ready turns true only after Deserialize has read everything. The
 * query methods index the maps directly, so a race or level that was never loaded throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using Common.Assets.Scripts.Common;
using static Common.Assets.Scripts.Common.GlobalCommon;
using Scripts.Client.Common;
using UnityEngine;

namespace Assets.Scripts.Client.GamePlay.Configs
{
    /// <summary>
    /// Two nested maps give access by race, then by level order. Monster waves are kept as a list
    /// in which index 0 holds wave 1.
    /// </summary>
    public class GamePlayConfigManager : IBinarySerializable
    {
        public static GamePlayConfigManager Instance { get; private set; }

        /// <summary>
        /// Maps each race to its level configs, keyed by each config's Order value.
        /// </summary>
        public readonly Dictionary<CampaignRace, Dictionary<int, CampaignLevelConfigData>>
                    CampaignLevelConfigs =
                        new Dictionary<CampaignRace, Dictionary<int, CampaignLevelConfigData>>();

        /// <summary>
        /// Maps each race and level order to its waves. Each inner list holds the monsters of one
        /// wave.
        /// </summary>
        public readonly Dictionary<CampaignRace, Dictionary<int, List<List<LevelMonsterData>>>>
            LevelMonsterConfigs =
                new Dictionary<CampaignRace, Dictionary<int, List<List<LevelMonsterData>>>>();

        public GamePlayConfigManager()
        {
            Ready = false;
        }

        public bool Ready { get; private set; }

        /// <summary>
        /// Creates the shared instance only if none exists yet and loads nothing, so Ready stays
        /// false until something calls Deserialize.
        /// </summary>
        public static void Initialize()
        {
            if (Instance == null)
            {
                Instance = new GamePlayConfigManager();
            }
        }

        /// <summary>
        /// The first call creates the instance and returns the async asset load. The text asset's
        /// bytes are read by Deserialize, which sets Ready. If an instance already exists, from
        /// either overload, no load is started and an empty action is returned.
        /// </summary>
        public static PendingAction Initialize(string assetbundleName, string configFileName)
        {
            if (Instance == null)
            {
                Instance = new GamePlayConfigManager();
                return ResourceManager.LoadAssetAsync<TextAsset>(assetbundleName, configFileName,
                        asset =>
                        {
                            using (var reader = new BinaryReader(new MemoryStream(asset.bytes)))
                            {
                                Instance.Deserialize(reader);
                                reader.Close();
                            }
                        });
            }

            return PendingAction.CreateEmpty();
        }

        /// <summary>
        /// Throws KeyNotFoundException if the race has no entry in CampaignLevelConfigs.
        /// </summary>
        public int GetLevelCount(CampaignRace race)
        {
            return CampaignLevelConfigs[race].Count;
        }

        /// <summary>
        /// Adds a fixed offset per area to a level order within that area. For example, Area2 level
        /// 3 gives 11 + 3 = 14. Races not listed here, such as the daily ones, give 0.
        /// </summary>
        public int GetTotalLevelOrder(CampaignRace race, int levelOrder)
        {
            switch (race)
            {
                case CampaignRace.Area1:
                    return levelOrder;
                case CampaignRace.Area2:
                    return 11 + levelOrder;
                case CampaignRace.Area3:
                    return 31 + levelOrder;
                case CampaignRace.Area4:
                    return 51 + levelOrder;
            }

            return 0;
        }

        /// <summary>
        /// Rebuilds LevelMonsterConfigs from flat rows. Every race in the enum gets an entry, even
        /// one with no rows, so the race lookups in the getters do not throw after this load. Level
        /// orders and wave indices below 1 are never picked up, because both loops start at 1.
        /// </summary>
        public void LoadLevelMonsterConfigs(List<LevelMonsterData> configs)
        {
            LevelMonsterConfigs.Clear();
            foreach (var race in Enum.GetValues(typeof(CampaignRace)).Cast<CampaignRace>())
            {
                LevelMonsterConfigs.Add(race, new Dictionary<int, List<List<LevelMonsterData>>>());
                List<LevelMonsterData> raceConfigs = configs.Where(c => c.CampaignRace == race).ToList();
                if (raceConfigs.Count == 0)
                {
                    continue;
                }
                // The highest level order sets the loop bound. Levels in between with no rows are
                // skipped, so the level keys can have gaps.
                int levelCount = raceConfigs.Max(c => c.LevelOrder);
                for (int levelOrder = 1; levelOrder <= levelCount; levelOrder++)
                {
                    var waveList = new List<List<LevelMonsterData>>();
                    var testLevelMonsterConfigsOne =
                        raceConfigs.Where(c => c.LevelOrder == levelOrder).ToList();
                    if (testLevelMonsterConfigsOne.Count == 0)
                    {
                        continue;
                    }
                    // A wave index with no rows still adds an empty list, which keeps wave n at
                    // list index n - 1. For example, rows for waves 1 and 3 give three lists, and
                    // the middle one is empty.
                    int waveCount = testLevelMonsterConfigsOne.Max(c => c.WaveIndex);
                    for (int waveIndex = 1; waveIndex <= waveCount; waveIndex++)
                    {
                        List<LevelMonsterData> monsters =
                            testLevelMonsterConfigsOne.Where(c => c.WaveIndex == waveIndex).ToList();
                        waveList.Add(monsters);
                    }
                    LevelMonsterConfigs[race].Add(levelOrder, waveList);
                }
            }
        }

        /// <summary>
        /// Groups level configs by race and keys them by Order. A second config with the same race
        /// and Order makes Dictionary.Add throw ArgumentException.
        /// </summary>
        public void LoadCampaignLevelConfigs(List<CampaignLevelConfigData> configs)
        {
            CampaignLevelConfigs.Clear();
            foreach (CampaignLevelConfigData campaignLevelConfigData in configs)
            {
                if (!CampaignLevelConfigs.ContainsKey(campaignLevelConfigData.Race))
                {
                    CampaignLevelConfigs.Add(campaignLevelConfigData.Race,
                        new Dictionary<int, CampaignLevelConfigData>());

                    CampaignLevelConfigs[campaignLevelConfigData.Race].Add(campaignLevelConfigData.Order,
                        campaignLevelConfigData);
                }
                else
                {
                    CampaignLevelConfigs[campaignLevelConfigData.Race].Add(campaignLevelConfigData.Order,
                        campaignLevelConfigData);
                }
            }
        }

        /// <summary>
        /// Counts waves, including empty ones. A missing level throws UnityException, while a
        /// missing race throws KeyNotFoundException from the indexer.
        /// </summary>
        public int GetWaveCount(CampaignRace race, int levelOrder)
        {
            if (!LevelMonsterConfigs[race].ContainsKey(levelOrder))
            {
                throw new UnityException(string.Format("Can't find the level config for {0} level {1}", race,
                    levelOrder));
            }

            return LevelMonsterConfigs[race][levelOrder].Count;
        }

        /// <summary>
        /// Adds up the monster rows over all waves of the level.
        /// </summary>
        public int GetMonsterCount(CampaignRace race, int levelOrder)
        {
            if (!LevelMonsterConfigs[race].ContainsKey(levelOrder))
            {
                throw new UnityException(string.Format("Can't find the level config for {0} level {1}", race,
                    levelOrder));
            }

            return LevelMonsterConfigs[race][levelOrder].Sum(w => w.Count);
        }

        /// <summary>
        /// waveIndex is 1-based. Returns a new list of that wave's monsters that are in the
        /// requested row. Out-of-range indices throw.
        /// </summary>
        public List<LevelMonsterData> GetLevelMonsterConfigs(CampaignRace race, int levelOrder,
            int waveIndex, bool isFrontRow)
        {
            return LevelMonsterConfigs[race][levelOrder][waveIndex - 1].Where(cfg => cfg.IsFrontRow == isFrontRow).ToList();
        }

        /// <summary>
        /// Flattens all waves of the level into one new list in wave order. The monster objects
        /// themselves are shared, not cloned.
        /// </summary>
        public List<LevelMonsterData> GetLevelMonsterConfigs(CampaignRace race, int levelOrder)
        {
            return LevelMonsterConfigs[race][levelOrder].SelectMany(mc => mc.ToArray()).ToList();
        }

        /// <summary>
        /// Moves to the next level within the same race until the current order equals the race's
        /// level count. This assumes the orders run 1..count without gaps. At the last level, Area1
        /// through Area3 lead to level 1 of the next area and return false. Area4 leads to Area5
        /// level 1, and the daily races stay on their own race with level 0; both of these return
        /// true. Any other race at its last level throws ArgumentOutOfRangeException.
        /// </summary>
        public bool ProceedToNextLevel(CampaignRace currentRace, int currentLevelOrder, out CampaignRace nextRace,
            out int nextLevelOrder)
        {
            int currentLevelCount = GetLevelCount(currentRace);
            if (currentLevelOrder == currentLevelCount)
            {
                switch (currentRace)
                {
                    case CampaignRace.Area1:
                        nextRace = CampaignRace.Area2;
                        nextLevelOrder = 1;
                        return false;
                    case CampaignRace.Area2:
                        nextRace = CampaignRace.Area3;
                        nextLevelOrder = 1;
                        return false;
                    case CampaignRace.Area3:
                        nextRace = CampaignRace.Area4;
                        nextLevelOrder = 1;
                        return false;
                    case CampaignRace.Area4:
                        nextRace = CampaignRace.Area5;
                        nextLevelOrder = 1;
                        return true;
                    case CampaignRace.DailyMonday:
                    case CampaignRace.DailyTuesday:
                    case CampaignRace.DailyWednesday:
                    case CampaignRace.DailyThursday:
                    case CampaignRace.DailyFriday:
                    case CampaignRace.DailySaturday:
                    case CampaignRace.DailySunday:
                        nextRace = currentRace;
                        nextLevelOrder = 0;
                        return true;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            nextLevelOrder = currentLevelOrder + 1;
            nextRace = currentRace;
            return false;
        }

        /// <summary>
        /// Layout: race count, then for each race its int key, level count, and for each level its
        /// key followed by the config. Next come the monster maps: race count, then for each race
        /// its key and level count, for each level its key and wave count, for each wave its
        /// monster count, then the monsters.
        /// </summary>
        public void Serialize(BinaryWriter writer)
        {
            #region campaign

            writer.Write(CampaignLevelConfigs.Count);
            foreach (var kvp in CampaignLevelConfigs)
            {
                writer.Write((int)kvp.Key);
                var cfg = kvp.Value;
                writer.Write(cfg.Count);
                foreach (var kvx in cfg)
                {
                    writer.Write(kvx.Key);
                    kvx.Value.Serialize(writer);
                }
            }

            writer.Write(LevelMonsterConfigs.Count);
            foreach (var kvp in LevelMonsterConfigs)
            {
                writer.Write((int)kvp.Key);
                var cfg = kvp.Value;
                writer.Write(cfg.Count);
                foreach (var kvx in cfg)
                {
                    writer.Write(kvx.Key);
                    var waves = kvx.Value;
                    writer.Write(waves.Count);
                    for (int index = 0; index < waves.Count; index++)
                    {
                        var monsters = waves[index];
                        writer.Write(monsters.Count);

                        for (var i = 0; i < monsters.Count; i++)
                        {
                            var monster = monsters[i];
                            monster.Serialize(writer);
                        }
                    }
                }
            }

            #endregion
        }

        /// <summary>
        /// Clears both maps first, so a load replaces the existing data rather than merging with
        /// it. The reads must match Serialize field for field. A stream that is short or out of
        /// order throws or puts later values into the wrong fields.
        /// </summary>
        public void Deserialize(BinaryReader reader)
        {
            #region campaign

            CampaignLevelConfigs.Clear();
            LevelMonsterConfigs.Clear();
            int cfgLength = reader.ReadInt32();
            for (int l = 0; l < cfgLength; l++)
            {
                CampaignRace race = (CampaignRace)reader.ReadInt32();
                var raceConfigs = new Dictionary<int, CampaignLevelConfigData>();
                int raceConfigsLength = reader.ReadInt32();
                for (int i = 0; i < raceConfigsLength; i++)
                {
                    int level = reader.ReadInt32();
                    var cfg = new CampaignLevelConfigData();
                    cfg.Deserialize(reader);
                    raceConfigs.Add(level, cfg);
                }

                // A race key repeated in the stream makes Add throw.
                CampaignLevelConfigs.Add(race, raceConfigs);
            }

            int levelConfigsLenght = reader.ReadInt32();
            for (int m = 0; m < levelConfigsLenght; m++)
            {
                CampaignRace race = (CampaignRace)reader.ReadInt32();
                LevelMonsterConfigs.Add(race, new Dictionary<int, List<List<LevelMonsterData>>>());
                int raceConfigLength = reader.ReadInt32();
                for (int x = 0; x < raceConfigLength; x++)
                {
                    int levelorder = reader.ReadInt32();
                    int monsterLength = reader.ReadInt32();
                    var waves = new List<List<LevelMonsterData>>();
                    for (int j = 0; j < monsterLength; j++)
                    {
                        var len = reader.ReadInt32();
                        var cfgs = new List<LevelMonsterData>();
                        for (int i = 0; i < len; i++)
                        {
                            var cfg = new LevelMonsterData();
                            cfg.Deserialize(reader);
                            cfgs.Add(cfg);
                        }

                        waves.Add(cfgs);
                    }

                    // The race entry was added just above, so this indexer lookup cannot miss. A
                    // repeated level order within a race throws.
                    LevelMonsterConfigs[race].Add(levelorder, waves);
                }
            }

            #endregion
            // Set only after both sections have been read in full. If reading throws partway,
            // Ready stays false.
            Ready = true;
        }
    }
}
