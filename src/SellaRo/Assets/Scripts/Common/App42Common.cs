using System;
using static Common.Assets.Scripts.Common.GlobalCommon;

namespace SellaRo.Assets.Scripts.Common
{
    /// <summary>
    /// Names shared by the game and the App42 cloud: the App42 user name of a player, and the
    /// name of the App42 game that holds one leaderboard for one day or week.
    /// </summary>
    public static class App42Common
    {
        private const string UserNamePrefix = "player";
        private const string TestUserNamePrefix = "testplayer";

        /// <summary>
        /// Test users get names of their own, so they never show among the real players.
        /// </summary>
        public static string GetUserName(int userId, bool isTestUser = false)
        {
            return (isTestUser ? TestUserNamePrefix : UserNamePrefix) + userId;
        }

        /// <summary>
        /// A daily board is named after its date; a weekly board after the Monday that starts its
        /// week, so every day of a week reads the same board. E.g. DailyWinFight on 2017-03-08 is
        /// "DailyWinFight_20170308", WeeklyWinFight that day "WeeklyWinFight_20170306".
        /// </summary>
        public static string GetGameName(LeaderboardType leaderboardType, int year, int month, int day)
        {
            var date = new DateTime(year, month, day);
            switch (leaderboardType)
            {
                case LeaderboardType.DailyWinFight:
                case LeaderboardType.DailyCardsGot:
                case LeaderboardType.DailyTotalComboCount:
                    break;
                case LeaderboardType.WeeklyWinFight:
                case LeaderboardType.WeeklyCardsGot:
                case LeaderboardType.WeeklyTotalComboCount:
                    // Monday is the first day of a week: Sunday goes back 6 days, Monday 0.
                    date = date.AddDays(-(((int)date.DayOfWeek + 6) % 7));
                    break;
                default:
                    throw new ArgumentOutOfRangeException("leaderboardType");
            }
            return string.Format("{0}_{1:yyyyMMdd}", leaderboardType, date);
        }
    }
}
