using Assets.Scripts.Client.Common.User;
using Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using UnityEngine;
using Xunit;

namespace Tests
{
	[Collection("Engine")]
	public class TutorialTests
	{
		const string GoToCampaign = "TutorialGoToCampaignScreen(Clone)";

		static void Tap(string path)
		{
			Assert.True(PlayerHost.Tap(path), path);
			PlayerHost.RunFrames(30);
		}

		/// <summary>
		/// The two heroes of the team swap places, which equips each again.
		/// </summary>
		static void SwapTheTwoHeroes()
		{
			Tap("NavigationBar/Heroes");
			Tap("Set1/Front1/HeroCardUINew(Clone)");
			Tap("m_Content/Buttons/ButtonChangePosition");
			Tap("Set1/Front0/HeroCardUINew(Clone)");
		}

		/// <summary>
		/// With a second hero (from the debug panel) equipped next to the first, the inventory shows its tutorial
		/// pointing to the campaign; once it is viewed, equipping again shows nothing, until the debug panel clears the
		/// tutorial history.
		/// </summary>
		[Fact]
		public void TheTeamOfTwoTutorialShowsOnceAndAgainAfterTheHistoryIsCleared()
		{
			GameServer.UserStore store;
			using (GameStart.Server(out store))
			{
				GameStart.Run(true);
				PlayerHost.DebugBuild = true;
				Assert.True(PlayerHost.RunUntil(() => ScreenStack.Instance != null && ScreenStack.Instance.GetScreen<DailyBonusScreen>() != null
					&& ScreenStack.Instance.GetScreen<StartupScreen>() == null, 3000));
				var bonus = ScreenStack.Instance.GetScreen<DailyBonusScreen>();
				Assert.True(PlayerHost.RunUntil(() => bonus.ButtonClose.interactable, 600));
				Tap("ButtonClose");

				// A second hero from the debug panel; the next login's team has a place for it.
				Tap("Open Debug Screen");
				var user = ClientUserDataManager.Instance.UserData;
				var heroes = GameObject.Find("HeroOccupationSelector").GetComponent<TMPro.TMP_Dropdown>();
				string hero = heroes.options.Find(option => user.GetInventoryHeroCard(option.text) == null).text;
				Tap("HeroOccupationSelector");
				Tap("HeroOccupationSelector/" + hero);
				Tap("ButtonGetHeroCards");
				Assert.Equal(2, store.Find(user.UserId).InventoryHeroes.Count);
				Assert.NotNull(store.Find(user.UserId).GetInventoryHeroCard(hero));
				Tap("ButtonCloseText");
				Tap("ButtonClose");
				GameStart.Relogin();
				PlayerHost.RunFrames(30);

				Tap("NavigationBar/Heroes");
				Tap("Items/InventorySlot(Clone):2/SlotBase/HeroCardUINew(Clone)");
				Tap("m_Content/Buttons/ButtonEquip");
				Assert.Null(GameObject.Find(GoToCampaign));
				Tap("Set1/Front1");
				Assert.NotNull(GameObject.Find(GoToCampaign));
				Assert.False(TutorialManager.Instance.TutorialViewed(TutorialManager.TutorialType.TutorialGoToCampaignScreen));
				Tap(GoToCampaign + "/TouchArea");
				// Viewed, it has queued the next step of its chain.
				Assert.Null(GameObject.Find(GoToCampaign));
				Assert.True(TutorialManager.Instance.TutorialViewed(TutorialManager.TutorialType.TutorialGoToCampaignScreen));
				Assert.NotNull(GameObject.Find("TutorialStartCampaignFight(Clone)"));

				SwapTheTwoHeroes();
				Assert.Null(GameObject.Find(GoToCampaign));

				Tap("Open Debug Screen");
				Tap("ButtonClearTutorialViewedHistory");
				Tap("ButtonClose");
				Assert.False(TutorialManager.Instance.TutorialViewed(TutorialManager.TutorialType.TutorialGoToCampaignScreen));
				SwapTheTwoHeroes();
				Assert.NotNull(GameObject.Find(GoToCampaign));
				Assert.Empty(PlayerHost.Exceptions);
			}
		}
	}
}
