/*
 * Shows one batch of the user's pending rewards and claims it when Collect is clicked. Setup takes
 * up to three rewards that share the first pending reward's source and source extra. It writes a
 * description for them and places one reward prefab per item. The collect request sends only that
 * batch's ids. When the response arrives, the batch is dropped from the local pending list. If
 * rewards are still pending, a new instance of this screen is pushed, so the batches are shown one
 * after another. A network error offers a Retry popup, which sends the same batch again.
 */
using System;
using System.Linq;
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.Common.User;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Client.UI.Controls.DailyBonus;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using Scripts.Client.Common;
using SellaRo.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using SellaRo.Assets.Scripts.Common.HttpMessages;
using UnityEngine;
using SmartLocalization;
using Scripts.Client.UI.BasicControls;
using TMPro;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    public class PendingRewardScreen : ScreenLogic
    {
        /// <summary>
        /// Caps the batch size. Further rewards from the same source stay pending and appear on the
        /// next screen pushed after collecting.
        /// </summary>
        private const int MaxRewardsDisplayed = 3;
        public TMP_Text RewardDescription;
        public GameObject RewardsAnchor;
        public Button ButtonCollect;

        /// <summary>
        /// The batch on display. Its ids form the claim request, and its entries are the objects
        /// removed from the local pending list once the server answers.
        /// </summary>
        private System.Collections.Generic.List<UserPendingRewardData> _rewards = new System.Collections.Generic.List<UserPendingRewardData>();

        private void Start()
        {
            ButtonCollect.onClick.AddListener(OnButtonCollectClicked);
        }

        /// <summary>
        /// Gives the English leaderboard name inserted into the localized description. Any source
        /// not listed throws ArgumentOutOfRangeException, so the last branch of Setup expects a
        /// leaderboard source.
        /// </summary>
        private string GetLeaderboardName(ClientRewardBase.RewardSource rewardSource)
        {
            switch (rewardSource)
            {
                case ClientRewardBase.RewardSource.LeaderboardDailyWinFight:
                    {
                        return "Daily Win Fight";
                    }
                case ClientRewardBase.RewardSource.LeaderboardDailyCardsGot:
                    {
                        return "Daily Cards Got";
                    }
                case ClientRewardBase.RewardSource.LeaderboardDailyTotalComboCount:
                    {
                        return "Daily Total Combo Count";
                    }
                case ClientRewardBase.RewardSource.LeaderboardWeeklyWinFight:
                    {
                        return "Weekly Win Fight";
                    }
                case ClientRewardBase.RewardSource.LeaderboardWeeklyCardsGot:
                    {
                        return "Weekly Cards Got";
                    }
                case ClientRewardBase.RewardSource.LeaderboardWeeklyTotalComboCount:
                    {
                        return "Weekly Total Combo Count";
                    }
                default:
                    {
                        throw new ArgumentOutOfRangeException("rewardSource");
                    }
            }
        }

        public void Setup()
        {
            // Index 0 throws on an empty list, so this screen should only be pushed and set up
            // while rewards are pending.
            var firstReward = ClientUserDataManager.Instance.UserData.UserPendingRewards[0];
            // A batch is the same source plus the same extra value. For example, the pending list
            // [A(src X, extra 1), B(src Y), C(src X, extra 1)] gives the batch [A, C]. B is left
            // for a later screen.
            _rewards = ClientUserDataManager.Instance.UserData.UserPendingRewards.Where(pr => pr.RewardSource == firstReward.RewardSource && pr.RewardSourceExtra == firstReward.RewardSourceExtra).Take(MaxRewardsDisplayed).ToList();

            // The description follows the first reward's source. Custom bonuses carry their own
            // text, feedback bonuses use a fixed localized string, and any other source is
            // formatted as a leaderboard reward.
            if (firstReward.RewardSource == ClientRewardBase.RewardSource.CustomBonus)
            {
                RewardDescription.text = firstReward.Description;
            }
            else if (firstReward.RewardSource == ClientRewardBase.RewardSource.FeedbackBonus)
            {
                RewardDescription.text = LanguageManager.Instance.GetTextValue("UI.PendingRewardScreen.FeedbackBonusDescription");
            }
            else
            {
                // RewardSourceExtra is the first format argument and the leaderboard name is the
                // second.
                RewardDescription.text = LanguageManager.Instance.SafeFormat("UI.PendingRewardScreen.LeaderboardRewardsDescription", firstReward.RewardSourceExtra, GetLeaderboardName(firstReward.RewardSource));
            }

            // Each reward gets its own prefab instance under RewardsAnchor, and DailyBonusItem
            // fills in its details.
            for (int i = 0; i < _rewards.Count; i++)
            {
                string resourceName;

                // Only these reward types have a prefab (the five shards share one); any other type
                // throws and stops building the remaining items.
                switch (_rewards[i].RewardType)
                {
                    case ClientRewardBase.RewardType.Gold:
                        {
                            resourceName = "ClientRewardGold";
                            break;
                        }
                    case ClientRewardBase.RewardType.Diamond:
                        {
                            resourceName = "ClientRewardDiamond";
                            break;
                        }
                    case ClientRewardBase.RewardType.Mythril:
                        {
                            resourceName = "ClientRewardMythril";
                            break;
                        }
                    case ClientRewardBase.RewardType.ElementShardGold:
                    case ClientRewardBase.RewardType.ElementShardWood:
                    case ClientRewardBase.RewardType.ElementShardWater:
                    case ClientRewardBase.RewardType.ElementShardFire:
                    case ClientRewardBase.RewardType.ElementShardEarth:
                        {
                            resourceName = "ClientRewardElementShard";
                            break;
                        }
                    case ClientRewardBase.RewardType.HeroCard:
                        {
                            resourceName = "ClientRewardHeroCard";

                            break;
                        }
                    default:
                        {
                            throw new ArgumentOutOfRangeException();
                        }
                }

                // The prefab path is built from the type name. For example, gold loads
                // "Screens/DailyBonusScreen/ClientRewardGold" from the "Menu" bundle.
                var rewardObj = ResourceManager.InstantiateRectTransformPrefab("Menu", string.Format("Screens/DailyBonusScreen/{0}", resourceName), RewardsAnchor, Vector2.zero);
                rewardObj.GetComponent<DailyBonusItem>().Setup(_rewards[i]);
            }
        }

        private void OnButtonCollectClicked()
        {
            // Only the displayed batch is claimed, never the whole pending list.
            var requestData = new ClaimPendingUserRewardMessage.RequestData
            {
                UserId = ClientUserDataManager.Instance.UserData.UserId,
                PendingRewardIds = _rewards.Select(r => r.Id).ToList()
            };

            var message = new ClaimPendingUserRewardMessage(requestData);

            // The returned PendingAction is handed to the loading circle below so it can track the
            // request.
            PendingAction pending = HttpMessageManager.SendHttpMessage(message, response =>
            {
                // Server rewards are applied to user data only when Result is true. The local
                // batch is removed in either case.
                if (response.Result)
                {
                    foreach (ClientRewardBase reward in response.Rewards)
                    {
                        reward.Reward(ClientUserDataManager.Instance.UserData);
                    }
                }

                // Removal matches the entries picked by Setup, which came from this same pending
                // list.
                foreach (var reward in _rewards)
                {
                    ClientUserDataManager.Instance.UserData.UserPendingRewards.Remove(reward);
                }

                ClientUserDataManager.Instance.FireUserInventoryDataRefreshedEvent();

                // Chains to the next batch. The new screen runs Setup in the push callback and
                // picks the new first pending reward.
                if (ClientUserDataManager.Instance.UserData.UserPendingRewards.Count > 0)
                {
                    ScreenStack.Instance.StartCoroutine(ScreenStack.Instance.PushScreenNew<PendingRewardScreen>("Screens/PendingRewardScreen/Screen", screen =>
                    {
                        screen.Setup();
                    }, ScreenFade.FadeinTypes.ClassicPopup));
                }

                // This screen is removed after the next one is pushed.
                ScreenStack.Instance.RemoveScreen(this);
            }, (error, errorDetails) =>
            {
                Debug.LogError(errorDetails);
                // Retry re-enters this handler. _rewards only changes in the success callback, so
                // the same ids are sent again.
                ScreenStack.Instance.PopupNoCloseButton("Network Error!", "Retry", OnButtonCollectClicked);
            });

            LoadingCircle.Create("Menu", "Common/Controls/LoadingCircle", pending);
        }
    }
}
