/*
 * Builds one day's card on the daily bonus screen. The card has a localized day label, a claimed
 * frame, a tick, and one reward tile per DailyBonusTable entry for that day, each tile built from
 * a prefab chosen by bonus type. Setup hides the tick for unclaimed days, and ShowTick later fades
 * it in and calls back after a fixed delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Client.Common;
using DailyBonusType = SellaRo.Assets.Scripts.Common.DailyBonus.DailyBonusType;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace SellaRo.Assets.Scripts.Client.UI.Controls.DailyBonus
{
    public class DailyBonusPanel : MonoBehaviour
    {
        private const float DelaySeconds = 1.5f;

        public TMP_Text DayText;
        public Image Tick;
        public GameObject RewardsParent;
        public GameObject AlreadyGotFrame;

        public DailyBonusItem RewardGoldPrefab;
        public DailyBonusItem RewardDiamondPrefab;
        public DailyBonusItem RewardHeroCardPrefab;
        public DailyBonusItem RewardMythrilPrefab;
        public DailyBonusItem RewardElementShardPrefab;

        public void Setup(int dayCount, bool alreadyGot)
        {
            DayText.text = LanguageManager.Instance.SafeFormat("UI.DailyBonusScreen.DayNumber", dayCount);
            AlreadyGotFrame.SetActive(alreadyGot);
            // For an unclaimed day the tick is made fully transparent so ShowTick can fade it in.
            // Claimed days keep the image's existing color.
            if(!alreadyGot)
                Tick.color = new Color(1, 1, 1, 0);

            // Each entry pairs a bonus type (Item1) with a quantity (Item2). New tiles are added
            // to RewardsParent without removing earlier children.
            var dailyBonusRewards = Scripts.Common.DailyBonus.DailyBonusTable[dayCount];
            foreach(var dailyBonusInfo in dailyBonusRewards)
            {
                GameObject reward;
                switch(dailyBonusInfo.Item1)
                {
                    case DailyBonusType.Gold:
                        reward = Instantiate(RewardGoldPrefab.gameObject, RewardsParent.transform);
                        break;
                    case DailyBonusType.Diamond:
                        reward = Instantiate(RewardDiamondPrefab.gameObject, RewardsParent.transform);
                        break;
                    case DailyBonusType.RandomHeroCard:
                        reward = Instantiate(RewardHeroCardPrefab.gameObject, RewardsParent.transform);
                        break;
                    case DailyBonusType.Mythril:
                        reward = Instantiate(RewardMythrilPrefab.gameObject, RewardsParent.transform);
                        break;
                    case DailyBonusType.ElementShardGold:
                    case DailyBonusType.ElementShardWood:
                    case DailyBonusType.ElementShardWater:
                    case DailyBonusType.ElementShardFire:
                    case DailyBonusType.ElementShardEarth:
                        reward = Instantiate(RewardElementShardPrefab.gameObject, RewardsParent.transform);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                // Resets the clone's local transform so it sits at the parent's origin at unit
                // scale, whatever the prefab stored.
                reward.transform.localPosition = Vector3.zero;
                reward.transform.localScale = Vector3.one;
                // Searches the clone and its children, so the DailyBonusItem component need not be
                // on the prefab root.
                var rewardItem = reward.GetComponentInChildren<DailyBonusItem>();

                rewardItem.Setup(dailyBonusInfo.Item1, dailyBonusInfo.Item2);
            }
        }

        public void ShowTick(Action onFinished)
        {
            StartCoroutine(DoShowTick(onFinished));
        }

        IEnumerator DoShowTick(Action onFinished)
        {
            ITweenHelper.ValueTo(gameObject, 0.0f, 1.0f, 0.5f, iTween.LoopType.none, iTween.EaseType.linear, (value) =>
            {
                Tick.color = new Color(1, 1, 1, value);
            });
            // The wait starts together with the tween, so onFinished fires 1.5 seconds after
            // ShowTick, about one second after a 0.5-second fade ends.
            yield return new WaitForSeconds(DelaySeconds);
            if (onFinished != null)
                onFinished();
        }
    }
}
