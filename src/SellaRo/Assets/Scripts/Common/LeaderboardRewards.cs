/*
 * Fixed reward rules for leaderboard placings. A rank maps to a tier through
 * GetLeaderboardRewardTier, RewardTable lists reward type and quantity pairs for each tier, and
 * GetRewardSource maps a leaderboard type to a reward source value. The static constructor fills
 * the table through AddReward before any static member is first used.
 */
using System.Collections.Generic;
using Common.Assets.Scripts.Common;
using static Common.Assets.Scripts.Common.GlobalCommon;
using SellaRo.Assets.Scripts.Common.ClientRewards;

namespace SellaRo.Assets.Scripts.Common
{
    public class LeaderboardRewards
    {
        public enum LeaderboardRewardTier
        {
            Rank1,
            Rank2,
            Rank3,
            Rank4To10,
            Rank11To20,
            Rank21To50,
        }

        /// <summary>
        /// Each list keeps insertion order, with gold before diamonds in every filled tier.
        /// Rank21To50 gets no entries, so it has no key here, and an indexer lookup for it throws
        /// KeyNotFoundException.
        /// </summary>
        public static readonly Dictionary<LeaderboardRewardTier, List<Tuple<DailyBonus.DailyBonusType, int>>> RewardTable = new Dictionary<LeaderboardRewardTier, List<Tuple<DailyBonus.DailyBonusType, int>>>();

        static LeaderboardRewards()
        {
            AddReward(LeaderboardRewardTier.Rank1,     DailyBonus.DailyBonusType.Gold, 5000);
            AddReward(LeaderboardRewardTier.Rank1,     DailyBonus.DailyBonusType.Diamond, 50);
            AddReward(LeaderboardRewardTier.Rank2,     DailyBonus.DailyBonusType.Gold, 3500);
            AddReward(LeaderboardRewardTier.Rank2,     DailyBonus.DailyBonusType.Diamond, 35);
            AddReward(LeaderboardRewardTier.Rank3,     DailyBonus.DailyBonusType.Gold, 2500);
            AddReward(LeaderboardRewardTier.Rank3,     DailyBonus.DailyBonusType.Diamond, 25);
            AddReward(LeaderboardRewardTier.Rank4To10,     DailyBonus.DailyBonusType.Gold, 1500);
            AddReward(LeaderboardRewardTier.Rank4To10,     DailyBonus.DailyBonusType.Diamond, 15);
            AddReward(LeaderboardRewardTier.Rank11To20,    DailyBonus.DailyBonusType.Gold, 1000);
            AddReward(LeaderboardRewardTier.Rank11To20,    DailyBonus.DailyBonusType.Diamond, 10);
        }

        private static void AddReward(LeaderboardRewardTier rewardTier, DailyBonus.DailyBonusType rewardType, int quantity)
        {
            // Creates the list on a tier's first reward, so later calls for that tier append to
            // it. Adding the same type twice adds a second pair instead of replacing the first.
            if (!RewardTable.ContainsKey(rewardTier)) RewardTable.Add(rewardTier, new List<Tuple<DailyBonus.DailyBonusType, int>>());
            RewardTable[rewardTier].Add(new Tuple<DailyBonus.DailyBonusType, int>(rewardType, quantity));
        }

        /// <summary>
        /// Example: rank 7 gives Rank4To10 and rank 35 gives Rank21To50. Rank 0, a negative rank or
        /// anything above 50 throws ArgumentOutOfRangeException.
        /// </summary>
        public static LeaderboardRewardTier GetLeaderboardRewardTier(int rank)
        {
            if (rank == 1) return LeaderboardRewardTier.Rank1;
            if (rank == 2) return LeaderboardRewardTier.Rank2;
            if (rank == 3) return LeaderboardRewardTier.Rank3;
            if (rank >= 4 && rank <= 10) return LeaderboardRewardTier.Rank4To10;
            if (rank >= 11 && rank <= 20) return LeaderboardRewardTier.Rank11To20;
            if (rank >= 21 && rank <= 50) return LeaderboardRewardTier.Rank21To50;
            
            throw new System.ArgumentOutOfRangeException();
        }

        /// <summary>
        /// Maps each of the six daily and weekly leaderboard types to the reward source of the same
        /// name. Any other value throws ArgumentOutOfRangeException naming the parameter.
        /// </summary>
        public static ClientRewardBase.RewardSource GetRewardSource(LeaderboardType leaderboardType)
        {
            switch (leaderboardType)
            {
                case LeaderboardType.DailyWinFight: return ClientRewardBase.RewardSource.LeaderboardDailyWinFight;
                case LeaderboardType.DailyCardsGot: return ClientRewardBase.RewardSource.LeaderboardDailyCardsGot;
                case LeaderboardType.DailyTotalComboCount: return ClientRewardBase.RewardSource.LeaderboardDailyTotalComboCount;
                case LeaderboardType.WeeklyWinFight: return ClientRewardBase.RewardSource.LeaderboardWeeklyWinFight;
                case LeaderboardType.WeeklyCardsGot: return ClientRewardBase.RewardSource.LeaderboardWeeklyCardsGot;
                case LeaderboardType.WeeklyTotalComboCount: return ClientRewardBase.RewardSource.LeaderboardWeeklyTotalComboCount;
                default:
                    throw new System.ArgumentOutOfRangeException("leaderboardType");
            }
        }
    }
}
