/*
 * Shows the details of one daily-campaign level and starts a fight for it. Start builds the view
 * in a fixed order (title, monster cards, first-time reward icons) from the Race and LevelOrder
 * fields, so the caller must set both before Start runs. The class is also the comparer used to
 * sort monsters: non-bosses come before bosses, then lower Tier and HeroLevel come first. Pressing
 * Fight checks stamina and sends a join request. On success the static OnJoinFightSuccess records
 * the fight in GamePlayContext and loads the level scene.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.Common.User;
using Assets.Scripts.Client.GamePlay.Configs;
using Common.Assets.Scripts.Common;
using static Common.Assets.Scripts.Common.GlobalCommon;
using Common.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Client.GamePlay;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.UI.Controls;
using SellaRo.Assets.Scripts.Client.UI.Controls.DailyBonus;
using SellaRo.Assets.Scripts.Common;
using static SellaRo.Assets.Scripts.Common.DailyBonus;
using SellaRo.Assets.Scripts.Common.PlayerStats;
using SellaRo.Assets.Scripts.Common.User;
using Scripts.Client.Common;
using Scripts.Client.GamePlay;
using Scripts.Client.UI.BasicControls;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    public class DailyCampaignLevelDetailsScreen : ScreenLogic, IEqualityComparer<LevelMonsterData>, IComparer<LevelMonsterData>
    {
        /// <summary>
        /// Cap on the number of monster cards. Only non-boss entries are trimmed to meet it, so a
        /// level with more than four distinct boss occupations still shows them all.
        /// </summary>
        private const int MaxDisplayMonster = 4;
        /// <summary>
        /// Races at or above this value get a title with only the level number; lower races get a
        /// "race-level" title.
        /// </summary>
        private const int FirstDailyDungeonRace = 100;
        /// <summary>
        /// Races at or above this value never set CampaignPanel.PlayedOldLevel to true when a fight
        /// starts.
        /// </summary>
        private const int FirstChallengeRace = 104;

        /// <summary>
        /// Set by the code that opens this screen. Start reads it, so it must be assigned before
        /// Start runs.
        /// </summary>
        [HideInInspector]
        public CampaignRace Race;

        [HideInInspector]
        public int LevelOrder;

        public Button ButtonFight;
        public Button ButtonCancel;

        public TMP_Text Title;
        public GameObject MonstersParent;
        public CampaignMonsterHeroCard MonsterHeroCardPrefab;
        public GameObject RewardsParent;
        
        private void Start()
        {
            ButtonFight.onClick.AddListener(OnFightClicked);
            ButtonCancel.onClick.AddListener(OnCancelClicked);

            SetupTitleAndDescription(Race, LevelOrder);
            SetupMonsters(Race, LevelOrder);
            SetupRewards(Race, LevelOrder);
        }

        /// <summary>
        /// Adds one reward icon under RewardsParent for each first-time loot drop of the level.
        /// Each icon's count comes from DailyCampaignLootDrop.GetLootDropCount, using the user's
        /// daily campaign data and the drop's MinDropCount. Types not listed in the switch add no
        /// icon and only write a log line.
        /// </summary>
        private void SetupRewards(CampaignRace race, int levelOrder)
        {
            var lootDrops = GamePlayConfigManager.Instance.CampaignLevelConfigs[race][levelOrder].LootDropsFirstTime;
            
            foreach (var lootDrop in lootDrops)
            {
                switch (lootDrop.LootType)
                {
                    case GlobalCommon.LootDropType.Gold:
                        var goldObj = ResourceManager.InstantiateRectTransformPrefab("Menu",
                            "Screens/DailyBonusScreen/ClientRewardGold", RewardsParent, Vector2.zero);
                        goldObj.GetComponent<DailyBonusItem>().Setup(DailyBonusType.Gold, DailyCampaignLootDrop.GetLootDropCount(ClientUserDataManager.Instance.UserData.DailyCampaign, lootDrop.MinDropCount));
                            break;
                    // All five hero-card drop types share one prefab and are shown as
                    // DailyBonusType.RandomHeroCard, so a fixed hero card looks the same as a
                    // random one here.
                    case GlobalCommon.LootDropType.FixedHeroCard:
                    case GlobalCommon.LootDropType.RandomOwnedHeroCard:
                    case GlobalCommon.LootDropType.RandomHeroCard:
                    case GlobalCommon.LootDropType.RandomAreaHeroCard:
				    case GlobalCommon.LootDropType.RandomNewHeroCard:
                            var heroObj = ResourceManager.InstantiateRectTransformPrefab("Menu",
                                "Screens/DailyBonusScreen/ClientRewardHeroCard", RewardsParent, Vector2.zero);
                            heroObj.GetComponent<DailyBonusItem>().Setup(DailyBonusType.RandomHeroCard, DailyCampaignLootDrop.GetLootDropCount(ClientUserDataManager.Instance.UserData.DailyCampaign, lootDrop.MinDropCount));
                            break;
                    case GlobalCommon.LootDropType.Diamond:
                        var diamondObj = ResourceManager.InstantiateRectTransformPrefab("Menu",
                            "Screens/DailyBonusScreen/ClientRewardDiamond", RewardsParent, Vector2.zero);
                        diamondObj.GetComponent<DailyBonusItem>().Setup(DailyBonusType.Diamond, DailyCampaignLootDrop.GetLootDropCount(ClientUserDataManager.Instance.UserData.DailyCampaign, lootDrop.MinDropCount));
                        break;
                    // The five element-shard types load the same prefab. Only the DailyBonusType
                    // passed to Setup tells them apart.
                    case GlobalCommon.LootDropType.ElementShardGold:
                        var shardGoldObj = ResourceManager.InstantiateRectTransformPrefab("Menu",
                            "Screens/DailyBonusScreen/ClientRewardElementShard", RewardsParent, Vector2.zero);
                        shardGoldObj.GetComponent<DailyBonusItem>().Setup(DailyBonusType.ElementShardGold, DailyCampaignLootDrop.GetLootDropCount(ClientUserDataManager.Instance.UserData.DailyCampaign, lootDrop.MinDropCount));
                        break;
                    case GlobalCommon.LootDropType.ElementShardWood:
                        var shardWoodObj = ResourceManager.InstantiateRectTransformPrefab("Menu",
                            "Screens/DailyBonusScreen/ClientRewardElementShard", RewardsParent, Vector2.zero);
                        shardWoodObj.GetComponent<DailyBonusItem>().Setup(DailyBonusType.ElementShardWood, DailyCampaignLootDrop.GetLootDropCount(ClientUserDataManager.Instance.UserData.DailyCampaign, lootDrop.MinDropCount));
                        break;
                    case GlobalCommon.LootDropType.ElementShardWater:
                        var shardWaterObj = ResourceManager.InstantiateRectTransformPrefab("Menu",
                            "Screens/DailyBonusScreen/ClientRewardElementShard", RewardsParent, Vector2.zero);
                        shardWaterObj.GetComponent<DailyBonusItem>().Setup(DailyBonusType.ElementShardWater, DailyCampaignLootDrop.GetLootDropCount(ClientUserDataManager.Instance.UserData.DailyCampaign, lootDrop.MinDropCount));
                        break;
                    case GlobalCommon.LootDropType.ElementShardFire:
                        var shardFireObj = ResourceManager.InstantiateRectTransformPrefab("Menu",
                            "Screens/DailyBonusScreen/ClientRewardElementShard", RewardsParent, Vector2.zero);
                        shardFireObj.GetComponent<DailyBonusItem>().Setup(DailyBonusType.ElementShardFire, DailyCampaignLootDrop.GetLootDropCount(ClientUserDataManager.Instance.UserData.DailyCampaign, lootDrop.MinDropCount));
                        break;
                    case GlobalCommon.LootDropType.ElementShardEarth:
                        var shardEarthObj = ResourceManager.InstantiateRectTransformPrefab("Menu",
                            "Screens/DailyBonusScreen/ClientRewardElementShard", RewardsParent, Vector2.zero);
                        shardEarthObj.GetComponent<DailyBonusItem>().Setup(DailyBonusType.ElementShardEarth, DailyCampaignLootDrop.GetLootDropCount(ClientUserDataManager.Instance.UserData.DailyCampaign, lootDrop.MinDropCount));
                        break;
                    case GlobalCommon.LootDropType.Mythril:
						var mythrilObj = ResourceManager.InstantiateRectTransformPrefab("Menu",
							"Screens/DailyBonusScreen/ClientRewardMythril", RewardsParent, Vector2.zero);
						mythrilObj.GetComponent<DailyBonusItem>().Setup(DailyBonusType.Mythril, DailyCampaignLootDrop.GetLootDropCount(ClientUserDataManager.Instance.UserData.DailyCampaign, lootDrop.MinDropCount));
						break;


					default:
                        UnityEngine.Debug.Log("OK, the daily rift rewards are not set correctly yet.");
                        break;
                }
            }

        }

        /// <summary>
        /// Collects every monster of every wave, keeps the strongest entry per occupation, and
        /// orders the result weakest first. It then trims weak non-bosses and creates one card per
        /// remaining entry.
        /// </summary>
        private void SetupMonsters(CampaignRace race, int levelOrder)
        {
            var monsterConfigs = new List<LevelMonsterData>();
            var waveCount = GamePlayConfigManager.Instance.GetWaveCount(race, levelOrder);

            // Wave indices are 1-based and include waveCount itself.
            for (var waveIndex = 1; waveIndex <= waveCount; waveIndex++)
            {
                var frontRowMonsters = GamePlayConfigManager.Instance.GetLevelMonsterConfigs(race, levelOrder, waveIndex, true);
                var frontRowMonsterCount = frontRowMonsters.Count;
                var backRowMonsters = GamePlayConfigManager.Instance.GetLevelMonsterConfigs(race, levelOrder, waveIndex, false);

                // The adjusted stats depend on the monster's slot index j. Front-row monsters take
                // slots 0 to frontRowMonsterCount-1.
                monsterConfigs.AddRange(frontRowMonsters.Select(
                    (t, j) => CampaignAIPlayer.AdjustMonsterDataForDailyCampaign(t, ClientUserDataManager.Instance.UserData.DailyCampaign, Race, levelOrder, waveIndex, j)).ToList());

                // Back-row slots continue after the front row. With 3 front and 2 back monsters,
                // the back row uses slots 3 and 4.
                monsterConfigs.AddRange(backRowMonsters.Select((t, j) => CampaignAIPlayer.AdjustMonsterDataForDailyCampaign(t, ClientUserDataManager.Instance.UserData.DailyCampaign, Race, levelOrder, waveIndex, j + frontRowMonsterCount)));
            }

            var monsterConfigsDistinct = new List<LevelMonsterData>();
            
            // Use distinct itself seems won't work
            var ocNames = monsterConfigs.Select(lm => lm.OccupationName).Distinct().ToList();
            // Groups entries by OccupationName. Sorting each group with Compare and taking Last
            // keeps its strongest entry: a boss if there is one, otherwise the one with the
            // highest Tier, then the highest HeroLevel.
            foreach (var ocName in ocNames)
            {
                var heroConfigs = monsterConfigs.Where(lm => lm.OccupationName == ocName).ToList();
                heroConfigs.Sort(this);
                monsterConfigsDistinct.Add(heroConfigs.Last());
            }

            monsterConfigs = monsterConfigsDistinct;

            // Ascending order puts non-bosses first, weakest at the front, so FirstOrDefault in
            // the loop below always finds the weakest remaining non-boss.
            monsterConfigs.Sort(this);

            // Remove low rankers
            if (monsterConfigs.Count > MaxDisplayMonster)
            {
                // Number of entries to drop. With 6 distinct monsters and a cap of 4, two removals
                // are tried.
                var count = monsterConfigs.Count - MaxDisplayMonster;
                for (var i = 0; i < count; ++i)
                {
                    var weakestMonster = monsterConfigs.FirstOrDefault(m => !m.IsBoss);
                    // Only bosses remain, so no more entries can be removed and the list may stay
                    // above the cap.
                    if (weakestMonster == null)
                    {
                        break;
                    }
                    monsterConfigs.Remove(weakestMonster);
                }
            }
            
            foreach (var monsterData in monsterConfigs)
            {
                var monsterObj = Instantiate(MonsterHeroCardPrefab.gameObject, Vector3.zero, Quaternion.identity,
                    MonstersParent.transform);
                // Resets the local position after parenting, so the card sits at the origin of
                // MonstersParent.
                monsterObj.transform.localPosition = Vector3.zero;
                monsterObj.GetComponent<CampaignMonsterHeroCard>().SetMonsterData(monsterData);
            }
        }

        /// <summary>
        /// For race 0 and level 5 this gives the localized "Level" text followed by "1-5". For a
        /// race of 100 or more with level 3 it gives only "Level" and "3".
        /// </summary>
        private void SetupTitleAndDescription(CampaignRace race, int levelOrder)
        {
            if ((int)race >= FirstDailyDungeonRace)
            {
                Title.text =
                    string.Format("{0} {1}",
                        SmartLocalization.LanguageManager.Instance.GetTextValue("UI.Common.Level"),
                        levelOrder);
            }
            else
            {
                Title.text =
                    string.Format("{0} {1}-{2}",
                        SmartLocalization.LanguageManager.Instance.GetTextValue("UI.Common.Level"),
                        ((int)race + 1),
                        levelOrder);
            }
        }

        private void OnCancelClicked()
        {
            ScreenStack.Instance.RemoveScreen(this);
        }

        /// <summary>
        /// With zero or negative stamina, shows a popup with a shop button and returns without
        /// sending the join request.
        /// </summary>
        private void OnFightClicked()
        {
            if (ClientUserDataManager.Instance.UserData.CurrentStamina <= 0)
            {
                ScreenStack.Instance.PopupExtraButton(
                    "You don't have enough stamina to start the battle", "OK", "Go To Shop",
                    null, OnGoToShopClicked, null);
                return;
            }

            StartFight();
        }

        /// <summary>
        /// Closes this screen, turns on the resources toggle of main-screen sub-panel 2, then
        /// focuses that panel.
        /// </summary>
        private void OnGoToShopClicked()
        {
            ScreenStack.Instance.RemoveScreen(this);
            MainScreen.Instance.GetSubPanel<OnlineShopPanel>(2)
                .ResourcesToggle.isOn = true;
            MainScreen.Instance.FocusOnSubPanel(2);
        }

        /// <summary>
        /// Sends the join request with the equipped hero set and shows a loading circle tied to
        /// that request. It records right away, before any response arrives, whether the level
        /// differs from the user's current campaign position.
        /// </summary>
        private void StartFight()
        {
            var equippedSetIndex = ClientUserDataManager.Instance.UserData.EquippedSetIndex;

            Dictionary<int, UserHeroData> heroIntDataIdMap;
            Dictionary<int, UserHeroData> elementHeroIntDataIdMap;
            // Both maps are filled from the equipped set and sent with the request.
            ClientUserDataManager.Instance.UserData.GetHeroesMapBySetIndex(equippedSetIndex, out heroIntDataIdMap,
                out elementHeroIntDataIdMap);

            var action = OnlineUserDataAdapter.JoinCampaignFight(Race, LevelOrder,
                equippedSetIndex, heroIntDataIdMap, elementHeroIntDataIdMap, response => OnJoinFightSuccess(response, Race, LevelOrder), error => OnJoinFightFailed(this, error),
                OnNetworkError);

            LoadingCircle.Create("Menu", "Common/Controls/LoadingCircle", action);

            // Set Played Old Level to true if not a challenge, and played race or level order is different from current level
            if ((int)Race < FirstChallengeRace && (Race != ClientUserDataManager.Instance.UserData.Campaign.Race || LevelOrder != ClientUserDataManager.Instance.UserData.Campaign.LevelOrder))
            {
                CampaignPanel.PlayedOldLevel = true;
                CampaignPanel.PlayedRace = Race;
                CampaignPanel.PlayedLevelOrder = LevelOrder;
            }
            else
            {
                CampaignPanel.PlayedOldLevel = false;
            }
        }

        /// <summary>
        /// Static so other screens can reuse it. It shows the server error in a popup that has only
        /// an OK button.
        /// </summary>
        public static void OnJoinFightFailed(MonoBehaviour behaviour, string error)
        {
            ScreenStack.Instance.PopupNoCloseButton(error, "OK");
        }

        /// <summary>
        /// Static and given race and levelOrder explicitly, so it depends on no screen instance. It
        /// deducts stamina, resets the last game stats, and stores the fight id, level and
        /// shard-drop data in GamePlayContext before loading the scene.
        /// </summary>
        public static void OnJoinFightSuccess(JoinCampaignFightMessage.ResponseData response, CampaignRace race, int levelOrder)
        {
            AnalyticsEventHelper.LevelStart(race, levelOrder, true, AnalyticsEventHelper.GetFormationType(ClientUserDataManager.Instance.UserData.EquippedSetIndex));

            UserStaminaManager.Instance.DedecutStamina();

            PlayerStatsManager.Instance.LastGameStats.Reset();
            GamePlayContext.CurrentFightId = response.FightId;
            GamePlayContext.CurrentFightRace = race;
            GamePlayContext.CurrentFightLevelOrder = levelOrder;
            GamePlayContext.ElementShardDrops = response.MonsterElementShardDrops;
            GamePlayContext.ElementShardElement = response.ElementShardElement;
            var sceneName = GamePlayConfigManager.Instance.CampaignLevelConfigs[race][levelOrder].SceneName;
            // Old levels don't have this field
            sceneName = string.IsNullOrEmpty(sceneName) ? "GamePlay" : sceneName;

            // A CampaignPanel.SceneName of "Use Level Scene" means the level's configured scene is
            // used. Any other value replaces it for every level.
            var realSceneName = CampaignPanel.SceneName == "Use Level Scene" ? sceneName : CampaignPanel.SceneName;
            var levelBundlePath = "Levels/" + realSceneName;
            var levelName = realSceneName;
            var postLoadingAction = "LoadingScene";
            var preloadBundles = new List<string>() { "Menu" };
            var nextScreens = new List<string>() { "GamePlay", "InGameHUD" };

            // Level transitions
            LevelTransition.LoadLevelFromBundle(
                levelBundlePath,
                levelName, postLoadingAction, preloadBundles, nextScreens, 3000);
        }

        private void OnNetworkError(string error, string errorDetails)
        {
            NetworkProblemIcon.Create("Menu", "Common/Controls/NetworkProblemIcon");
        }

        /// <summary>
        /// Two monster entries count as equal when their OccupationName matches. GetHashCode below
        /// hashes the same field to stay consistent with this.
        /// </summary>
        public bool Equals(LevelMonsterData x, LevelMonsterData y)
        {
            return x.OccupationName == y.OccupationName;
        }

        public int GetHashCode(LevelMonsterData monsterData)
        {
            return monsterData.OccupationName.GetHashCode();
        }

        /// <summary>
        /// Orders entries weakest first. Any non-boss comes before any boss. Within the same boss
        /// status, a lower Tier comes first, then a lower HeroLevel. Example: a non-boss of tier 3
        /// sorts before a boss of tier 1.
        /// </summary>
        public int Compare(LevelMonsterData x, LevelMonsterData y)
        {
            if (x.IsBoss)
            {
                if (!y.IsBoss)
                {
                    return 1;
                }
                if (x.Tier != y.Tier)
                {
                    return x.Tier - y.Tier;
                }
                return x.HeroLevel - y.HeroLevel;
            }
            if (y.IsBoss)
            {
                return -1;
            }
            if (x.Tier != y.Tier)
            {
                return x.Tier - y.Tier;
            }
            return x.HeroLevel - y.HeroLevel;
        }
    }
}
