/*
 * Shows one weekly leaderboard at a time, cycles through LeaderboardTypes with the next and
 * previous buttons, and counts down each second to the Monday payout. Each switch clears the rows
 * and wraps DoFetchLeaderboardData in a PendingAction shown with a loading circle; when that
 * action completes, any pending rewards pop up. A fetch sends three App42 requests together: top
 * scores (whose success then requests the matching users) and the player's own score and rank. The
 * coroutine polls three flags until every request has answered, then builds rows from static
 * caches. Those caches, the fetch timestamps and the selected index are static, so they outlive
 * any one panel and are shared by all panels.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SellaRo.Assets.Scripts.Client.Common.App42Cloud;
using Assets.Scripts.Client.Common.User;
using SellaRo.Assets.Scripts.Client.UI.Controls.Leaderboard;
using com.shephertz.app42.paas.sdk.csharp;
using com.shephertz.app42.paas.sdk.csharp.game;
using com.shephertz.app42.paas.sdk.csharp.user;
using static Common.Assets.Scripts.Common.GlobalCommon;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using static SellaRo.Assets.Scripts.Client.UI.Screens.MainScreen;
using SellaRo.Assets.Scripts.Common;
using Scripts.Client.Common;
using Scripts.Client.UI.BasicControls;
using SmartLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Controls
{
    public class SocialPanel : SubPanel
    {
        public const int LeaderboardPayoutTimeHour = 0;
        public const int LeaderboardPayoutTimeMinute = 0;

        public GameObject LeaderboardParent;
        public TMP_Text RefreshCountDownText;
        public Button ButtonNext;
        public Button ButtonPrevious;
        public TMP_Text LeaderboardName;
        public Button ButtonRewards;
        public TMP_Text LeaderboardCountDownText;
        public TMP_Text LeaderboardValueTypeText;

        /// <summary>
        /// Must hold at least one entry, because the buttons take the index modulo Count and
        /// GettingFocus indexes the list directly.
        /// </summary>
        public List<LeaderboardType> LeaderboardTypes = new List<LeaderboardType>();

        /// <summary>
        /// Static, so a panel that is created again opens on the leaderboard last viewed; it must
        /// stay within the range of LeaderboardTypes.
        /// </summary>
        private static int _currentLeaderboardIndex = 0;

        /// <summary>
        /// The same string goes into both the title and the value-type label; every type in
        /// LeaderboardTypes needs an entry here, or the dictionary lookup in SwitchToLeaderboard
        /// throws.
        /// </summary>
        private static readonly Dictionary<LeaderboardType, string> LeaderboardNames = new Dictionary<LeaderboardType, string>
            {
                {LeaderboardType.WeeklyWinFight, "Victory"},
                {LeaderboardType.WeeklyCardsGot, "Collected Cards"},
                {LeaderboardType.WeeklyTotalComboCount, "Total Combo"}
            };

        /// <summary>
        /// Handles to requests still in flight, kept so that OnDestroy can force-quit them.
        /// </summary>
        private App42CallbackItemBase _getTopScoresCallbackItem;
        private App42CallbackItemBase _getUsersCallbackItem;
        private App42CallbackItemBase _getMyScoreCallbackItem;


        /// <summary>
        /// Per-type caches filled by the request callbacks and read when rows are drawn; a
        /// throttled switch redraws from these without any network call.
        /// </summary>
        private static readonly Dictionary<LeaderboardType, IList<Game.Score>> TopScores = new Dictionary<LeaderboardType, IList<Game.Score>>();
        private static readonly Dictionary<LeaderboardType, IList<User>> Users = new Dictionary<LeaderboardType, IList<User>>();
        private static readonly Dictionary<LeaderboardType, Game.Score> MyScore = new Dictionary<LeaderboardType, Game.Score>();
        /// <summary>
        /// Stamped with local DateTime.Now when a fetch starts, not when it finishes.
        /// </summary>
        private static readonly Dictionary<LeaderboardType, DateTime> LastFetchLeaderboardDataTimes = new Dictionary<LeaderboardType, DateTime>();

        /// <summary>
        /// Each flag is cleared by its request's success or error callback; DoFetchLeaderboardData
        /// waits until all three are false.
        /// </summary>
        private bool _fetchingTopScores = false;
        private bool _fetchingUserNames = false;
        private bool _fetchingMyScore = false;

        private void Start()
        {
            ButtonNext.onClick.AddListener(OnButtonNextClicked);
            ButtonPrevious.onClick.AddListener(OnButtonPreviousClicked);
            ButtonRewards.onClick.AddListener(OnButtonRewardsClicked);
        }

        private void OnButtonNextClicked()
        {
            // Ignored while a fetch action exists; a finished action destroys itself and then
            // compares equal to null.
            if (_fetchLeaderboardDataAction != null)
                return;
            _currentLeaderboardIndex++;
            // Wraps forward: with three types, index 2 becomes 3 % 3 = 0.
            _currentLeaderboardIndex %= LeaderboardTypes.Count;
            _fetchLeaderboardDataAction = SwitchToLeaderboard(LeaderboardTypes[_currentLeaderboardIndex]);
        }

        private void OnButtonPreviousClicked()
        {
            if (_fetchLeaderboardDataAction != null)
                return;
            // Adding Count - 1 steps back by one without going negative: with three types, index 0
            // becomes 2 % 3 = 2.
            _currentLeaderboardIndex += (LeaderboardTypes.Count - 1);
            _currentLeaderboardIndex %= LeaderboardTypes.Count;
            _fetchLeaderboardDataAction = SwitchToLeaderboard(LeaderboardTypes[_currentLeaderboardIndex]);
        }

        private void OnButtonRewardsClicked()
        {
            StartCoroutine(
                ScreenStack.Instance.PushScreenNew<LeaderboardRewardsScreen>(
                    "Screens/LeaderboardRewardsScreen/Screen",
                    null,
                    ScreenFade.FadeinTypes.ClassicPopup, true)
                );
        }

        private bool CanFetchLeaderboardData(LeaderboardType leaderboardType)
        {
            // Returns false if this type was fetched less than
            // MinTimeIntervalBetweenLeaderboardFetchesInMinute minutes ago. For example, a fetch
            // stamped at 10:00:30 and a switch back at 10:01:10 differ by 40 s, so the cached data
            // is used.
            if (LastFetchLeaderboardDataTimes.ContainsKey(leaderboardType) && DateTime.Now - LastFetchLeaderboardDataTimes[leaderboardType] < TimeSpan.FromMinutes(MinTimeIntervalBetweenLeaderboardFetchesInMinute))
                return false;
            return true;
        }

        public override void GettingFocus()
        {
            // Starts a switch only when no fetch action is alive, so focusing the panel again
            // during a fetch does not start a second one.
            if (_fetchLeaderboardDataAction == null)
            {
                _fetchLeaderboardDataAction = SwitchToLeaderboard(LeaderboardTypes[_currentLeaderboardIndex]);
            }
        }

        private PendingAction SwitchToLeaderboard(LeaderboardType leaderboardType)
        {
            LeaderboardName.text = LeaderboardNames[leaderboardType];
            LeaderboardValueTypeText.text = LeaderboardNames[leaderboardType];
            // Old rows are removed before the fetch, so rows from the previous leaderboard never
            // stay under the new title.
            LeaderboardParent.DestroyAllChildren();
            // The type is passed through to DoFetchLeaderboardData as its argument; the second
            // delegate runs when the action completes.
            PendingAction fetchLeaderboardDataAction = PendingAction.CreateNewWithGenericArg<LeaderboardType>("Fetch leaderboard data", DoFetchLeaderboardData, pendingAction =>
            {
                PopupPendingRewards();
            }, leaderboardType);
            LoadingCircle.Create("Menu", "Common/Controls/LoadingCircle", fetchLeaderboardDataAction);

            return fetchLeaderboardDataAction;
        }

        /// <summary>
        /// Handles a failure of the user lookup. It clears both top-score flags and caches an empty
        /// list, so no rows are drawn for this type. The exception is cast to App42Exception to
        /// read the error code shown in the popup. _fetchingMyScore is left alone because it has
        /// its own callbacks.
        /// </summary>
        private void OnException(Exception ex, LeaderboardType leaderboardType)
        {
            _fetchingTopScores = false;
            _fetchingUserNames = false;
            TopScores[leaderboardType] = new List<Game.Score>();
            App42Exception app42Exception = (App42Exception)ex;
            ScreenStack.Instance.PopupNoCloseButton("Error code " + app42Exception.GetAppErrorCode(), "OK");
        }

        private void PopupPendingRewards()
        {
            // Pushes the reward screen only when the user has at least one pending reward.
            if (ClientUserDataManager.Instance.UserData.UserPendingRewards.Count == 0)
                return;
            StartCoroutine(
                ScreenStack.Instance.PushScreenNew<PendingRewardScreen>(
                    "Screens/PendingRewardScreen/Screen", screen =>
                    {
                        screen.Setup();
                    },
                    ScreenFade.FadeinTypes.ClassicPopup, true)
                );
        }

        public override void LostFocus()
        {
        }

        private float _timeInterval;
        private const int MinTimeIntervalBetweenLeaderboardFetchesInMinute = 1;
        private PendingAction _fetchLeaderboardDataAction;

        private void Update()
        {
            _timeInterval += Time.deltaTime;
            // Elapsed time builds up until it reaches one second, so the label is rebuilt about
            // once per second rather than every frame.
            if (_timeInterval >= 1)
            {
                _timeInterval = 0f;
                TimeSpan timeToNext = GetNextLeaderboardPayoutTime() - DateTime.UtcNow;
                // Above 25 hours a day count is prefixed. For example, 2 days 3 h 4 min 5 s left
                // shows "Payout in 2 Days 3:04:05". Below 24 hours, 5 h 6 min 7 s shows "Payout in
                // 5:06:07".
                if (timeToNext.TotalHours > 25)
                {
                    var dayText = timeToNext.Days + (timeToNext.Days > 1 ? " Days" : " Day");
                    LeaderboardCountDownText.text = $"Payout in {dayText} {timeToNext.Hours}:{timeToNext.Minutes:00}:{timeToNext.Seconds:00}";
                }
                else
                {
                    LeaderboardCountDownText.text = $"Payout in {timeToNext.Hours}:{timeToNext.Minutes:00}:{timeToNext.Seconds:00}";
                }
            }
        }

        /// <summary>
        /// Steps forward a whole day before each check, so the result is always in the future. On a
        /// Monday it returns the following Monday. From a Wednesday it adds five days. The UTC date
        /// found is then passed through StartOfDay.
        /// </summary>
        private DateTime GetNextLeaderboardPayoutTime()
        {
            const DayOfWeek payoutDay = DayOfWeek.Monday;
            DateTime now = DateTime.UtcNow;
            do
            {
                now = now.AddDays(1);
            } while (now.DayOfWeek != payoutDay);
            return now.StartOfDay();
        }

        /// <summary>
        /// Force-quits any request still in flight and drops its handle when the panel is
        /// destroyed.
        /// </summary>
        private void OnDestroy()
        {
            if (_getTopScoresCallbackItem != null)
            {
                _getTopScoresCallbackItem.ForceQuit();
                _getTopScoresCallbackItem = null;
            }

            if (_getUsersCallbackItem != null)
            {
                _getUsersCallbackItem.ForceQuit();
                _getUsersCallbackItem = null;
            }

            if (_getMyScoreCallbackItem != null)
            {
                _getMyScoreCallbackItem.ForceQuit();
                _getMyScoreCallbackItem = null;
            }
        }

        private static string GetUserName(int userId)
        {
            return App42Common.GetUserName(userId);
        }

        private IEnumerator DoFetchLeaderboardData(LeaderboardType leaderboardType)
        {
            // Without App42 authentication the coroutine ends at once and draws nothing.
            if (!App42ClientManager.Instance.UserAuthenticated)
                yield break;
            if (CanFetchLeaderboardData(leaderboardType))
            {
                // The time is stamped before any request is sent, so a failed fetch also counts
                // toward the throttle.
                LastFetchLeaderboardDataTimes[leaderboardType] = DateTime.Now;
                _fetchingTopScores = true;
                _fetchingUserNames = true;
                _fetchingMyScore = true;

                // Asks for the top 10 scores; only after they arrive are their user names sent to
                // GetUsers, which is why the user-name flag is cleared inside that chain.
                _getTopScoresCallbackItem = App42ClientManager.Instance.GetTopScores(leaderboardType, 10, game =>
                {
                    _fetchingTopScores = false;

                    TopScores[leaderboardType] = game.scoreList;

                    _getUsersCallbackItem = App42ClientManager.Instance.GetUsers(TopScores[leaderboardType].Select(s => s.GetUserName()).ToList(),
                                users =>
                                {
                                    Users[leaderboardType] = users;
                                    _fetchingUserNames = false;
                                },
                                (ex) =>
                                {
                                    OnException(ex, leaderboardType);
                                });
                },
            (ex) =>
            {
                // The user lookup never starts on this path, so its flag is cleared here too, and
                // an empty list replaces any cached scores.
                _fetchingTopScores = false;
                _fetchingUserNames = false;
                TopScores[leaderboardType] = new List<Game.Score>();
            });

                _getMyScoreCallbackItem = App42ClientManager.Instance.GetMyScoreAndRanking(leaderboardType, game =>
                {
                    _fetchingMyScore = false;
                    // The first score entry is taken as the player's own; its rank is used later
                    // for the extra row.
                    MyScore[leaderboardType] = game.scoreList.First();
                },
            (ex) =>
            {
                _fetchingMyScore = false;
                // Any earlier cached score is dropped, so a stale own row is not drawn after a
                // failed request.
                if (MyScore.ContainsKey(leaderboardType))
                    MyScore.Remove(leaderboardType);
            });
                while (_fetchingTopScores || _fetchingUserNames || _fetchingMyScore)
                    yield return null;
            }
            // Compares each score's user name with the App42 user name built from the local user
            // id.
            bool meOnLeaderboard = TopScores.ContainsKey(leaderboardType) && TopScores[leaderboardType].Any(ts => ts.userName == GetUserName(ClientUserDataManager.Instance.UserData.UserId));
            // No rows are drawn if this type was never fetched, for example when the throttle
            // skipped a fetch that never completed.
            for (int i = 0; TopScores.ContainsKey(leaderboardType) && i < TopScores[leaderboardType].Count; i++)
            {
                // When the player is not in the list, only the first nine rows (i = 0 to 8) are
                // drawn. For example, 10 scores without the player give ranks 1 to 9 plus the
                // player's own row below them.
                if (!meOnLeaderboard && i > 8)
                    break;
                var score = TopScores[leaderboardType][i];
                GameObject go = ResourceManager.InstantiateRectTransformPrefab("Menu", "Screens/MainScreen/Controls/LeaderboardScorePanel", LeaderboardParent, Vector2.zero);
                LeaderboardScorePanel lsp = go.GetComponent<LeaderboardScorePanel>();
                // The user is null when no users are cached for this type or no user matches the
                // name, and SetData receives that null.
                User user = Users.ContainsKey(leaderboardType) ? Users[leaderboardType].FirstOrDefault(u1 => u1.userName == score.GetUserName()) : null;
                bool isMe = score.userName == GetUserName(ClientUserDataManager.Instance.UserData.UserId);
                // Rank shown is position + 1, taken from the order of the returned list.
                lsp.SetData(score, user, i + 1, isMe);
            }
            if (!meOnLeaderboard && MyScore.ContainsKey(leaderboardType))
            {
                GameObject go = ResourceManager.InstantiateRectTransformPrefab("Menu", "Screens/MainScreen/Controls/LeaderboardScorePanel", LeaderboardParent, Vector2.zero);
                LeaderboardScorePanel lsp = go.GetComponent<LeaderboardScorePanel>();

                // The extra row uses the local nickname and portrait and the server rank rather
                // than a list position.
                lsp.SetData(MyScore[leaderboardType], ClientUserDataManager.Instance.UserData.PlayerNickname, ClientUserDataManager.Instance.UserData.PortraitId, MyScore[leaderboardType].rank, true);
            }
        }

        /// <summary>
        /// Updates every visible row flagged IsMe with the current nickname and portrait. It then
        /// writes the same values into the player's cached User profiles for every leaderboard: the
        /// portrait id goes into the mobile field and the nickname into the first name. Rows
        /// rebuilt from cache within the throttle window then carry the new values.
        /// </summary>
        public void RefreshUserInfo()
        {
            LeaderboardScorePanel[] lsps = LeaderboardParent.GetComponentsInChildren<LeaderboardScorePanel>();
            foreach (LeaderboardScorePanel lsp in lsps)
            {
                if (lsp.IsMe)
                {
                    lsp.SetUserInfo(ClientUserDataManager.Instance.UserData.PlayerNickname, ClientUserDataManager.Instance.UserData.PortraitId);
                }
            }
            foreach (KeyValuePair<LeaderboardType, IList<User>> kvp in Users)
            {
                for (int i = 0; i < kvp.Value.Count; i++)
                {
                    if (kvp.Value[i].userName == GetUserName(ClientUserDataManager.Instance.UserData.UserId))
                    {
                        var profile = kvp.Value[i].GetProfile();
                        profile.SetMobile(ClientUserDataManager.Instance.UserData.PortraitId.ToString());
                        profile.SetFirstName(ClientUserDataManager.Instance.UserData.PlayerNickname);
                    }
                }
            }
        }
    }
}
