/*
 * Holds the fixed login-bonus schedule: the enum names what a bonus can pay, and the static table
 * pairs each login day with its list of (type, quantity) pairs. The table is built once, on first
 * use, and is shared by all callers. Day 5 pays 2 of each element shard, and day 7 pays both 10
 * diamonds and 3 random hero cards. A day outside 1 to 7 has no entry, so the dictionary indexer
 * throws KeyNotFoundException for it.
 */
using System.Collections.Generic;
using Common.Assets.Scripts.Common;

namespace SellaRo.Assets.Scripts.Common
{
    /// <summary>
    /// The login bonus: what the user gets on each day of consecutive logins.
    /// </summary>
    public class DailyBonus
    {
        /// <summary>
        /// Members take their int values by position, from Gold 0 to ElementShardEarth 8, so adding
        /// a member anywhere but the end shifts the value of each later one.
        /// </summary>
        public enum DailyBonusType
        {
            Gold,
            Diamond,
            /// <summary>
            /// The table gives only a count for this type and names no hero.
            /// </summary>
            RandomHeroCard,
            Mythril,
            ElementShardGold,
            ElementShardWood,
            ElementShardWater,
            ElementShardFire,
            ElementShardEarth,
        }

        /// <summary>
        /// Keyed by the consecutive login day, 1 to 7; each day gives one or more bonus types with
        /// their quantities.
        /// </summary>
        public static readonly Dictionary<int, List<Tuple<DailyBonusType, int>>> DailyBonusTable = new Dictionary<int, List<Tuple<DailyBonusType, int>>>
        {
            { 1, new List<Tuple<DailyBonusType, int>> { new Tuple<DailyBonusType, int>(DailyBonusType.Gold, 500) } },
            { 2, new List<Tuple<DailyBonusType, int>> { new Tuple<DailyBonusType, int>(DailyBonusType.Mythril, 2) } },
            { 3, new List<Tuple<DailyBonusType, int>> { new Tuple<DailyBonusType, int>(DailyBonusType.Gold, 1000) } },
            { 4, new List<Tuple<DailyBonusType, int>> { new Tuple<DailyBonusType, int>(DailyBonusType.RandomHeroCard, 1) } },
            { 5, new List<Tuple<DailyBonusType, int>>
                {
                    new Tuple<DailyBonusType, int>(DailyBonusType.ElementShardGold, 2),
                    new Tuple<DailyBonusType, int>(DailyBonusType.ElementShardWood, 2),
                    new Tuple<DailyBonusType, int>(DailyBonusType.ElementShardWater, 2),
                    new Tuple<DailyBonusType, int>(DailyBonusType.ElementShardFire, 2),
                    new Tuple<DailyBonusType, int>(DailyBonusType.ElementShardEarth, 2),
                }
            },
            { 6, new List<Tuple<DailyBonusType, int>> { new Tuple<DailyBonusType, int>(DailyBonusType.Gold, 2000) } },
            { 7, new List<Tuple<DailyBonusType, int>>
                {
                    new Tuple<DailyBonusType, int>(DailyBonusType.Diamond, 10),
                    new Tuple<DailyBonusType, int>(DailyBonusType.RandomHeroCard, 3),
                }
            },
        };
    }
}
