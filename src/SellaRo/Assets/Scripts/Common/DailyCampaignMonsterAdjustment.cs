using System;
using System.Collections.Generic;
using Common.Assets.Scripts.Common;

namespace SellaRo.Assets.Scripts.Common
{
    /// <summary>
    /// Sets the strength of the daily campaign's (the rift's) monsters. The level rises with the
    /// rift level, the wave and for bosses; tier and skill levels follow from the level by the same
    /// rules that open them for the player's heroes.
    /// </summary>
    public static class DailyCampaignMonsterAdjustment
    {
        /// <summary>
        /// Level of the first monster of the first wave of rift level 1.
        /// </summary>
        public const int FirstMonsterLevel = 3;

        public const int LevelsPerRiftLevel = 3;

        public const int LevelsPerWave = 1;

        public const int BossExtraLevels = 2;

        /// <summary>
        /// Every this many places in a wave's line-up (front row first) the monster is one level
        /// lower, so the first places are the strongest.
        /// </summary>
        public const int PlacesPerLevelDrop = 3;

        /// <summary>
        /// Waves count from 1, places from 0. For example rift level 3, wave 1, place 4 (index 3),
        /// no boss: 3 + 2 * 3 + 0 - 1 = 8, which is Rare (tier up at 6) with skill levels 3, 1, 1,
        /// 1. The level stays within 1 and MaxHeroLevel.
        /// </summary>
        public static void GetTargetMonsterAdjustement(
            GlobalCommon.CampaignRace race,
            int levelOrder,
            int waveIdx,
            int totalIndexInThisWave,
            bool isBoss,
            DailyCampaignData dailyCampaign,
            out int targetLevel,
            out HeroTier targetTier,
            out List<int> targetSkillLevels)
        {
            int level = FirstMonsterLevel
                        + (Math.Max(1, levelOrder) - 1) * LevelsPerRiftLevel
                        + Math.Max(0, waveIdx - 1) * LevelsPerWave
                        + (isBoss ? BossExtraLevels : 0)
                        - Math.Max(0, totalIndexInThisWave) / PlacesPerLevelDrop;
            targetLevel = Math.Min(HeroConstants.MaxHeroLevel, Math.Max(1, level));

            // Tiers up while the level reaches the tier-up level of the current tier.
            targetTier = HeroTier.Common;
            while (HeroConstants.HeroTierUpLevelMap.ContainsKey(targetTier) &&
                   targetLevel >= HeroConstants.HeroTierUpLevelMap[targetTier])
            {
                targetTier = targetTier + 1;
            }

            // Each slot gets one skill level for every upgrade step whose required hero level is
            // reached, and at least level 1.
            targetSkillLevels = new List<int>();
            var requiredLevels = HeroConstants.HeroSkillUpgradeRequireLevelMap;
            for (int slot = 0; slot < requiredLevels.GetLength(0); slot++)
            {
                int skillLevel = 0;
                for (int step = 0; step < requiredLevels.GetLength(1); step++)
                {
                    if (targetLevel >= requiredLevels[slot, step])
                    {
                        skillLevel++;
                    }
                }
                targetSkillLevels.Add(Math.Max(1, skillLevel));
            }
        }
    }
}
