/*
 * Holds a table per tier that maps hero level to an experience value, exposed as a lazily created
 * singleton, and converts between experience and level. Initialize either creates an empty
 * instance, or creates one and fills it later by loading a TextAsset and running Deserialize over
 * its bytes. Until that pending action completes, the table stays empty. Serialize and Deserialize
 * share one binary layout, and the level lookups read only the HeroTier.Common entry.
 */
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using Scripts.Client.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Client.Common
{
    /// <summary>
    /// The purpose of having UserHeroExperienceManager is to encapsule the details of user hero experience data and provide interface to deal with leveling up.
    /// </summary>
    public class UserHeroExperienceManager : IBinarySerializable
    {
        public static UserHeroExperienceManager Instance { get; private set; }

        /// <summary>
        /// The outer key is the tier; the inner dictionary maps a level to the experience at which
        /// that level is reached, as GetLevel reads it.
        /// </summary>
        public Dictionary<HeroTier, Dictionary<int, int>> UserHeroExpTable = new Dictionary<HeroTier, Dictionary<int, int>>();

        public static void Initialize()
        {
            if (Instance == null)
            {
                Instance = new UserHeroExperienceManager();
            }
        }

        /// <summary>
        /// Returns the load's PendingAction only on the call that creates the instance; later calls
        /// get an empty action and leave the table as it is.
        /// </summary>
        public static PendingAction Initialize(string assetbundleName, string configFileName)
        {
            if (Instance == null)
            {
                Instance = new UserHeroExperienceManager();
                return ResourceManager.LoadAssetAsync<TextAsset>(assetbundleName, configFileName, asset => 
                {
                    // The TextAsset bytes are read in the same layout that Serialize writes.
                    using (BinaryReader reader = new BinaryReader(new MemoryStream(asset.bytes)))
                    {
                        Instance.Deserialize(reader);
                        reader.Close();
                    }
                });
            }

            return PendingAction.CreateEmpty();
        }

        public void LoadUserHeroExpKvps(Dictionary<HeroTier, Dictionary<int, int>> userHeroExpTable)
        {
            // Clear runs on the old dictionary before the reference is swapped, so any other
            // holder of the old table sees it emptied; the passed dictionary itself is kept as the
            // new table.
            UserHeroExpTable.Clear();
            UserHeroExpTable = userHeroExpTable;
        }

        /// <summary>
        /// Layout, all Int32: the tier count, then for each tier its enum value, its entry count
        /// and each level/exp pair. Example: {Common: {1:0, 2:100}} writes 1, (int)Common, 2, 1, 0,
        /// 2, 100.
        /// </summary>
        public void Serialize(BinaryWriter writer)
        {
            writer.Write(UserHeroExpTable.Count);
            foreach (KeyValuePair<HeroTier, Dictionary<int, int>> kv in UserHeroExpTable)
            {
                HeroTier heroTier = kv.Key;
                Dictionary<int, int> heroExpDict = kv.Value;
                writer.Write((int)heroTier);
                writer.Write(heroExpDict.Count);

                foreach (KeyValuePair<int, int> heroExpKvp in heroExpDict)
                {
                    writer.Write(heroExpKvp.Key);
                    writer.Write(heroExpKvp.Value);
                }
            }
        }

        public void Deserialize(BinaryReader reader)
        {
            // Replaces rather than merges, because existing tiers are dropped first; a repeated
            // tier or level in the stream makes Dictionary.Add throw ArgumentException.
            UserHeroExpTable.Clear();

            int numOfHeroTiers = reader.ReadInt32();
            for (int i = 0; i < numOfHeroTiers; i++)
            {
                HeroTier heroTier = (HeroTier)reader.ReadInt32();
                int heroExpDictCount = reader.ReadInt32();
                var heroExpDict = new Dictionary<int, int>();
                for(int j = 0; j < heroExpDictCount; j++)
                {
                    int level = reader.ReadInt32();
                    int exp = reader.ReadInt32();
                    heroExpDict.Add(level, exp);
                }

                UserHeroExpTable.Add(heroTier, heroExpDict);
            }
        }

        /// <summary>
        /// Throws when the Common tier or the level is absent, so callers must pass a level that
        /// exists in the loaded table.
        /// </summary>
        public int GetRequiredExpForLevel(int level)
        {
            if (!UserHeroExpTable.ContainsKey(HeroTier.Common) ||
                !UserHeroExpTable[HeroTier.Common].ContainsKey(level))
            {
                throw new Exception($"Can't find exp data for level {level} hero!");
            }

            return UserHeroExpTable[HeroTier.Common][level];
        }

        /// <summary>
        /// Get the level for a hero given its exp.
        /// </summary>
        /// <param name="heroExp">The exp of the hero.</param>
        /// <returns>Returns the hero's level.</returns>
        public int GetLevel(int heroExp)
        {
            // Max throws InvalidOperationException on an empty Common table, and a missing Common
            // tier throws KeyNotFoundException.
            var maxLevel = UserHeroExpTable[HeroTier.Common].Keys.Max();
            if (heroExp >= UserHeroExpTable[HeroTier.Common][maxLevel])
            {
                return maxLevel;
            }

            // Scans levels from 1 upward and returns the level before the first one whose value
            // exceeds heroExp, which requires every key from 1 to maxLevel to exist. Example: with
            // {1:0, 2:100, 3:300} and heroExp 150, the scan stops at 3 (300 > 150) and returns 2;
            // heroExp below level 1's value returns 0.
            for (int i = 1; i <= maxLevel; i++)
            {
                if (UserHeroExpTable[HeroTier.Common][i] > heroExp)
                {
                    return i - 1;
                }
            }

            // Reached only when no level's value exceeds heroExp even though heroExp is below the
            // max level's value.
            throw new Exception($"Hero's exp exceeds the max exp {UserHeroExpTable[HeroTier.Common][maxLevel]} for level {maxLevel} hero!");
        }
    }
}
