/*
 * Presents the daily campaign info screen: Start wires the close, enter, rewards-info and
 * full-screen touch buttons, then fills reward previews for the player's current daily campaign
 * and for each of the seven weekday campaigns. Each preview takes the last first-time loot drop of
 * a race's final level and instantiates a matching reward prefab, with the count taken from
 * DailyCampaignLootDrop. The rewards-info button shows the completion bonus panel together with a
 * full-screen touch area, and tapping that area hides both again. Entering runs the optional
 * OnEnterClicked callback before the screen removes itself.
 */
using System;
using System.Linq;
using Scripts.Client.Common;
using Scripts.Client.UI.BasicControls;
using Assets.Scripts.Client.Common.User;
using Assets.Scripts.Client.GamePlay.Configs;
using Common.Assets.Scripts.Common;
using static Common.Assets.Scripts.Common.GlobalCommon;
using SellaRo.Assets.Scripts.Client.UI.Controls.DailyBonus;
using SellaRo.Assets.Scripts.Common;
using static SellaRo.Assets.Scripts.Common.DailyBonus;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    public class DailyCampaignInfoScreen : ScreenLogic
	{
        public GameObject CompletionRewardsAnchor;
        public Button ButtonEnter;
        public Button ButtonRewardsInfo;
        public Button ButtonClose;
        public GameObject CompletionBonusPanel;
        public Button FullScreenTouchArea;

        public GameObject CompletionBonusAnchorMonday;
        public GameObject CompletionBonusAnchorTuesday;
        public GameObject CompletionBonusAnchorWednesday;
        public GameObject CompletionBonusAnchorThursday;
        public GameObject CompletionBonusAnchorFriday;
        public GameObject CompletionBonusAnchorSaturday;
        public GameObject CompletionBonusAnchorSunday;

        /// <summary>
        /// Optional hook set by the code that opens the screen. It runs before the screen is
        /// removed, and a null value is simply skipped.
        /// </summary>
        public Action OnEnterClicked;

        private void Start()
        {
            ButtonClose.onClick.AddListener(() => ScreenStack.Instance.RemoveScreen(this));
            ButtonRewardsInfo.onClick.AddListener(OnButtonRewardsInfoClicked);
            FullScreenTouchArea.onClick.AddListener(OnFullScreenTouchAreaClicked);
            ButtonEnter.onClick.AddListener(() =>
                                            {
                                                if (OnEnterClicked != null)
                                                {
                                                    OnEnterClicked();
                                                }
                                                ScreenStack.Instance.RemoveScreen(this);
                                            });

            // Read once in Start, so the top preview shows the daily campaign stored in user data
            // at the moment the screen starts.
            var dailyCampaignRace = ClientUserDataManager.Instance.UserData.DailyCampaign.Race;

            SetupCompletionBonus(CompletionRewardsAnchor, dailyCampaignRace);
            // Every weekday anchor is filled the same way as the top anchor, one per weekday race,
            // no matter which day is current.
            SetupCompletionBonus(CompletionBonusAnchorMonday, GlobalCommon.CampaignRace.DailyMonday);
            SetupCompletionBonus(CompletionBonusAnchorTuesday, GlobalCommon.CampaignRace.DailyTuesday);
            SetupCompletionBonus(CompletionBonusAnchorWednesday, GlobalCommon.CampaignRace.DailyWednesday);
            SetupCompletionBonus(CompletionBonusAnchorThursday, GlobalCommon.CampaignRace.DailyThursday);
            SetupCompletionBonus(CompletionBonusAnchorFriday, GlobalCommon.CampaignRace.DailyFriday);
            SetupCompletionBonus(CompletionBonusAnchorSaturday, GlobalCommon.CampaignRace.DailySaturday);
            SetupCompletionBonus(CompletionBonusAnchorSunday, GlobalCommon.CampaignRace.DailySunday);
        }

        /// <summary>
        /// Adds at most one reward preview under the given anchor. A race whose level count is zero
        /// or below adds nothing.
        /// </summary>
        private void SetupCompletionBonus(GameObject completionRewardsAnchor, GlobalCommon.CampaignRace dailyCampaignRace)
        {
            int levelCount = GamePlayConfigManager.Instance.GetLevelCount(dailyCampaignRace);
            if (levelCount > 0)
            {
                // Levels are looked up by number, so indexing with levelCount picks the final
                // level's config. For example, a race with 10 levels reads entry 10.
                var clientLevelConfig = GamePlayConfigManager.Instance.CampaignLevelConfigs[dailyCampaignRace][levelCount];
                // Last() throws when the final level has no first-time loot drops, so the last
                // level of every daily race shown here needs at least one.
                var lastLootDrop = clientLevelConfig.LootDropsFirstTime.Last();

                // Only the last drop is previewed. The five element shard types share the
                // ClientRewardElementShard prefab and differ only by the DailyBonusType passed to
                // Setup.
                switch (lastLootDrop.LootType)
                {
                    case GlobalCommon.LootDropType.Diamond:
                        var anchorDiamond = ResourceManager.InstantiateRectTransformPrefab("Menu", "Screens/DailyBonusScreen/ClientRewardDiamond", completionRewardsAnchor);
                        // The count comes from DailyCampaignLootDrop, using the player's current
                        // DailyCampaign and this drop's MinDropCount, and this holds for the
                        // weekday anchors of other races too.
                        anchorDiamond.GetComponent<DailyBonusItem>().Setup(DailyBonusType.Diamond, DailyCampaignLootDrop.GetLootDropCount(ClientUserDataManager.Instance.UserData.DailyCampaign, lastLootDrop.MinDropCount));
                        break;
                    case GlobalCommon.LootDropType.ElementShardGold:
                        var anchorShardGold = ResourceManager.InstantiateRectTransformPrefab("Menu", "Screens/DailyBonusScreen/ClientRewardElementShard", completionRewardsAnchor);
                        anchorShardGold.GetComponent<DailyBonusItem>().Setup(DailyBonusType.ElementShardGold, DailyCampaignLootDrop.GetLootDropCount(ClientUserDataManager.Instance.UserData.DailyCampaign, lastLootDrop.MinDropCount));
                        break;
                    case GlobalCommon.LootDropType.ElementShardWood:
                        var anchorShardWood = ResourceManager.InstantiateRectTransformPrefab("Menu", "Screens/DailyBonusScreen/ClientRewardElementShard", completionRewardsAnchor);
                        anchorShardWood.GetComponent<DailyBonusItem>().Setup(DailyBonusType.ElementShardWood, DailyCampaignLootDrop.GetLootDropCount(ClientUserDataManager.Instance.UserData.DailyCampaign, lastLootDrop.MinDropCount));
                        break;
                    case GlobalCommon.LootDropType.ElementShardWater:
                        var anchorShardWater = ResourceManager.InstantiateRectTransformPrefab("Menu", "Screens/DailyBonusScreen/ClientRewardElementShard", completionRewardsAnchor);
                        anchorShardWater.GetComponent<DailyBonusItem>().Setup(DailyBonusType.ElementShardWater, DailyCampaignLootDrop.GetLootDropCount(ClientUserDataManager.Instance.UserData.DailyCampaign, lastLootDrop.MinDropCount));
                        break;
                    case GlobalCommon.LootDropType.ElementShardFire:
                        var anchorShardFire = ResourceManager.InstantiateRectTransformPrefab("Menu", "Screens/DailyBonusScreen/ClientRewardElementShard", completionRewardsAnchor);
                        anchorShardFire.GetComponent<DailyBonusItem>().Setup(DailyBonusType.ElementShardFire, DailyCampaignLootDrop.GetLootDropCount(ClientUserDataManager.Instance.UserData.DailyCampaign, lastLootDrop.MinDropCount));
                        break;
                    case GlobalCommon.LootDropType.ElementShardEarth:
                        var anchorShardEarth = ResourceManager.InstantiateRectTransformPrefab("Menu", "Screens/DailyBonusScreen/ClientRewardElementShard", completionRewardsAnchor);
                        anchorShardEarth.GetComponent<DailyBonusItem>().Setup(DailyBonusType.ElementShardEarth, DailyCampaignLootDrop.GetLootDropCount(ClientUserDataManager.Instance.UserData.DailyCampaign, lastLootDrop.MinDropCount));
                        break;
                    case GlobalCommon.LootDropType.Mythril:
                        var anchorMythril = ResourceManager.InstantiateRectTransformPrefab("Menu", "Screens/DailyBonusScreen/ClientRewardMythril", completionRewardsAnchor);
                        anchorMythril.GetComponent<DailyBonusItem>().Setup(DailyBonusType.Mythril, DailyCampaignLootDrop.GetLootDropCount(ClientUserDataManager.Instance.UserData.DailyCampaign, lastLootDrop.MinDropCount));
                        break;
                    // Any other loot type only logs a message and leaves the anchor empty.
                    default:
                        Debug.Log("OK, the daily rift rewards are not set correctly yet.");
                        break;
                }
            }
        }

        /// <summary>
        /// Hides the panel and the touch area together, reversing OnButtonRewardsInfoClicked.
        /// </summary>
        private void OnFullScreenTouchAreaClicked()
        {
            CompletionBonusPanel.SetActive(false);
            FullScreenTouchArea.gameObject.SetActive(false);
        }

        /// <summary>
        /// The full-screen touch area is activated along with the panel, so a tap anywhere on it
        /// dismisses both.
        /// </summary>
        private void OnButtonRewardsInfoClicked()
        {
            CompletionBonusPanel.SetActive(true);
            FullScreenTouchArea.gameObject.SetActive(true);
        }
	}
}
