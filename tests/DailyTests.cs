using System;
using System.Linq;
using Assets.Scripts.Client.Common.User;
using Common.Assets.Scripts.Common;
using Scripts.Client.GamePlay;
using Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.UI.Controls;
using SellaRo.Assets.Scripts.Client.UI.Controls.DailyBonus;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using SellaRo.Assets.Scripts.Client.UI.Screens.InGameHUD;
using SellaRo.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using SellaRo.Assets.Scripts.Common.User;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	[Collection("Engine")]
	public class DailyTests
	{
		/// <summary>
		/// Starts the game on a device that last logged in as this user of the store, and waits for
		/// the main screen.
		/// </summary>
		internal static void StartAs(UserData user)
		{
			GameStart.Run(true);
			PlayerPrefs.SetInt("UserIdPlayerPref", user.UserId);
			Assert.True(PlayerHost.RunUntil(() => ScreenStack.Instance != null && ScreenStack.Instance.GetScreen<MainScreen>() != null
				&& ScreenStack.Instance.GetScreen<StartupScreen>() == null, 3000));
		}

		internal static void Press(Button button)
		{
			button.OnPointerClick(new PointerEventData(null));
		}

		/// <summary>
		/// Presses the button and waits for the screen it opens to be up and started.
		/// </summary>
		internal static T Open<T>(Button button) where T : ScreenLogic
		{
			Press(button);
			Assert.True(PlayerHost.RunUntil(() => ScreenStack.Instance.GetScreen<T>() != null, 600));
			PlayerHost.RunFrames(30);
			return ScreenStack.Instance.GetScreen<T>();
		}

		/// <summary>
		/// The campaign panel's way into the day's rift: its entry, then Enter on the rift's info screen.
		/// </summary>
		static void EnterRift(CampaignPanel campaign)
		{
			DailyCampaignInfoScreen info = Open<DailyCampaignInfoScreen>(campaign.DailyCampaignEntry);
			Press(info.ButtonEnter);
			Assert.True(PlayerHost.RunUntil(() => campaign.AreaNameText.text == "Daily Rift"
				&& campaign.GetComponentsInChildren<CampaignLevelItem>().Length == 5, 600));
			PlayerHost.RunFrames(60);
		}

		/// <summary>
		/// A user that logged in today already, standing at that level of the day's rift.
		/// </summary>
		static UserData InTheRift(GameServer.UserStore store, GlobalCommon.CampaignRace race, int levelOrder)
		{
			UserData user = LoggedInToday(store);
			GameStart.GiveTeamOfThree(store, user);
			user.DailyCampaign = new DailyCampaignData { Race = race, LevelOrder = levelOrder };
			return user;
		}

		/// <summary>
		/// Into the rift from the main screen, then Fight on the level's details.
		/// </summary>
		static void FightInRift(int levelOrder)
		{
			EnterRift(MainScreen.Instance.GetSubPanel<CampaignPanel>(0));
			Assert.True(PlayerHost.Tap("CampaignDailyArea(Clone)/Level" + levelOrder + "/CampaignLevelItem(Clone)/TouchArea"));
			Assert.True(PlayerHost.RunUntil(() => PlayerHost.FindObject("ButtonFight") != null, 300));
			Assert.True(PlayerHost.Tap("ButtonFight"));
		}

		/// <summary>
		/// A user of the store that logged in today already, so the login brings no daily bonus.
		/// </summary>
		internal static UserData LoggedInToday(GameServer.UserStore store)
		{
			UserData user = store.CreateUser(string.Empty);
			store.LastLoginDays[user.UserId] = store.Today();
			return user;
		}

		[Fact]
		public void ACollectedPendingRewardReachesTheUserAndTheServerAndLeavesTheList()
		{
			GameServer.UserStore store;
			using (GameStart.Server(out store))
			{
				UserData stored = LoggedInToday(store);
				stored.UserPendingRewards.Add(new UserPendingRewardData { Id = 7, RewardType = ClientRewardBase.RewardType.Gold, Quantity = 300,
					RewardSource = ClientRewardBase.RewardSource.LeaderboardWeeklyWinFight, RewardSourceExtra = "2nd" });
				stored.UserPendingRewards.Add(new UserPendingRewardData { Id = 8, RewardType = ClientRewardBase.RewardType.ElementShardWood, Quantity = 4,
					RewardSource = ClientRewardBase.RewardSource.LeaderboardWeeklyWinFight, RewardSourceExtra = "2nd" });
				int gold = stored.InventoryData.Gold;
				short wood = stored.InventoryData.ElementShardWood;
				StartAs(stored);
				Assert.True(MainScreen.Instance.LeaderboardNoticeIcon.activeSelf);

				// The social panel shows its leaderboard, then the pending rewards.
				MainScreen.Instance.NavigationButtons[3].isOn = true;
				Assert.True(PlayerHost.RunUntil(() => ScreenStack.Instance.GetScreen<PendingRewardScreen>() != null, 600));
				PlayerHost.RunFrames(30);
				PendingRewardScreen screen = ScreenStack.Instance.GetScreen<PendingRewardScreen>();
				Assert.Equal(2, screen.RewardsAnchor.transform.childCount);
				Press(screen.ButtonCollect);
				Assert.True(PlayerHost.RunUntil(() => ScreenStack.Instance.GetScreen<PendingRewardScreen>() == null, 600));

				UserData user = ClientUserDataManager.Instance.UserData;
				Assert.Equal(gold + 300, user.InventoryData.Gold);
				Assert.Equal(wood + 4, user.InventoryData.ElementShardWood);
				Assert.Equal(user.InventoryData.Gold, stored.InventoryData.Gold);
				Assert.Equal(user.InventoryData.ElementShardWood, stored.InventoryData.ElementShardWood);
				Assert.Empty(user.UserPendingRewards);
				Assert.Empty(stored.UserPendingRewards);
				Assert.False(MainScreen.Instance.LeaderboardNoticeIcon.activeSelf);
				Assert.Equal("Victory", MainScreen.Instance.GetSubPanel<SocialPanel>(3).LeaderboardName.text);
				Assert.Empty(PlayerHost.Exceptions);
			}
		}

		[Fact]
		public void StaminaSpentOnAFightComesBackOverGameTimeUpToItsCapAndNoFurther()
		{
			GameServer.UserStore store;
			using (GameStart.Server(out store))
			{
				UserData stored = InTheRift(store, GlobalCommon.CampaignRace.DailyMonday, 1);
				StartAs(stored);
				UserData user = ClientUserDataManager.Instance.UserData;
				Assert.Equal(GlobalCommon.UserFullStamina, user.CurrentStamina);

				// Fight at the rift's first level, then retreat to the main screen.
				FightInRift(1);
				Assert.True(PlayerHost.RunUntil(() => GamePlayContext.Instance != null && GamePlayContext.Instance.GemBoard != null
					&& GamePlayContext.Instance.GemBoard.Interactive, 3000));
				Assert.Equal(GlobalCommon.UserFullStamina - 1, stored.CurrentStamina);
				Assert.True(PlayerHost.Tap("ButtonExit"));
				Assert.True(PlayerHost.RunUntil(() => PlayerHost.FindObject("ButtonRetreat") != null, 300));
				Assert.True(PlayerHost.Tap("ButtonRetreat"));
				Assert.True(PlayerHost.RunUntil(() => MainScreen.Instance != null && GamePlayContext.Instance == null
					&& PlayerHost.FindObject("CampaignDailyArea(Clone)/Level1/CampaignLevelItem(Clone)") != null, 1500));
				Assert.Same(user, ClientUserDataManager.Instance.UserData);
				Assert.Equal(GlobalCommon.UserFullStamina - 1, user.CurrentStamina);

				// A minute of game time a second: a point comes back after the refill time, and no more
				// after that.
				Time.timeScale = 60f;
				double refill = GlobalCommon.StaminaRefillTime.TotalSeconds;
				PlayerHost.RunFrames((int)(refill / 2 / 60 / PlayerHost.FrameStep));
				Assert.Equal(GlobalCommon.UserFullStamina - 1, user.CurrentStamina);
				Assert.InRange(user.StaminaRefillCountDown.TotalSeconds, refill / 2 - 60, refill / 2 + 60);
				PlayerHost.RunFrames((int)(refill / 60 / PlayerHost.FrameStep));
				Assert.Equal(GlobalCommon.UserFullStamina, user.CurrentStamina);
				PlayerHost.RunFrames((int)(2 * refill / 60 / PlayerHost.FrameStep));
				Assert.Equal(GlobalCommon.UserFullStamina, user.CurrentStamina);
				Assert.Equal(TimeSpan.Zero, user.StaminaRefillCountDown);
				Assert.Equal(GlobalCommon.UserFullStamina + "/10", MainScreen.Instance.StaminaCount.text);
				Assert.Empty(PlayerHost.Exceptions);
			}
		}

		[Fact]
		public void ARiftLevelsDetailsShowTheAdjustedMonstersAndTheLootCount()
		{
			GameServer.UserStore store;
			using (GameStart.Server(out store))
			{
				// Two levels of the rift cleared today.
				UserData stored = InTheRift(store, GlobalCommon.CampaignRace.DailyTuesday, 3);
				// The rift ends 30 s after the login.
				store.Now = () => DateTime.Today.AddDays(1).AddSeconds(-30);
				StartAs(stored);
				CampaignPanel campaign = MainScreen.Instance.GetSubPanel<CampaignPanel>(0);
				Assert.StartsWith("End in ", campaign.DailyCampaignCoundDown.text);
				EnterRift(campaign);
				Assert.Equal("Quit Rift", campaign.DailyCampaignEntryText.text);

				CampaignLevelItem level = campaign.GetComponentsInChildren<CampaignLevelItem>()
					.Single(i => i.GetComponentInParent<CampaignLevelAnchor>().LevelOrder == 3);
				DailyCampaignLevelDetailsScreen details = Open<DailyCampaignLevelDetailsScreen>(level.TouchArea);

				// Rift level 3: 3 + 2 * 3, one more in wave 2, the strongest of each kind shown.
				Assert.Equal(new[] { "Lv.10", "Lv.10", "Lv.9" }, details.MonstersParent.GetComponentsInChildren<CampaignMonsterHeroCard>()
					.Select(c => c.HeroCardUICommon.LevelText.text).OrderBy(t => t));
				// 160 gold, and 10% more for each level cleared.
				Assert.Equal("x192", details.RewardsParent.GetComponentInChildren<DailyBonusItemGold>().QuantityText.text);

				// Once the rift's time is up, quitting it is still offered and brings back the area shown before.
				Press(details.ButtonCancel);
				Assert.True(PlayerHost.RunUntil(() => !campaign.DailyCampaignCoundDown.gameObject.activeSelf, 3000));
				PlayerHost.RunFrames(60);
				Assert.True(campaign.DailyCampaignEntry.gameObject.activeSelf);
				Press(campaign.DailyCampaignEntry);
				Assert.True(PlayerHost.RunUntil(() => campaign.AreaNameText.text == "The Green Valley"
					&& campaign.GetComponentsInChildren<CampaignLevelItem>().Length == 11, 600));
				Assert.Equal("Daily Rift", campaign.DailyCampaignEntryText.text);
				Assert.Empty(PlayerHost.Exceptions);
			}
		}

		[Fact]
		public void ARiftLevelWonMovesTheRiftOnWithItsLootGrownByTheLevelsCleared()
		{
			GameServer.UserStore store;
			using (GameStart.Server(out store))
			{
				// One level of the rift cleared today, and heroes strong enough for the next.
				UserData stored = InTheRift(store, GlobalCommon.CampaignRace.DailyMonday, 2);
				GameStart.GiveTeamOfThree(store, stored);
				foreach (UserHeroData hero in stored.InventoryHeroes)
				{
					hero.HeroLevel = 30;
					hero.Tier = HeroTier.Legendary;
					stored.UpdateHero(hero);
				}
				int gold = stored.InventoryData.Gold;
				StartAs(stored);
				FightInRift(2);
				Assert.Null(GameStart.MoveUntil(() => false));
				Assert.NotNull(ScreenStack.Instance.GetScreen<VictoryPopup>());
				Assert.True(PlayerHost.RunUntil(() => ScreenStack.Instance.GetScreen<CampaignFightEndScreen>() != null, 600));
				PlayerHost.RunFrames(60);

				// Level 2's 140 gold, and 10% more for the level cleared before it.
				Assert.Equal(3, stored.DailyCampaign.LevelOrder);
				Assert.Equal(3, ClientUserDataManager.Instance.UserData.DailyCampaign.LevelOrder);
				Assert.Equal(gold + 154, stored.InventoryData.Gold);
				Assert.Equal(stored.InventoryData.Gold, ClientUserDataManager.Instance.UserData.InventoryData.Gold);
				Assert.Empty(PlayerHost.Exceptions);
			}
		}

		[Fact]
		public void ADayOfSeveralBonusRewardsLeavesTheClientAsTheServerKeepsIt()
		{
			GameServer.UserStore store;
			using (GameStart.Server(out store))
			{
				// Day 7 gives diamonds and hero cards.
				UserData stored = store.CreateUser(string.Empty);
				stored.ConsequtiveLoginDayCount = 6;
				store.LastLoginDays[stored.UserId] = store.Today().AddDays(-1);
				StartAs(stored);
				DailyBonusScreen bonus = ScreenStack.Instance.GetScreen<DailyBonusScreen>();
				Assert.NotNull(bonus);
				Assert.True(PlayerHost.RunUntil(() => bonus.ButtonClose.interactable, 600));
				Press(bonus.ButtonClose);
				PlayerHost.RunFrames(60);

				UserData user = ClientUserDataManager.Instance.UserData;
				Assert.Equal(7, user.ConsequtiveLoginDayCount);
				Assert.Equal(stored.InventoryData.Diamond, user.InventoryData.Diamond);
				Assert.Equal(stored.InventoryHeroes.Count, user.InventoryHeroes.Count);
				Assert.Equal(stored.InventoryData.Diamond.ToString(), MainScreen.Instance.DiamondCount.text);
				Assert.Empty(PlayerHost.Exceptions);
			}
		}
	}
}
