/*
 * Shows one level node on the campaign map. On start it reads race and level order from the parent
 * anchor, picks main or daily progress from the user data, and sets the node's state marks, stars,
 * boss portrait and path line to match. A tap first checks that the equipped team is exactly full,
 * then pushes the matching level details screen for that race and level. Taps stay blocked until
 * that screen has been set up.
 */
using System;
using Assets.Scripts.Client.Common.User;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Client.GamePlay.Configs;
using static Common.Assets.Scripts.Common.GlobalCommon;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using SellaRo.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.Hero;
using SellaRo.Assets.Scripts.Common.User;
using Scripts.Client.Common;
using Scripts.Client.GamePlay.Hero;
using Scripts.Client.UI.BasicControls;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace SellaRo.Assets.Scripts.Client.UI.Controls
{
    public class CampaignLevelItem : MonoBehaviour
    {
        public GameObject FinishedTick;
        public GameObject CurrentLevelMark;
        public GameObject LockedLevel;
        public GameObject FinishedLevel;

        public GameObject BossPortraitParent;
        public Image BossPortraitImage;

        /// <summary>
        /// SetStars indexes the first three entries of both lists, so each list needs at least
        /// three items. Stars[i] is the filled star and StarsBackground[i] the empty slot at the
        /// same position.
        /// </summary>
        public List<GameObject> Stars = new List<GameObject>();
        public List<GameObject> StarsBackground = new List<GameObject>();
        public Button TouchArea;
        public ParticleSystem Finished3StarsParticles;

        public Action<CampaignRace, int> OnCampaignLevelEntered;

        /// <summary>
        /// Needs a CampaignLevelAnchor on this object or a parent. The path line is looked up among
        /// the anchor's children and may be absent.
        /// </summary>
        private void Start()
        {
            Finished3StarsParticles.gameObject.SetActive(false);

            TouchArea.onClick.AddListener(OnItemClicked);

            var anchor = GetComponentInParent<CampaignLevelAnchor>();
            // Area1 to Area4 use main campaign progress and the seven daily races use daily
            // progress; any other race throws.
            switch (anchor.Area)
            {
                case CampaignRace.Area1:
                case CampaignRace.Area2:
                case CampaignRace.Area3:
                case CampaignRace.Area4:
                    SetData(ClientUserDataManager.Instance.UserData.Campaign, anchor.Area, anchor.LevelOrder);
                    SetLineColor(anchor.GetComponentInChildren<UILineRenderer>(), ClientUserDataManager.Instance.UserData.Campaign, anchor.Area, anchor.LevelOrder);
                    break;
                case CampaignRace.DailyMonday:
                case CampaignRace.DailyTuesday:
                case CampaignRace.DailyWednesday:
                case CampaignRace.DailyThursday:
                case CampaignRace.DailyFriday:
                case CampaignRace.DailySaturday:
                case CampaignRace.DailySunday:
                    SetData(ClientUserDataManager.Instance.UserData.DailyCampaign, anchor.Area, anchor.LevelOrder);
                    SetLineColor(anchor.GetComponentInChildren<UILineRenderer>(), ClientUserDataManager.Instance.UserData.DailyCampaign, anchor.Area, anchor.LevelOrder);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Compares this node with the player's current position, relying on CampaignRace ordering.
        /// With progress at Area2 level 3: every Area1 node and Area2 level 2 are finished, Area2
        /// level 3 is current, and Area2 level 4 and all of Area3 are locked.
        /// </summary>
        private void SetData(UserCampaignData campaignData, CampaignRace area, int levelOrder)
        {
            if (campaignData.Race > area ||
                (campaignData.Race == area && campaignData.LevelOrder > levelOrder))
            {
                TouchArea.interactable = true;
                CurrentLevelMark.SetActive(false);
                LockedLevel.SetActive(false);
                FinishedLevel.SetActive(true);
                // A finished level with no stored star count for its race or level shows zero
                // stars instead of failing the lookup.
                if (!campaignData.StarCountMap.ContainsKey(area) || !campaignData.StarCountMap[area].ContainsKey(levelOrder))
                {
                    SetStars(0);
                }
                else
                {
                    // SetStars throws for counts outside 0 to 3, so stored values must stay in
                    // that range.
                    SetStars(campaignData.StarCountMap[area][levelOrder]);
                }
            }
            else if (campaignData.Race == area && campaignData.LevelOrder == levelOrder)
            {
                TouchArea.interactable = true;
                CurrentLevelMark.SetActive(true);
                LockedLevel.SetActive(false);
                FinishedLevel.SetActive(false);
                SetStars(0);
            }
            else
            {
                TouchArea.interactable = false;
                CurrentLevelMark.SetActive(false);
                LockedLevel.SetActive(true);
                FinishedLevel.SetActive(false);
                SetStars(0);
            }
			
			// An empty path means the level has no boss, so the portrait frame is hidden and
			// nothing is loaded.
			var portraitPath = GetBossPortraitPath(area, levelOrder);
			BossPortraitParent.SetActive(!string.IsNullOrEmpty(portraitPath));
			if (!string.IsNullOrEmpty(portraitPath))
			{
				var bossPortrait = ResourceManager.LoadAsset<Sprite>("HeroesAndMonsters", portraitPath);
				// If the portrait sprite cannot be loaded, a generic hero texture is shown
				// instead.
				BossPortraitImage.sprite = bossPortrait ?? ResourceManager.LoadAsset<Sprite>("UICommon", "Textures/RandomHero");
			}
        }

        /// <summary>
        /// Daily levels never show stars. Only the player's current level order counts, and a
        /// Finished flag marks every level of the day as done.
        /// </summary>
        private void SetData(DailyCampaignData dailyCampaignData, CampaignRace area, int levelOrder)
        {
            SetStars(0);
            if (dailyCampaignData.Finished || dailyCampaignData.LevelOrder > levelOrder)
            {
                FinishedTick.SetActive(true);
                // Unlike the main campaign, finished daily levels cannot be opened again.
                // FinishedTick is only switched on here and is never turned off in this method.
                TouchArea.interactable = false;
                CurrentLevelMark.SetActive(false);
                LockedLevel.SetActive(false);
                FinishedLevel.SetActive(true);
            }
            else if (dailyCampaignData.LevelOrder == levelOrder)
            {
                TouchArea.interactable = true;
                CurrentLevelMark.SetActive(true);
                LockedLevel.SetActive(false);
                FinishedLevel.SetActive(false);
            }
            else
            {
                TouchArea.interactable = false;
                CurrentLevelMark.SetActive(false);
                LockedLevel.SetActive(true);
                FinishedLevel.SetActive(false);
            }
			
			var portraitPath = GetBossPortraitPath(area, levelOrder);
			BossPortraitParent.SetActive(!string.IsNullOrEmpty(portraitPath));
			if (!string.IsNullOrEmpty(portraitPath))
			{
				var bossPortrait = ResourceManager.LoadAsset<Sprite>("HeroesAndMonsters", portraitPath);
				BossPortraitImage.sprite = bossPortrait ?? ResourceManager.LoadAsset<Sprite>("UICommon", "Textures/RandomHero");
			}
        }

        /// <summary>
        /// Greys the path line for every daily level that is not yet finished; finished levels keep
        /// the line's existing colour.
        /// </summary>
        private void SetLineColor(UILineRenderer lineRenderer, DailyCampaignData dailyCampaignData, CampaignRace area, int levelOrder)
        {
            if (lineRenderer == null)
            {
                return;
            }

            if (dailyCampaignData.Finished || dailyCampaignData.LevelOrder > levelOrder)
            {
                return;
            }

            lineRenderer.color = Color.gray;
        }

        /// <summary>
        /// Uses the same finished test as the main campaign SetData, so a line is greyed for the
        /// current level and for any locked level.
        /// </summary>
        private void SetLineColor(UILineRenderer lineRenderer, UserCampaignData campaignData, CampaignRace area, int levelOrder)
        {
            if (lineRenderer == null)
            {
                return;
            }

            if (campaignData.Race > area ||
                (campaignData.Race == area && campaignData.LevelOrder > levelOrder))
            {
                return;
            }

            lineRenderer.color = Color.gray;
        }

        /// <summary>
        /// Hides everything first, then shows the first N filled stars and empty slots for the
        /// rest. For example, 2 shows Stars[0] and Stars[1] plus StarsBackground[2].
        /// </summary>
        private void SetStars(int starCount)
        {
            Stars.ForEach((s) => { s.gameObject.SetActive(false); });
            StarsBackground.ForEach((s) => { s.gameObject.SetActive(false); });

            switch (starCount)
            {
                case 0:
                    break;
                case 1:
                    {
                        Stars[0].gameObject.SetActive(true);
                        StarsBackground[1].gameObject.SetActive(true);
                        StarsBackground[2].gameObject.SetActive(true);
                        break;
                    }
                case 2:
                    {
                        Stars[0].gameObject.SetActive(true);
                        Stars[1].gameObject.SetActive(true);
                        StarsBackground[2].gameObject.SetActive(true);
                        break;
                    }
                case 3:
                    {
                        Stars[0].gameObject.SetActive(true);
                        Stars[1].gameObject.SetActive(true);
                        Stars[2].gameObject.SetActive(true);
                        break;
                    }
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public void OnItemClicked()
        {
            if (!ValidateEquippedHeroes())
            {
                return;
            }

            // Disabled before the screen push so that repeated taps cannot push the screen twice.
            // Each screen's setup callback turns it back on.
            TouchArea.interactable = false;
            var anchor = GetComponentInParent<CampaignLevelAnchor>();

            // Every race at or after DailyMonday in the enum opens the daily details screen. All
            // earlier races open the main campaign screen.
            if (anchor.Area >= CampaignRace.DailyMonday)
            {
                StartCoroutine(ScreenStack.Instance.PushScreenNew<DailyCampaignLevelDetailsScreen>("Screens/DailyCampaignLevelDetailsScreen/Screen", (screen) =>
                {
                    screen.Race = anchor.Area;
                    screen.LevelOrder = anchor.LevelOrder;
                    TouchArea.interactable = true;
                }));
            }
            else
            {
                StartCoroutine(ScreenStack.Instance.PushScreenNew<CampaignLevelDetailsScreen>("Screens/CampaignLevelDetailsScreen/Screen", (screen) =>
                {
                    screen.Race = anchor.Area;
                    screen.LevelOrder = anchor.LevelOrder;
                    TouchArea.interactable = true;
                }));
            }
        }

        /// <summary>
        /// Passes only when the equipped count equals the smaller of owned heroes and the battle
        /// limit. With 5 heroes owned and a limit of 4, exactly 4 must be equipped; with only 3
        /// owned, exactly 3 must be equipped.
        /// </summary>
        private bool ValidateEquippedHeroes()
        {
            var heroCardCount = ClientUserDataManager.Instance.UserData.InventoryHeroes.Count;
            var equippedHeroSetIndex = ClientUserDataManager.Instance.UserData.EquippedSetIndex;
            Dictionary<int, UserHeroData> frontRowHeroes, backRowHeroes;
            // The front and back row maps of the equipped set are counted together as one team.
            ClientUserDataManager.Instance.UserData.GetHeroesMapBySetIndex(equippedHeroSetIndex, out frontRowHeroes, out backRowHeroes);
            var equippedHeroCount = frontRowHeroes.Count + backRowHeroes.Count;
            
            var allowedEquippedHeroesCount = Mathf.Min(heroCardCount, BattleSettings.Instance.AllowedEquippedHeroCount);

            // Over and under the allowed count both show the same popup and block the level.
            if (equippedHeroCount > allowedEquippedHeroesCount)
            {
                ScreenStack.Instance.PopupNoCloseButton($"You still have empty position in your team formation.", "OK");
                return false;
            }

            if (equippedHeroCount < allowedEquippedHeroesCount)
            {
                ScreenStack.Instance.PopupNoCloseButton($"You still have empty position in your team formation.", "OK");
                return false;
            }

            return true;
        }

		private string GetBossPortraitPath(CampaignRace area, int levelOrder)
		{
            // Takes the last boss among the level's monster configs. A level with no boss gives an
            // empty path.
            var lastMonsterConfig = GamePlayConfigManager.Instance.GetLevelMonsterConfigs(area, levelOrder).LastOrDefault(mc => mc.IsBoss);
            if (lastMonsterConfig == null)
            {
                return string.Empty;
            }

            var hero = HeroFactory.Instance.GetHeroOccupation(lastMonsterConfig.OccupationName);
            // Keeps only the file name of the occupation's portrait path under Thumbnails. For
            // example, "Heroes/Orc/OrcKing" becomes "Thumbnails/OrcKing".
            return "Thumbnails/" + hero.PortriatSpritePath.Split('/').Last();
        }
    }
}
