using System;

namespace SellaRo.Assets.Scripts.Common
{
    /// <summary>
    /// Loot of the daily campaign (the rift) grows with the player's progress in today's rift:
    /// every level already cleared adds a share of the level's minimum drop count.
    /// </summary>
    public static class DailyCampaignLootDrop
    {
        /// <summary>
        /// Percentage of the minimum count added for each rift level cleared today.
        /// </summary>
        public const int BonusPercentPerClearedLevel = 10;

        /// <summary>
        /// LevelOrder is the level the player stands at, so the levels before it are cleared. For
        /// example a minimum of 20 at level 4 gives 20 + 20 * 3 * 10 / 100 = 26. A minimum of 0
        /// stays 0.
        /// </summary>
        public static int GetLootDropCount(DailyCampaignData dailyCampaign, int minDropCount)
        {
            int clearedLevels = dailyCampaign == null ? 0 : Math.Max(0, dailyCampaign.LevelOrder - 1);
            return minDropCount + minDropCount * clearedLevels * BonusPercentPerClearedLevel / 100;
        }
    }
}
