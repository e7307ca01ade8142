/*
 * Adds the purchased rewards to the user's data at Start, then animates them one at a time. It
 * waits for the title animation's end event and splits the rewards into atom rewards. Each shown
 * reward is placed in a slot of the layout matching the shown count, and the next one starts only
 * after the current reward animation's end event. The Home button appears once all are shown.
 * Clicking it closes the screen, then optionally opens a tutorial and refreshes the shop's hero
 * packs.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SellaRo.Assets.Scripts.Client.Audio;
using SellaRo.Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Client.Common.Helpers;
using SellaRo.Assets.Scripts.Client.UI.Controls;
using SellaRo.Assets.Scripts.Client.UI.Controls.CampaignFightEndRewards;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Client.Common.User;
using Scripts.Client.Common;
using Scripts.Client.UI.BasicControls;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    [ScreenLogic.AssetBundleAttribute("Menu")]
    public class PurchaseSuccessScreen : ScreenLogic
    {
        /// <summary>
        /// Set by the opener and read only when Home is clicked.
        /// </summary>
        [HideInInspector]
        public bool ShowTutorialBackToInventoryScreen;
        [HideInInspector]
        public bool RefreshOnlineShopPanelProductPanels;

        /// <summary>
        /// Six layout lists exist, so at most six rewards are shown even though this allows seven.
        /// </summary>
        private const int MaxDisplayRewards = 7;
        public TMP_Text Title;

        public Button HomeButton;

        private bool _titleDisplayed;
        private bool _rewardDisplayed;

        private const float WaitBetweenRewardsDuration = 0.1f;

        /// <summary>
        /// List N holds the slots for a layout that shows N rewards, so it needs at least N
        /// entries.
        /// </summary>
        public List<RectTransform> RewardsAnchorList1 = new List<RectTransform>();
        public List<RectTransform> RewardsAnchorList2 = new List<RectTransform>();
        public List<RectTransform> RewardsAnchorList3 = new List<RectTransform>();
        public List<RectTransform> RewardsAnchorList4 = new List<RectTransform>();
        public List<RectTransform> RewardsAnchorList5 = new List<RectTransform>();
        public List<RectTransform> RewardsAnchorList6 = new List<RectTransform>();
        /// <summary>
        /// Filled in Start in the order 1 to 6, so the index is the reward count minus one.
        /// </summary>
        public List<List<RectTransform>> RewardsAnchorsLists = new List<List<RectTransform>>();

        private readonly List<GameObject> _rewardObjs = new List<GameObject>();
        /// <summary>
        /// Must be set before Start, which both grants and displays these rewards.
        /// </summary>
        public List<ClientRewardBase> Rewards = new List<ClientRewardBase>();

        // Use this for initialization
        void Start()
        {
            _titleDisplayed = false;
            _rewardDisplayed = false;

            RewardsAnchorsLists.Add(RewardsAnchorList1);
            RewardsAnchorsLists.Add(RewardsAnchorList2);
            RewardsAnchorsLists.Add(RewardsAnchorList3);
            RewardsAnchorsLists.Add(RewardsAnchorList4);
            RewardsAnchorsLists.Add(RewardsAnchorList5);
            RewardsAnchorsLists.Add(RewardsAnchorList6);

            // Granting happens at once. The flow that follows is only the visual display.
            ClientUserDataManager.Instance.ObtainRewards(Rewards);
            StartCoroutine(VisualFlow(Rewards));

            HomeButton.onClick.AddListener(OnHomeButtonClicked);
            // Hidden until VisualFlow has shown every reward.
            HomeButton.gameObject.SetActive(false);
        }

        private void OnHomeButtonClicked()
        {
            HomeButton.gameObject.SetActive(false);
            ScreenStack.Instance.RemoveScreen(this);

            if (ShowTutorialBackToInventoryScreen)
            {
                TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.TutorialShop_BackToInventory, 0);
            }

            if (RefreshOnlineShopPanelProductPanels)
            {
                var onlineShopPanel = MainScreen.Instance.GetSubPanel<OnlineShopPanel>(2);
                onlineShopPanel.ShowHeroPacks(true);
            }
        }

        private IEnumerator VisualFlow(List<ClientRewardBase> rewards)
        {
            // Events at normalized time 1 (the clip's end) and at 2/3. The first releases the wait
            // below, and the second plays the title sound.
            AnimationEventHandler.RegisterAnimationEvent(Screen.Animator, "DisplayTitle", 1, OnTitleDisplayed);
            AnimationEventHandler.RegisterAnimationEvent(Screen.Animator, "DisplayTitle", 2f / 3, OnStartDisplayTitle);

            // Polls once a frame until the title's end event sets the flag.
            while (!_titleDisplayed)
            {
                yield return null;
            }

            yield return new WaitForSeconds(WaitBetweenRewardsDuration);

            // Composite rewards are flattened into atom rewards, and each atom is displayed on its
            // own.
            var atomRewards = rewards.SelectMany(r => r.GetAtomRewards()).ToList();

            // For example, 10 atom rewards give min(7, 10, 6) = 6 shown. Two atom rewards give 2.
            var displayCount = Mathf.Min(MaxDisplayRewards, atomRewards.Count, RewardsAnchorsLists.Count);

            for (int i = 0; i < displayCount; i++)
            {
                // Cleared before each reward so the wait below only ends on this reward's end
                // event.
                _rewardDisplayed = false;

                // The prefab is chosen by the reward's runtime type name under "Controls/".
                string resourceName = atomRewards[i].GetType().Name;
                // The layout is picked by the displayed count; for example 3 rewards use list 3 (index
                // 2) and its slots 0 to 2. The count is capped at the number of lists.
                var rewardObj = ResourceManager.InstantiateRectTransformPrefab("UICommon", string.Format("Controls/{0}", resourceName), RewardsAnchorsLists[displayCount - 1][i].gameObject, Vector2.zero);
                rewardObj.GetComponent<CampaignFightEndReward>().SetReward(atomRewards[i]);
                rewardObj.GetComponent<CampaignFightEndReward>().SetSortingLayer(Screen.SortingLayerName, 2);

                // Rare rewards play a different clip and also a sound at its start.
                if (atomRewards[i].IsRareReward())
                {
                    rewardObj.GetComponent<CampaignFightEndReward>().RewardAnimator.SetTrigger("ShowRareReward");
                    AnimationEventHandler.RegisterAnimationEvent(rewardObj.GetComponent<CampaignFightEndReward>().RewardAnimator, "RareRewardShow", 1, OnRewardDisplayed);
                    // The splash fires at 40/41 of the clip, just before the end event that lets
                    // the loop move on.
                    AnimationEventHandler.RegisterAnimationEvent(rewardObj.GetComponent<CampaignFightEndReward>().RewardAnimator, "RareRewardShow", 40f / 41, () => OnRewardTouchScreen(RewardsAnchorsLists[displayCount - 1][i].gameObject));
                    AnimationEventHandler.RegisterAnimationEvent(rewardObj.GetComponent<CampaignFightEndReward>().RewardAnimator, "RareRewardShow", 0, OnRareRewardStart);
                }
                else
                {
                    rewardObj.GetComponent<CampaignFightEndReward>().RewardAnimator.SetTrigger("ShowReward");
                    AnimationEventHandler.RegisterAnimationEvent(rewardObj.GetComponent<CampaignFightEndReward>().RewardAnimator, "RewardShow", 1, OnRewardDisplayed);
                    AnimationEventHandler.RegisterAnimationEvent(rewardObj.GetComponent<CampaignFightEndReward>().RewardAnimator, "RewardShow", 5f / 6, () => OnRewardTouchScreen(RewardsAnchorsLists[displayCount - 1][i].gameObject));
                }

                _rewardObjs.Add(rewardObj);

                // The next reward starts only after this one's end event and the short pause.
                while (!_rewardDisplayed)
                {
                    yield return null;
                }

                yield return new WaitForSeconds(WaitBetweenRewardsDuration);
            }

            HomeButton.gameObject.SetActive(true);
        }

        private void OnStartDisplayTitle()
        {
            SFXPlayer.Instance.PlayOneShot(SFXPlayer.SfxGroup.UI, "HeroLevelUp");
        }

        private void OnTitleDisplayed()
        {
            _titleDisplayed = true;
        }

        public void OnRewardDisplayed()
        {
            _rewardDisplayed = true;
        }

        /// <summary>
        /// Plays a sound and spawns a splash at the slot. Sorting order 1 sits below the reward set
        /// to order 2 on the same layer.
        /// </summary>
        private void OnRewardTouchScreen(GameObject rewardAnchor)
        {
            SFXPlayer.Instance.PlayOneShot(SFXPlayer.SfxGroup.UI, "ItemRewarded");
            GameObject fieldSplash = ResourceManager.InstantiatePrefab("UICommon", "Particles/GoldSplash", rewardAnchor);
            SetParticleSystemRendererSortingLayer sortingLayer = fieldSplash.AddComponent<SetParticleSystemRendererSortingLayer>();
            sortingLayer.SortingLayerName = Screen.SortingLayerName;
            sortingLayer.SortingOrder = 1;
        }

        private void OnRareRewardStart()
        {
            SFXPlayer.Instance.PlayOneShot(SFXPlayer.SfxGroup.UI, "HeroLevelUp");
        }
    }
}
