/*
 * Shows the details of one campaign level before a battle: its title, the stars the user has
 * earned, a trimmed set of monster cards and the possible rewards, and then starts the fight. Race
 * and LevelOrder are read once in Start, so the code that opens the screen must set them before
 * Start runs. A fight click checks stamina and may play a before-battle dialogue, and then
 * StartFight sends a join request. On success the static OnJoinFightSuccess deducts stamina,
 * records the fight context and loads the level scene. The class is also its own equality comparer
 * and sorter for LevelMonsterData, which it uses to keep one monster per occupation and to order
 * them with bosses last.
 */
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.Common.User;
using Assets.Scripts.Client.GamePlay.Configs;
using static Common.Assets.Scripts.Common.GlobalCommon;
using SellaRo.Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Client.GamePlay;
using SellaRo.Assets.Scripts.Client.GamePlay.Configs;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.UI.Controls;
using SellaRo.Assets.Scripts.Client.UI.Controls.DailyBonus;
using SellaRo.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.PlayerStats;
using SellaRo.Assets.Scripts.Common.User;
using Scripts.Client.Common;
using Scripts.Client.GamePlay;
using Scripts.Client.UI.BasicControls;
using SmartLocalization;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    public class CampaignLevelDetailsScreen : ScreenLogic, IEqualityComparer<LevelMonsterData>, IComparer<LevelMonsterData>
    {
        /// <summary>
        /// Upper limit on monster cards. Trimming removes non-bosses from the front of the
        /// ascending sort, so the weakest non-bosses go first and bosses are kept.
        /// </summary>
        private const int MaxDisplayMonster = 4;

        /// <summary>
        /// Hidden from the inspector because it is set in code. Start reads it only once, so
        /// changing it later does not refresh the screen.
        /// </summary>
        [HideInInspector]
        public CampaignRace Race;
        [HideInInspector]
        public int LevelOrder;

        public Button ButtonFight;
        public Button ButtonCancel;

        public TMP_Text Title;

        public Button ButtonInfo;

        /// <summary>
        /// Star i is shown only when i is less than the earned count. A count of 2 shows the first
        /// two stars, and any count at or above the list size shows them all.
        /// </summary>
        public List<Image> Stars = new List<Image>();

        public GameObject MonstersParent;

        public GameObject InfoPanel;

        /// <summary>
        /// This area is active only while the info panel is open, so a tap anywhere on it closes
        /// the panel.
        /// </summary>
        public Button FullScreenTouchArea;

        public CampaignMonsterHeroCard MonsterHeroCardPrefab;

        public GameObject RewardsParent;

        private void Start()
        {
            // Starts hidden so that taps reach the buttons until the info panel is opened.
            FullScreenTouchArea.gameObject.SetActive(false);

            ButtonFight.onClick.AddListener(OnFightClicked);
            ButtonCancel.onClick.AddListener(OnCancelClicked);
            ButtonInfo.onClick.AddListener(OnInfoClicked);
            FullScreenTouchArea.onClick.AddListener(ExitInfoPanel);

            // All four setups build their content once from the same Race and LevelOrder.
            SetupTitleAndDescription(Race, LevelOrder);
            SetupStars(Race, LevelOrder);
            SetupMonsters(Race, LevelOrder);
            SetupRewards(Race, LevelOrder);
        }

        private void SetupStars(CampaignRace race, int levelOrder)
        {
            // If the race or the level is missing from StarCountMap, the count stays 0 and every
            // star is hidden.
            int starCount = 0;
            UserCampaignData campaignData = ClientUserDataManager.Instance.UserData.Campaign;
            if (campaignData.StarCountMap.ContainsKey(race) && campaignData.StarCountMap[race].ContainsKey(levelOrder))
            {
                starCount = campaignData.StarCountMap[race][levelOrder];
            }

            for (int i = 0; i < Stars.Count; i++)
            {
                Stars[i].gameObject.SetActive(i < starCount);
            }
        }

        private void SetupMonsters(CampaignRace race, int levelOrder)
		{
            List<LevelMonsterData> monsterDatas = new List<LevelMonsterData>();
            // The check depends on enum order: every race value from DailyMonday upward takes the
            // daily path.
            if (race >= CampaignRace.DailyMonday)
            {
                // Each wave's front row and back row are adjusted with a slot index. Front-row
                // monsters use j, and back-row monsters use j plus the front-row count, so with 3
                // front monsters the first back monster gets slot 3.
                int waveCount = GamePlayConfigManager.Instance.GetWaveCount(race, levelOrder);
                for (int waveIndex = 0; waveIndex < waveCount; waveIndex++)
                {
                    List<LevelMonsterData> frontRowMonsters = GamePlayConfigManager.Instance.GetLevelMonsterConfigs(race, levelOrder, waveIndex, true);
                    int frontRowMonsterCount = frontRowMonsters.Count;
                    List<LevelMonsterData> backRowMonsters = GamePlayConfigManager.Instance.GetLevelMonsterConfigs(race, levelOrder, waveIndex, false);

                    monsterDatas.AddRange(frontRowMonsters.Select((t, j) => CampaignAIPlayer.AdjustMonsterDataForDailyCampaign(t, 
                        ClientUserDataManager.Instance.UserData.DailyCampaign, Race, levelOrder, waveIndex, j)).ToList());
                    monsterDatas.AddRange(backRowMonsters.Select((t, j) => CampaignAIPlayer.AdjustMonsterDataForDailyCampaign(t, 
                        ClientUserDataManager.Instance.UserData.DailyCampaign, Race, levelOrder, waveIndex, j + frontRowMonsterCount)));
                }
                
                // Keeps one monster per occupation: the last one after sorting with Compare. That
                // is a boss if there is one, otherwise the highest tier and then the highest hero
                // level.
                List<LevelMonsterData> newMonsterDatas = new List<LevelMonsterData>();
                List<string> ocNames = monsterDatas.Select(lm => lm.OccupationName).Distinct().ToList();
                foreach (string ocName in ocNames)
                {
                    List<LevelMonsterData> monstersPerOc = monsterDatas.Where(lm => lm.OccupationName == ocName).ToList();
                    monstersPerOc.Sort(this);

                    newMonsterDatas.Add(monstersPerOc.Last());
                }

                monsterDatas = newMonsterDatas;
                // Sorts the kept monsters again so the cards run in ascending order with bosses at
                // the end.
                monsterDatas.Sort(this);
            }
            else
            {
                // Non-daily path: the waves are flattened, and Distinct with this comparer keeps
                // the first monster of each occupation in wave order before sorting.
                monsterDatas = GamePlayConfigManager.Instance.LevelMonsterConfigs[race][levelOrder].SelectMany(wave => wave).Distinct(this).ToList();
                monsterDatas.Sort(this);
            }

            // Example: 6 monsters including 1 boss gives trimCount 2, and the first two non-bosses
            // are removed. If only bosses remain, the loop stops early and more than 4 cards can
            // be shown.
            if (monsterDatas.Count > MaxDisplayMonster)
            {
                int trimCount = monsterDatas.Count - MaxDisplayMonster;
                for (int i = 0; i < trimCount; i++)
                {
                    LevelMonsterData monsterData = monsterDatas.FirstOrDefault(m => !m.IsBoss);
                    if (monsterData == null)
                    {
                        break;
                    }
                    monsterDatas.Remove(monsterData);
                }
            }

            foreach (LevelMonsterData monsterData in monsterDatas)
			{
                // Each card goes under MonstersParent at its local origin, in the order of the
                // sorted list.
                GameObject monsterHeroCardObject = Instantiate(MonsterHeroCardPrefab.gameObject, Vector3.zero, Quaternion.identity, MonstersParent.transform);
                monsterHeroCardObject.transform.localPosition = Vector3.zero;
                monsterHeroCardObject.GetComponent<CampaignMonsterHeroCard>().SetMonsterData(monsterData);
			}
        }

        private void SetupRewards(CampaignRace race, int levelOrder)
        {
            // The loot list, shard rate and shard element all come from the same level config
            // entry.
            List<LootDropItemData> afterwards = GamePlayConfigManager.Instance.CampaignLevelConfigs[race][levelOrder].LootDropsAfterwards;
            short rate = GamePlayConfigManager.Instance.CampaignLevelConfigs[race][levelOrder].ElementShardDropRateOf10000;
            GemElement element = GamePlayConfigManager.Instance.CampaignLevelConfigs[race][levelOrder].ElementShardDropElement;
            // Each loot type is shown at most once, however many entries of that type the list
            // holds.
            if (afterwards.Any(ri => ri.LootType == LootDropType.Gold))
            {
                GameObject goldObject = ResourceManager.InstantiateRectTransformPrefab("Menu", "Screens/DailyBonusScreen/ClientRewardGold", RewardsParent, Vector2.zero);
                // The gold amount comes from GetLootDropCount with the daily campaign data and
                // index 0. The element shard cards below use the same call.
                goldObject.GetComponent<DailyBonusItem>().Setup(Assets.Scripts.Common.DailyBonus.DailyBonusType.Gold, DailyCampaignLootDrop.GetLootDropCount(ClientUserDataManager.Instance.UserData.DailyCampaign, 0));
            }
            if (afterwards.Any(ri => ri.LootType == LootDropType.RandomOwnedHeroCard))
            {
                GameObject heroCardObject = ResourceManager.InstantiateRectTransformPrefab("Menu", "Screens/DailyBonusScreen/ClientRewardHeroCard", RewardsParent, Vector2.zero);
                heroCardObject.GetComponent<DailyBonusItemHeroCard>().SetupOwnedHeroCard();
            }
            if (afterwards.Any(ri => ri.LootType == LootDropType.RandomNewHeroCard))
            {
                GameObject heroCardObject = ResourceManager.InstantiateRectTransformPrefab("Menu", "Screens/DailyBonusScreen/ClientRewardHeroCard", RewardsParent, Vector2.zero);
                heroCardObject.GetComponent<DailyBonusItemHeroCard>().SetupNewHeroCard();
            }
            // A shard card appears only when the rate is positive and the element is not Void. An
            // element outside the five cases leaves the card created but without Setup.
            if (rate > 0 && element != GemElement.Void)
            {
                GameObject elementObject = ResourceManager.InstantiateRectTransformPrefab("Menu", "Screens/DailyBonusScreen/ClientRewardElementShard", RewardsParent, Vector2.zero);
                switch (element)
                {
                    case GemElement.Gold:
                        elementObject.GetComponent<DailyBonusItem>().Setup(Assets.Scripts.Common.DailyBonus.DailyBonusType.ElementShardGold, DailyCampaignLootDrop.GetLootDropCount(ClientUserDataManager.Instance.UserData.DailyCampaign, 0));
                        break;
                    case GemElement.Wood:
                        elementObject.GetComponent<DailyBonusItem>().Setup(Assets.Scripts.Common.DailyBonus.DailyBonusType.ElementShardWood, DailyCampaignLootDrop.GetLootDropCount(ClientUserDataManager.Instance.UserData.DailyCampaign, 0));
                        break;
                    case GemElement.Water:
                        elementObject.GetComponent<DailyBonusItem>().Setup(Assets.Scripts.Common.DailyBonus.DailyBonusType.ElementShardWater, DailyCampaignLootDrop.GetLootDropCount(ClientUserDataManager.Instance.UserData.DailyCampaign, 0));
                        break;
                    case GemElement.Fire:
                        elementObject.GetComponent<DailyBonusItem>().Setup(Assets.Scripts.Common.DailyBonus.DailyBonusType.ElementShardFire, DailyCampaignLootDrop.GetLootDropCount(ClientUserDataManager.Instance.UserData.DailyCampaign, 0));
                        break;
                    case GemElement.Earth:
                        elementObject.GetComponent<DailyBonusItem>().Setup(Assets.Scripts.Common.DailyBonus.DailyBonusType.ElementShardEarth, DailyCampaignLootDrop.GetLootDropCount(ClientUserDataManager.Instance.UserData.DailyCampaign, 0));
                        break;
                    default:
                        break;
                }
            }
        }

        private void SetupTitleAndDescription(CampaignRace race, int levelOrder)
        {
            // Daily levels are titled "Level N". Other races show a 1-based race number, so race
            // value 0 and level 3 give "Level 1-3".
            if (race >= CampaignRace.DailyMonday)
            {
                Title.text = string.Format("{0} {1}", LanguageManager.Instance.GetTextValue("UI.Common.Level"), levelOrder);
            }
            else
            {
                Title.text = string.Format("{0} {1}-{2}", LanguageManager.Instance.GetTextValue("UI.Common.Level"), (int)race + 1, levelOrder);
            }
        }

        private void OnCancelClicked()
        {
            // Closing the screen leaves the user on the screen beneath it.
            ScreenStack.Instance.RemoveScreen(this);
        }

        private void OnInfoClicked()
        {
            // Shown together with the touch area, and ExitInfoPanel hides both again.
            InfoPanel.SetActive(true);
            FullScreenTouchArea.gameObject.SetActive(true);
        }

        private void ExitInfoPanel()
        {
            InfoPanel.SetActive(false);
            FullScreenTouchArea.gameObject.SetActive(false);
        }

        private void OnFightClicked()
        {
            // A stamina of zero or less stops the fight. The popup's second button leads to the
            // shop.
            if (ClientUserDataManager.Instance.UserData.CurrentStamina <= 0)
            {
                ScreenStack.Instance.PopupExtraButton("You don't have enough stamina to start the battle", "OK", "Go To Shop", null, OnGoToShopClicked);
                return;
            }

            UserCampaignData userCampaignData = ClientUserDataManager.Instance.UserData.Campaign;
            // The dialogue plays only when this level is the user's current campaign position. The
            // handler is subscribed before BeginDialogue so that the end of the dialogue triggers
            // StartFight.
            if (userCampaignData.Race == Race && userCampaignData.LevelOrder == LevelOrder)
            {
                DialogueManager.Instance.DialogueFinishedHandler += OnDialogueFinished;
                DialogueManager.Instance.BeginDialogue(DialogueManager.GetDialogueName(Race, LevelOrder, DialogueManager.DialogueType.BeforeBattle));
            }
            else
            {
                StartFight();
            }
        }

        private void OnGoToShopClicked()
        {
            ScreenStack.Instance.RemoveScreen(this);
            // Sub-panel 2 is fetched as the shop panel, and its resources tab is selected before
            // that panel is focused.
            MainScreen.Instance.GetSubPanel<OnlineShopPanel>(2).ResourcesToggle.isOn = true;
            MainScreen.Instance.FocusOnSubPanel(2);
        }

        private void OnDialogueFinished()
        {
            // Unsubscribes first so a later dialogue does not start another fight.
            DialogueManager.Instance.DialogueFinishedHandler -= OnDialogueFinished;

            StartFight();
        }

        private void StartFight()
        {
            // The equipped formation set is split into front-row and back-row hero maps, which are
            // sent with the join request.
            int setIndex = ClientUserDataManager.Instance.UserData.EquippedSetIndex;
            Dictionary<int, UserHeroData> heroesMapInBackRow, heroesMapInFrontRow;
            ClientUserDataManager.Instance.UserData.GetHeroesMapBySetIndex(setIndex, out heroesMapInFrontRow, out heroesMapInBackRow);
            // The success callback passes this screen's Race and LevelOrder to the static handler.
            PendingAction pendingAction = OnlineUserDataAdapter.JoinCampaignFight(Race, LevelOrder, setIndex, heroesMapInFrontRow, heroesMapInBackRow,
                response =>
                {
                    OnJoinFightSuccess(response, Race, LevelOrder);
                },
                error =>
                {
                    OnJoinFightFailed(this, error);
                }, OnNetworkError);
            // The loading circle is tied to the pending request.
            LoadingCircle.Create("Menu", "Common/Controls/LoadingCircle", pendingAction);

            // Marks whether an already-cleared level was replayed, so CampaignPanel knows which
            // level to return to. Levels in races from DailyMonday onward are never treated
            // as replays.
            if (Race >= CampaignRace.DailyMonday || Race == ClientUserDataManager.Instance.UserData.Campaign.Race && LevelOrder == ClientUserDataManager.Instance.UserData.Campaign.LevelOrder)
            {
                CampaignPanel.PlayedOldLevel = false;
            }
            else
            {
                CampaignPanel.PlayedOldLevel = true;
                CampaignPanel.PlayedRace = Race;
                CampaignPanel.PlayedLevelOrder = LevelOrder;
            }
			
        }

        /// <summary>
        /// Static so other callers can reuse it. It shows the server error in a popup that has no
        /// close button and only an OK button.
        /// </summary>
        public static void OnJoinFightFailed(MonoBehaviour behaviour, string error)
        {
            ScreenStack.Instance.PopupNoCloseButton(error, "OK", null, null, null);
        }

        public static void OnJoinFightSuccess(global::Common.Assets.Scripts.Common.HttpMessages.JoinCampaignFightMessage.ResponseData response, CampaignRace race, int levelOrder)
        {
			// firstTime is true when the level matches the user's current campaign position, which
			// is the same test used before the dialogue.
			bool firstTime = ClientUserDataManager.Instance.UserData.Campaign.Race == race && ClientUserDataManager.Instance.UserData.Campaign.LevelOrder == levelOrder;
			AnalyticsEventHelper.LevelStart(race, levelOrder, firstTime, AnalyticsEventHelper.GetFormationType(ClientUserDataManager.Instance.UserData.EquippedSetIndex));

            // Stamina is deducted only after the server accepts the join request.
            UserStaminaManager.Instance.DedecutStamina();

            // Clears the previous fight's stats before the new fight begins.
            PlayerStatsManager.Instance.LastGameStats.Reset();

            // These static fields carry the fight id and the shard drop data into the gameplay
            // scene.
            GamePlayContext.CurrentFightId = response.FightId;
            GamePlayContext.CurrentFightRace = race;
            GamePlayContext.CurrentFightLevelOrder = levelOrder;
            GamePlayContext.ElementShardDrops = response.MonsterElementShardDrops;
            GamePlayContext.ElementShardElement = response.ElementShardElement;


            // The scene name comes from the level config and falls back to "GamePlay" when empty.
            // CampaignPanel.SceneName replaces it unless it equals "Use Level Scene". For example,
            // an empty config name with "Use Level Scene" loads the bundle "Levels/GamePlay".
            string sceneNameFromConfig = GamePlayConfigManager.Instance.CampaignLevelConfigs[race][levelOrder].SceneName;
            sceneNameFromConfig = string.IsNullOrEmpty(sceneNameFromConfig) ? "GamePlay" : sceneNameFromConfig;
            string sceneName = CampaignPanel.SceneName == "Use Level Scene" ? sceneNameFromConfig : CampaignPanel.SceneName;
            string levelBundleName = "Levels/" + sceneName;
            string levelSceneName = sceneName;
            string loadingBundleName = "LoadingScene";
            List<string> dependentBundleNames = new List<string>() { "Menu" };
            List<string> additiveSceneNames = new List<string>() { "GamePlay", "InGameHUD" };
			// The level scene loads with the Menu bundle as a dependency, and the GamePlay and
			// InGameHUD scenes are added on top of it.
			LevelTransition.LoadLevelFromBundle(levelBundleName, levelSceneName, loadingBundleName, dependentBundleNames, additiveSceneNames, 3000, true);
        }

        private void OnNetworkError(string error, string errorDetails)
        {
            // Only shows the network problem icon. The error text and its details are not
            // displayed.
            NetworkProblemIcon.Create("Menu", "Common/Controls/NetworkProblemIcon");
        }

        /// <summary>
        /// Two monsters count as equal when their occupation names match, whatever their tier,
        /// level or boss flag.
        /// </summary>
        public bool Equals(LevelMonsterData x, LevelMonsterData y)
        {
            return x.OccupationName == y.OccupationName;
        }

        /// <summary>
        /// Hashes the occupation name only, matching Equals so that Distinct groups by occupation.
        /// A null name throws here.
        /// </summary>
        public int GetHashCode(LevelMonsterData monsterData)
        {
            return monsterData.OccupationName.GetHashCode();
        }

        /// <summary>
        /// Sorts non-bosses before bosses, then by ascending tier, then by ascending hero level.
        /// For example, tier 2 level 5 against tier 2 level 8 returns -3, so the level 5 monster
        /// comes first.
        /// </summary>
        public int Compare(LevelMonsterData x, LevelMonsterData y)
        {
            if (x.IsBoss && !y.IsBoss)
            {
                return 1;
            }
            else if (y.IsBoss && !x.IsBoss)
            {
                return -1;
            }
            else
            {
                if (x.Tier != y.Tier)
                {
                    return (int)x.Tier - (int)y.Tier;
                }

                return x.HeroLevel - y.HeroLevel;
            }
        }
    }
}
