/*
 * Lists leaderboard rewards as one panel per reward tier and closes when its button is pressed.
 * Setup runs from Start and goes through the tier enum in declaration order. It creates a panel
 * under RewardPanelParent for each tier that has a RewardTable entry.
 */
using System;
using SellaRo.Assets.Scripts.Client.UI.Controls.Leaderboard;
using static SellaRo.Assets.Scripts.Common.LeaderboardRewards;
using Scripts.Client.UI.BasicControls;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    public class LeaderboardRewardsScreen : global::Scripts.Client.UI.BasicControls.ScreenLogic
    {
        public GameObject RewardPanelParent;
        public LeaderboardRewardPanel RewardPanelPrefab;

        public Button ButtonClose;

        private void Start()
        {
            this.ButtonClose.onClick.AddListener(() =>
            {
                ScreenStack.Instance.RemoveScreen(this, ScreenFade.FadeoutTypes.None);
            });

            Setup();
        }

        /// <summary>
        /// Existing panels are not cleared first, so each call adds another full set. Tiers with no
        /// RewardTable entry get no panel.
        /// </summary>
        public void Setup()
        {
            var rewardTiers = Enum.GetValues(typeof(LeaderboardRewardTier)).Cast<LeaderboardRewardTier>();
            foreach (var tier in rewardTiers)
            {
                if (!RewardTable.ContainsKey(tier))
                {
                    continue;
                }

                LeaderboardRewardPanel rewardPanelObj = Instantiate(RewardPanelPrefab, RewardPanelParent.transform);
                // The local position and scale are reset after parenting so each panel starts at
                // the origin with unit scale, whatever the prefab stored.
                rewardPanelObj.transform.localPosition = Vector3.zero;
                rewardPanelObj.transform.localScale = Vector3.one;

                rewardPanelObj.GetComponent<LeaderboardRewardPanel>().Setup(tier);
            }
        }
    }
}
