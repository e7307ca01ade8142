/*
 * Fills a leaderboard reward row for one tier. It writes the tier's label into RankText, reads the
 * tier's reward list from the reward table and instantiates one DailyBonusItem prefab per reward
 * under RewardsParent. It then sets each item up with the reward's type and second value.
 */
using System;
using SellaRo.Assets.Scripts.Client.UI.Controls.DailyBonus;
using SellaRo.Assets.Scripts.Common;
using static SellaRo.Assets.Scripts.Common.DailyBonus;
using TMPro;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.UI.Controls.Leaderboard
{
    public class LeaderboardRewardPanel : MonoBehaviour
    {
        public TMP_Text RankText;
        public GameObject RewardsParent;

        /// <summary>
        /// One prefab per reward kind. All five element shard types share RewardElementShardPrefab.
        /// </summary>
        public DailyBonusItem RewardGoldPrefab;
        public DailyBonusItem RewardDiamondPrefab;
        public DailyBonusItem RewardHeroCardPrefab;
        public DailyBonusItem RewardMythrilPrefab;
        public DailyBonusItem RewardElementShardPrefab;

        public void Setup(LeaderboardRewards.LeaderboardRewardTier rewardTier)
        {
            RankText.text = ExtensionMethods.ToString(rewardTier);

            // Each entry is a pair. Its first element picks the prefab, and its second is passed
            // unchanged to the item's Setup.
            var rewards = LeaderboardRewards.RewardTable[rewardTier];

            foreach (var reward in rewards)
            {
                GameObject itemObject;
                switch (reward.Item1)
                {
                    case DailyBonusType.Gold:
                        itemObject = Instantiate(RewardGoldPrefab.gameObject, RewardsParent.transform);
                        break;
                    case DailyBonusType.Diamond:
                        itemObject = Instantiate(RewardDiamondPrefab.gameObject, RewardsParent.transform);
                        break;
                    case DailyBonusType.RandomHeroCard:
                        itemObject = Instantiate(RewardHeroCardPrefab.gameObject, RewardsParent.transform);
                        break;
                    case DailyBonusType.Mythril:
                        itemObject = Instantiate(RewardMythrilPrefab.gameObject, RewardsParent.transform);
                        break;
                    case DailyBonusType.ElementShardGold:
                    case DailyBonusType.ElementShardWood:
                    case DailyBonusType.ElementShardWater:
                    case DailyBonusType.ElementShardFire:
                    case DailyBonusType.ElementShardEarth:
                        itemObject = Instantiate(RewardElementShardPrefab.gameObject, RewardsParent.transform);
                        break;
                    // A reward type with no prefab throws here. Items already created earlier in
                    // this loop stay under RewardsParent.
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                // Resets the local transform so each item sits at the parent's origin at unit
                // scale, whatever values the prefab root carried.
                itemObject.transform.localPosition = Vector3.zero;
                itemObject.transform.localScale = Vector3.one;
                // The lookup also searches children, so the DailyBonusItem may sit on the prefab
                // root or below it. The shared shard prefab learns which element it shows from the
                // type passed here.
                itemObject.GetComponentInChildren<DailyBonusItem>().Setup(reward.Item1, reward.Item2);
            }
        }
    }
}
